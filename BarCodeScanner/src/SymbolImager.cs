using Symbol.Imaging2;
using System.Drawing.Imaging;

namespace BarCodeScanner {
    /// <summary>
    /// Služi pro práci s fotoparátem, je žděděna z CaptureImageForm
    /// </summary>
    class SymbolImager : CaptureImageForm {



        #region Buisness logic

        /// <summary>
        /// Instance managementu fotoapartat
        /// </summary>
        private Imaging2 Imager;

        /// <summary>
        /// inicializuje instanci
        /// </summary>
        protected override void InitImager() {
            Imager = new Imaging2();
            // The format is set before Enable so captures come back as JPEG, as SetCapturedStream
            // expects.
            Imager.Config.ImageCapability.FileFormat.Value = Symbol.Imaging2.FileFormats.Jpeg;
            Imager.Enable();
        }

        /// <summary>
        /// Zachytava fotku
        /// </summary>
        protected override void CaptureImage() {
            // The captured stream is used directly instead of being copied.
            SetCapturedStream(Imager.CaptureImageNow().MemoryStream);
        }

        /// <summary>
        /// Uvolneni manageru
        /// </summary>
        protected override void DisposeImager() {
            if (Imager != null) {
                // Acquisition is stopped before disabling and disposing so the preview does not
                // keep drawing.
                Imager.StopAcquisition();
                Imager.Disable();
                Imager.Dispose();
                Imager = null;
            }
        }

        /// <summary>
        /// zpuštení preview
        /// </summary>
        /// <returns>Vraci vždy true, když to nejde, splhá sam na začátek konsuktoru</returns>
        protected override bool StartPreview() {
            // Any failure here throws out of the constructor instead of returning false, so the
            // placeholder is never shown for this imager.
            Imager.StartAcquisition(pictureView);
            return true;
        }

        /// <summary>
        /// vypnuti preview, dojde k tomu, když se zachyti a zmeni se form na preview obraz
        /// </summary>
        protected override void StopPreview() {
            Imager.StopAcquisition();
        }

        #endregion
    }
}
