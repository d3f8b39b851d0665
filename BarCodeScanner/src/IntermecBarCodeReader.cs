/*
 * Adapts an Intermec BarcodeReader to the BarCodeReader base. Initialize creates the device reader
 * and hooks its BarcodeRead event, BarcodeInitialize builds the table from Intermec symbologies to
 * BarCodeTypes, and enabling or disabling toggles threaded reading. Each read is turned into a
 * BarCodeReaderEventArgs and handed to OnBarcodeScan. Initialize must run before enable or
 * disable, which use intermecReader without a null check. BarcodeInitialize must run before the
 * first read, since the handler looks up _BarCodeTypes.
 */
using System.Collections.Generic;
using Intermec.DataCollection;

namespace BarCodeScanner
{
    class IntermecBarCodeReader : BarCodeReader
    {
        BarcodeReader intermecReader = null;
        Dictionary<SymbologyOptions.SymbologyType, BarCodeTypes> _BarCodeTypes;
       

        protected override bool Initialize()
        {
            // A second call while a reader exists returns false and adds no second handler;
            // Terminate clears the field so a later Initialize can build a new reader.
            if (intermecReader != null)
                return false;
            intermecReader = new BarcodeReader();
            
            intermecReader.BarcodeRead += new BarcodeReadEventHandler(intermecReader_BarcodeRead);
            return true;
        }

        protected override void Terminate()
        {
            if (intermecReader != null)
            {
                intermecReader.Dispose();
                intermecReader = null;
            }
        }

        protected override void BarcodeInitialize()
        {
            _BarCodeTypes = new Dictionary<SymbologyOptions.SymbologyType, BarCodeTypes>();
            _BarCodeTypes.Add(SymbologyOptions.SymbologyType.CODABAR, BarCodeTypes.BCT_CODABAR);
            _BarCodeTypes.Add(SymbologyOptions.SymbologyType.CODE128, BarCodeTypes.BCT_CODE_128);
            _BarCodeTypes.Add(SymbologyOptions.SymbologyType.CODE39, BarCodeTypes.BCT_CODE_39);
            _BarCodeTypes.Add(SymbologyOptions.SymbologyType.CODE93, BarCodeTypes.BCT_CODE_93);
            _BarCodeTypes.Add(SymbologyOptions.SymbologyType.UPCA, BarCodeTypes.BCT_EAN_13);
            _BarCodeTypes.Add(SymbologyOptions.SymbologyType.UPCE, BarCodeTypes.BCT_EAN_8);
            _BarCodeTypes.Add(SymbologyOptions.SymbologyType.PDF417, BarCodeTypes.BCT_PDF417);
            _BarCodeTypes.Add(SymbologyOptions.SymbologyType.PLESSEY, BarCodeTypes.BCT_PLESSEY_CODE);
            _BarCodeTypes.Add(SymbologyOptions.SymbologyType.TRIOPTICCODE39, BarCodeTypes.BCT_TRIOPTIC_CODE_39);
           
        }

        protected override bool EnableDeviceScanner()
        {
            try
            {
                // Any exception from starting threaded reading is reported as false instead of
                // propagating.
                intermecReader.ThreadedRead(true);
            }
            catch
            {
                return false;
            }
            return true;
        }

        protected override bool DisableDeviceScanner()
        {
            intermecReader.ThreadedRead(false);
            return false;
        }

        private void intermecReader_BarcodeRead(object sender, BarcodeReadEventArgs bre)
        {
            // A symbology that is not added to the table in BarcodeInitialize is reported as
            // NONAME.
            SymbologyOptions.SymbologyType symbologie = (SymbologyOptions.SymbologyType)bre.SymbologyDetail;
            BarCodeTypes nasKod = _BarCodeTypes.ContainsKey(symbologie) ? _BarCodeTypes[symbologie] : BarCodeTypes.NONAME;
            OnBarcodeScan(new BarCodeReaderEventArgs(bre.strDataBuffer, nasKod));
           
        }
    }
}
