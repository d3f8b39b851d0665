/*
 * Drives a Symbol scanner for the BarCodeReader base. Initialize creates the Reader and one
 * reusable ReaderData, and EnableDeviceScanner turns on the decoders and arms the first read. Each
 * completed read arrives in symbolReader_ReadNotify, which maps the decoder type, raises the base
 * scan event and re-arms unless the handler refused the next scan. _Armed records whether a read
 * is pending, and the enable and disable methods hand it back to the base as its enabled flag.
 * HasImager and GetDeviceImager expose the camera through SymbolImager.
 */
using System;
using System.Collections.Generic;
using Symbol.Barcode;


namespace BarCodeScanner
{
    /// <summary>
    /// Symbol Typ Čtecky, je na WM 5.0 a vyše, má Vlastni Key Buffer
    /// </summary>
    class SymbolBarCodeReader : BarCodeReader
    {
        /// <summary>
        /// Filled by BarcodeInitialize, which the base constructor calls only when Initialize
        /// returns true.
        /// </summary>
        Dictionary<DecoderTypes, BarCodeTypes> _BarCodeTypes;


        protected override bool Initialize()
        {
          
            // A second call leaves the existing reader alone and returns false, so the base
            // constructor skips decoder setup and enabling. Field initializers of this class run
            // before the base constructor, so _SymbolReader is already null on the first call.
            if (_SymbolReader != null) return false;

            _SymbolReader = new Reader();
            _SymbolReaderData = new ReaderData(ReaderDataTypes.Text, ReaderDataLengths.MaximumLabel);
            _SymbolReader.ReadNotify += new EventHandler(symbolReader_ReadNotify);
            
            return true;
        }

        /// <summary>
        /// True while a read is queued on the device; cleared when a read completes or the scanner
        /// is disabled.
        /// </summary>
        private bool _Armed = false;
        protected override bool EnableDeviceScanner()
        {
            if (!_Armed && _SymbolReader!=null)
            {
                try
                {
                    // A failure here is swallowed so that the decoders below are still configured.
                    _SymbolReader.Actions.Enable();
                }
                catch { }

                

                #region Enable Barcodes
                try
                {
                    // ZBC mění proměná a pokud je symbologie nepodporovaná, vyhodi výjimku a další se už nezpracují a nenastaví 
                    //zapnout Code39
                    if (_SymbolReader.Decoders.CODE39.IsSupported)
                    {
                        _SymbolReader.Decoders.CODE39.Enabled = true;
                    }
                    if (_SymbolReader.Decoders.D2OF5.IsSupported)
                    {
                        _SymbolReader.Decoders.D2OF5.Enabled = true;
                        _SymbolReader.Decoders.D2OF5.MaximumLength = 0;
                        _SymbolReader.Decoders.D2OF5.MinimumLength = 0;
                    }
                    if (_SymbolReader.Decoders.I2OF5.IsSupported)
                    {
                        _SymbolReader.Decoders.I2OF5.Enabled = true;
                        _SymbolReader.Decoders.I2OF5.MaximumLength = 20;
                        _SymbolReader.Decoders.I2OF5.MinimumLength = 1;
                    }
                    if (_SymbolReader.Decoders.CODE93.IsSupported)
                        _SymbolReader.Decoders.CODE93.Enabled = true;
                   
                    if (_SymbolReader.Decoders.DATAMATRIX.IsSupported)
                    {
                        _SymbolReader.Decoders.DATAMATRIX.Enabled = true;
                    }
                    // Reached only if every decoder setting above succeeded. If any of them
                    // throws, _InitNextRead is skipped, _Armed stays false and the base treats the
                    // scanner as not enabled.
                    _SymbolReader.Parameters.Feedback.Success.BeepTime = 0;
                    _InitNextRead();

                }

                catch { }

                #endregion

            }
            return _Armed;


        }

        protected override bool DisableDeviceScanner()
        {

            // Returns false once disarmed, and the base stores that as its disabled state. When no
            // read is pending, nothing is sent to the device and false is still returned.
            if (_Armed && _SymbolReader != null)
            {
                _SymbolReader.Actions.Flush();
                _SymbolReader.Actions.Disable();
                _Armed = false;
            }
            return _Armed;

        }

        protected override void Terminate()
        {

            // Called by the base Dispose after disabling. The reader is disposed before its
            // ReaderData, and both are set to null, so a repeated call does nothing.
            if (_SymbolReader != null)
            {
                _SymbolReader.Actions.Disable();
                _SymbolReader.Dispose();
                _SymbolReader = null;
            }

            if (_SymbolReaderData != null)
            {
                _SymbolReaderData.Dispose();
                _SymbolReaderData = null;
            }
        }



        private Reader _SymbolReader = null;
        private ReaderData _SymbolReaderData = null;


        protected override void BarcodeInitialize()
        {

            _BarCodeTypes = new Dictionary<DecoderTypes, BarCodeTypes>();

            _BarCodeTypes.Add(DecoderTypes.CODE39, BarCodeTypes.BCT_CODE_39);
            _BarCodeTypes.Add(DecoderTypes.CODABAR, BarCodeTypes.BCT_CODABAR);
            _BarCodeTypes.Add(DecoderTypes.CODE128, BarCodeTypes.BCT_CODE_128);
            _BarCodeTypes.Add(DecoderTypes.D2OF5, BarCodeTypes.BCT_DISCRETE_2OF5);
            _BarCodeTypes.Add(DecoderTypes.IATA, BarCodeTypes.BCT_IATA_2OF5);
            _BarCodeTypes.Add(DecoderTypes.I2OF5, BarCodeTypes.BCT_INTERLEAVED_2OF5);
            _BarCodeTypes.Add(DecoderTypes.CODE93, BarCodeTypes.BCT_CODE_93);
            _BarCodeTypes.Add(DecoderTypes.UPCA, BarCodeTypes.BCT_UPC_A);
            _BarCodeTypes.Add(DecoderTypes.UPCE0, BarCodeTypes.BCT_UPC_E0);
            _BarCodeTypes.Add(DecoderTypes.EAN8, BarCodeTypes.BCT_EAN_8);
            _BarCodeTypes.Add(DecoderTypes.EAN13, BarCodeTypes.BCT_EAN_13);
            _BarCodeTypes.Add(DecoderTypes.CODE128FNC1, BarCodeTypes.BCT_EAN_128);
            _BarCodeTypes.Add(DecoderTypes.UPCE1, BarCodeTypes.BCT_UPC_E1);
            _BarCodeTypes.Add(DecoderTypes.TRIOPTIC, BarCodeTypes.BCT_TRIOPTIC_CODE_39);
            _BarCodeTypes.Add(DecoderTypes.BOOKLAND, BarCodeTypes.BCT_BOOKLAND_EAN);
            _BarCodeTypes.Add(DecoderTypes.COUPON, BarCodeTypes.BCT_COUPON_CODE);
            _BarCodeTypes.Add(DecoderTypes.MSI, BarCodeTypes.BCT_MSI);
            _BarCodeTypes.Add(DecoderTypes.CODE32, BarCodeTypes.BCT_CODE_32);
            _BarCodeTypes.Add(DecoderTypes.CODE11, BarCodeTypes.BCT_CODE_11_TELPEN);
            _BarCodeTypes.Add(DecoderTypes.PDF417, BarCodeTypes.BCT_PDF417);
            _BarCodeTypes.Add(DecoderTypes.QRCODE, BarCodeTypes.BCT_QRCODE);
            _BarCodeTypes.Add(DecoderTypes.DATAMATRIX, BarCodeTypes.BCT_DATAMATRIX);
            _BarCodeTypes.Add(DecoderTypes.AZTEC, BarCodeTypes.BCT_AZTEK);
            _BarCodeTypes.Add(DecoderTypes.MAXICODE, BarCodeTypes.BCT_MAXICODE);
            _BarCodeTypes.Add(DecoderTypes.MATRIX2OF5, BarCodeTypes.BCT_MATRIX_2OF5);
        }

        private void symbolReader_ReadNotify(object sender, EventArgs e)
        {            
            
            BarCodeReaderEventArgs re;
            bool allowNextScan = true;
            
            ReaderData rd=_SymbolReader.GetNextReaderData();
            
            
                
            // E_NO_DATA is ignored and the reader is not re-armed. Any other result clears _Armed
            // first, so if the base disables the scanner inside OnBarcodeScan,
            // DisableDeviceScanner finds nothing armed and only the base flag goes false.
            if (rd.Result != Results.E_NO_DATA)
            {
                _Armed = false;                
                try
                {
                    if (rd.Result == Results.SUCCESS)
                    {
                        // For example, a CODE39 read is reported as BCT_CODE_39, and a decoder
                        // type missing from the table is reported as BCT_UNKNOWN.
                        BarCodeTypes type = _BarCodeTypes.ContainsKey(rd.Type) ? _BarCodeTypes[rd.Type] : BarCodeTypes.BCT_UNKNOWN;
                        re = new BarCodeReaderEventArgs(rd.Text, type);                        
                        OnBarcodeScan(re);
                        allowNextScan = re.AllowNextScan;
                    }
                }
                finally
                {
                    // Non-success results and exceptions thrown by scan handlers leave
                    // allowNextScan true, so the reader is re-armed in both cases. Only a handler
                    // that sets AllowNextScan to false stops it.
                    if (allowNextScan)
                        _InitNextRead();
                }
            }

        }



      

        private void _InitNextRead()
        {
            if (!_Armed && _SymbolReader != null && _SymbolReaderData != null )
            {
                // there may be some problems if it the next read is too near (1ms is too short time)
                // so I put there some pause
                System.Threading.Thread.Sleep(150);
                // The same _SymbolReaderData is reused for every read, and symbolReader_ReadNotify
                // collects the result through GetNextReaderData.
                _SymbolReader.Actions.Read(_SymbolReaderData);
               
                _Armed = true;
            }
        }



        private Symbol.Imaging2.Device[] devices = null;
        internal override CaptureImageForm GetDeviceImager()
        {
            // A new form is created on each call, and ImageRequest in the base disposes it after
            // showing it.
            return new SymbolImager();            
        }

        public override bool HasImager
        {
            get
            {
                try
                {
                    // The device list is cached after the first successful lookup. If the lookup
                    // throws, nothing is cached, the base value false is returned and the lookup
                    // is tried again on the next call.
                    if (devices == null)
                        devices = Symbol.Imaging2.Devices.AvailableDevices;
                    return devices.Length > 0;
                }
                catch
                {
                    return base.HasImager;
                }
            }
        }

       
    }
}
