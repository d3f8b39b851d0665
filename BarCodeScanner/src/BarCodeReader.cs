using System;

namespace BarCodeScanner
{
    /// <summary>
    /// Abstraktní třída do které jsou implementovany konretní třidy pro jednotlivé platformy
    /// </summary>
    public abstract class BarCodeReader: System.IDisposable
    {
        public event BarCodeHandler OnScan;
        public event ImageHandler OnImageCaptured;
        private bool _ScannerEnabled = false;
  
        /// <summary>
        /// The base constructor calls the abstract setup methods, so derived overrides run before
        /// the derived constructor body; derived fields they touch must be initialized in field
        /// initializers or lazily.
        /// </summary>
        internal BarCodeReader()
        {
            // When Initialize returns false, the decoder map and scanner are left untouched and
            // the reader stays disabled.
            if (Initialize())
            {
                BarcodeInitialize();
                _EnableScanner();
            }
        }
        /// <summary>
        /// metody potomka, ktére jsou nutné implementate do resp. pro konkretní platformu
        /// </summary>
        protected abstract bool Initialize();
        protected abstract void Terminate();
        protected abstract void BarcodeInitialize();
        protected abstract bool EnableDeviceScanner();
        protected abstract bool DisableDeviceScanner();


        /// <summary>
        /// Zapne nebo vypne čtecku čárových kodu, platí pro postvupujicí čtení
        /// </summary>
        /// <param name="aktivovat"></param>
        public void ScannerStartStop(bool aktivovat)
        {
            // Device errors are swallowed, so callers cannot tell whether the state changed;
            // _ScannerEnabled keeps the last known value.
            try
            {
                if (aktivovat)
                    _EnableScanner();
                else
                    _DisableScanner();
            }
            catch (Exception)
            { }
        }

        private void _EnableScanner()
        {
            // The flag only changes to what the device reports, so a failed enable leaves the
            // reader disabled and a later call retries.
            if (!_ScannerEnabled)
                _ScannerEnabled = EnableDeviceScanner();
        }

        private void _DisableScanner()
        {
            // DisableDeviceScanner returns the armed state after disabling, so false here means
            // the scanner is now off.
            if (_ScannerEnabled)
                _ScannerEnabled=DisableDeviceScanner();
        }

        /// <summary>
        /// Virtuální metody pokud je v èteèce lask zadni scan tl, nemusi potomci definovat, nepodporuje-li to zařízeni
        /// </summary>
        protected virtual void _TriggerOn() { }
        protected virtual void _TriggerOFF() { }

        public  void TriggerOn()
        {
            // Trigger calls are ignored while the scanner is disabled.
            if (_ScannerEnabled)
                _TriggerOn();
        }

        public void TriggerOFF()
        {
            if (_ScannerEnabled)
                _TriggerOFF();
           
        }
        /// <summary>
        /// Metoda se vola ze zdedene tridy, aby zpracovala threaduri B200 čtecku a vyvolala udalost Scan
        /// </summary>
        /// <param name="e"></param>
        protected void OnBarcodeScan(BarCodeReaderEventArgs e)
        {

            // With no subscriber the scan is dropped and the scanner stays enabled regardless of
            // AllowNextScan.
            if (OnScan != null)
            {
                OnScan(this, e);
                // A handler can set AllowNextScan to false to stop further reads until
                // ScannerStartStop(true) is called.
                if (!e.AllowNextScan)
                    _DisableScanner();
            }
        }

        #region Disposing Members

        public void Dispose()
        {
           // Disabling comes before Terminate because disabling needs the device objects that
           // Terminate releases.
           _DisableScanner();
           Terminate();            
        }
        #endregion Disposing Members
        /// <summary>
        /// Pokud v zařizeni je fotoaparat, je v potomkovi overridnuta, pokud ne, tak v abstrakne tride vrati false
        /// </summary>
        public virtual bool HasImager { get { return false; } }
        /// <summary>
        /// Pokud v zařizeni je fotoaparat, je v potomkovi overridnuta, pokud ne, tak v abstrakne tride vyhodi notsupport
        /// </summary>
        /// <returns></returns>
        internal virtual CaptureImageForm GetDeviceImager()
        {
            throw new System.NotImplementedException("Popora fotoaparatu neni na tomto zařízení implemntovana");
        }

        /// <summary>
        /// Požadavek na spotřebovani fotoaparatu,musi byt obsaze udalost OnImageCaptured
        /// </summary>
        public void GetImageAsyncRequest()
        {
            // The request is refused without a subscriber, since the captured stream would have
            // nowhere to go.
            if (OnImageCaptured != null)
            {
                System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(_getImageThread));
                // A background thread does not keep the process alive if the application exits
                // while the dialog is open.
                thread.IsBackground = true;
                thread.Start();
            }
            else throw new System.NotImplementedException("Událost OnImageCaptured musi byt implementována!");
        }
        /// <summary>
        /// Požadavek na zruseni fotoaparatu
        /// </summary>
        public void CancelImageRequest()
        {
            // The form reference exists only while ImageRequest is showing the dialog; otherwise
            // there is nothing to cancel.
            if (_CaptureImageForm != null)
            {
                try
                {
                    // Close must run on the thread that created the form, which is the capture
                    // thread, not the caller's.
                    if (_CaptureImageForm.InvokeRequired)
                        _CaptureImageForm.Invoke(new voidHandler(_CaptureImageForm.Close));
                    else _CaptureImageForm.Close();
                }
                catch { }// UI Fromu muže byt už mimo aplikaci U sluecho BEEP 700pri aboritu nevytváři nove okno, ale pousti L/RCAM.exe a když dojde k pozadavku o zruseni pri uživateli mimo appu vyhodi exception, ci vyhleda.
            }
        }

        private void _getImageThread()
        {
            try
            {
                // A null stream means the dialog was cancelled or no imager exists, and no event
                // is raised.
                System.IO.MemoryStream sm = ImageRequest();
                if (sm != null)
                    OnImageCaptured(this, sm);
            }
            catch { }
        }


        private CaptureImageForm _CaptureImageForm = null;

        public System.IO.MemoryStream ImageRequest()
        {
            System.IO.MemoryStream result = null;
            // Without a Windows CE device and an imager the method returns null without showing
            // anything.
            if (MobileDevice.IsWinCE && HasImager)
            {
                bool scannerState = false;
                try
                {
                    // The scanner is turned off during capture and restored afterwards only if it
                    // was on before.
                    if (_ScannerEnabled)
                    {
                        scannerState = true;
                        ScannerStartStop(false);
                    }

                    // The using block disposes the form and its imager, but the returned stream is
                    // a separate object held in result.
                    using (_CaptureImageForm = GetDeviceImager())
                    {
                        if (_CaptureImageForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            result = _CaptureImageForm.Picture;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are shown to the user and null is returned instead of throwing.
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    // Cleared first so CancelImageRequest cannot touch a disposed form.
                    _CaptureImageForm = null;
                    if (scannerState)
                        ScannerStartStop(scannerState);
                }

            }
            return result;
        }

        private delegate void voidHandler();
      

    }
}
