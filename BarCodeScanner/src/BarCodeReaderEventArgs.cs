using System;

namespace BarCodeScanner
{
    /// <summary>
    /// Enum BarCodeTypes is used to describe which bar code
    /// type the user scanned
    /// 
    /// IMPORTANT: DO NOT ADD/REMOVE ANY OF THESE VALUES!!!
    /// THEY MUST CORRESPOND DIRECTLY WITH THE ORDER OF THE BAR
    /// CODE TYPES ENUM FOUND HERE.
    /// </summary>
    public enum BarCodeTypes
    {
        BCT_CODE_39 = 0,
        BCT_CODABAR,
        BCT_CODE_128,
        BCT_DISCRETE_2OF5,
        BCT_IATA_2OF5,
        BCT_INTERLEAVED_2OF5,
        BCT_CODE_93,
        BCT_UPC_A,
        BCT_UPC_A_2SUPPS,
        BCT_UPC_A_5SUPPS,
        BCT_UPC_E0,
        BCT_UPC_E0_2SUPPS,
        BCT_UPC_E0_5SUPPS,
        BCT_EAN_8,
        BCT_EAN_8_2SUPPS,
        BCT_EAN_8_5SUPPS,
        BCT_EAN_13,
        BCT_EAN_13_2SUPPS,
        BCT_EAN_13_5SUPPS,
        BCT_MSI_PLESSEY,
        BCT_EAN_128,
        BCT_UPC_E1,
        BCT_UPC_E1_2SUPPS,
        BCT_UPC_E1_5SUPPS,
        BCT_TRIOPTIC_CODE_39,
        BCT_BOOKLAND_EAN,
        BCT_COUPON_CODE,
        BCT_PDF417,
        BCT_STANDARD_2OF5,
        BCT_MSI,
        BCT_CODE_32,
        BCT_DELTA_CODE,
        BCT_LABEL_CODE,
        BCT_PLESSEY_CODE,
        BCT_CODE_11_TELPEN,
        BCT_TOSHIBA_CODE,
        /// <summary>
        /// NONAME is the fallback for symbologies with no mapping; since the values are ordinal,
        /// inserting before it shifts every later value.
        /// </summary>
        NONAME,
        BCT_QRCODE,
        BCT_DATAMATRIX,
        BCT_SEMACODE,
        BCT_AZTEK,
        BCT_MAXICODE,
        BCT_MATRIX_2OF5,

        // Names used by the callers, each an alias of the existing value it means, so the
        // ordinals above stay as they are.
        BCT_UNKNOWN = NONAME,
        KeyBoardInput = NONAME,
        Unknown = NONAME,
        Code39 = BCT_CODE_39,
        Codabar = BCT_CODABAR,
        Code128auto = BCT_CODE_128,
        D2Of5 = BCT_DISCRETE_2OF5,
        Int2Of5 = BCT_INTERLEAVED_2OF5,
        Code93full = BCT_CODE_93,
        UPCA = BCT_UPC_A,
        UPCAdd2 = BCT_UPC_A_2SUPPS,
        UPCAdd5 = BCT_UPC_A_5SUPPS,
        UPCE0 = BCT_UPC_E0,
        UPCEadd2 = BCT_UPC_E0_2SUPPS,
        UPCEadd5 = BCT_UPC_E0_5SUPPS,
        EAN8 = BCT_EAN_8,
        EAN8Add2 = BCT_EAN_8_2SUPPS,
        EAN8add5 = BCT_EAN_8_5SUPPS,
        EAN13 = BCT_EAN_13,
        EAN13add2 = BCT_EAN_13_2SUPPS,
        EAN13add5 = BCT_EAN_13_5SUPPS,
        Code128 = BCT_EAN_128,
        UPCE1 = BCT_UPC_E1,
        UPCE0add5 = BCT_UPC_E1_2SUPPS,
        UPCE1add5 = BCT_UPC_E1_5SUPPS,
        Tripoptik = BCT_TRIOPTIC_CODE_39,
        Bookland = BCT_BOOKLAND_EAN,
        Coupon = BCT_COUPON_CODE,
        PDF417 = BCT_PDF417,
        F2Of5Ident = BCT_STANDARD_2OF5,
        F2Of5IDLogistic = BCT_MSI,
        QRCODE = BCT_QRCODE,
        DATAMATRIX = BCT_DATAMATRIX,
        SEMACODE = BCT_SEMACODE,
        AZTEKCODE = BCT_AZTEK,
        MAXICODE = BCT_MAXICODE,
    }
    /// <summary>
    /// Trieda BarCodeReaderEventArgs zoskupuje spolu udalosti eventu
    /// </summary>
    public class BarCodeReaderEventArgs : EventArgs
    {
        private string _BarCode;
        private BarCodeTypes _CodeType;
        private bool _AllowNextScan;

        /// <summary>
        /// property BarCode urcuje stringovu reprezentaciu naskenovaneho kodu
        /// </summary>
        public string BarCode
        {
            get 
            {
                return _BarCode;
            }
        }

        /// <summary>
        /// property CodeType vrati typ naskenovaneho kodu
        /// </summary>
        public BarCodeTypes CodeType
        {
            get 
            {
                return _CodeType;
            }
        }

        /// <summary>
        /// false - ak nechceme dalsi skan prijmat na spracovanie
        /// true - ak dalsi skann je OK
        /// </summary>
        public bool AllowNextScan
        { 
            get 
            {
                return _AllowNextScan;
            }
            set
            {
                _AllowNextScan = value;
            }
        }
        /// <summary>
        /// konstruktor udalosti naskenovania
        /// </summary>
        /// <param name="barCode">hodnota naksenovaneho kodu</param>
        /// <param name="codeType">typ naskenovaneho kodu</param>
        public BarCodeReaderEventArgs(string barCode, BarCodeTypes codeType)
        {
            _BarCode = barCode;
            _CodeType = codeType;
            // Scans are accepted by default; a handler sets AllowNextScan to false to refuse the
            // next one.
            _AllowNextScan = true;
        }
        /// <summary>
        /// nema oodporu na priame vyuzitie. musi mat akutalnu a zmyselnu spravu
        /// </summary>
        public static BarCodeReaderEventArgs DecodeScannerMessage(string message)
        {
            // The message format is "code<VT>typeName". The code part is trimmed, and the type
            // name is matched to BarCodeTypes by name, ignoring case. A message without the
            // separator throws IndexOutOfRangeException, and an unknown name throws
            // ArgumentException.
            string[] parts = message.Split(new char[] {'\x0b'});
            return new BarCodeReaderEventArgs(parts[0].Trim(), (BarCodeTypes) Enum.Parse(typeof(BarCodeTypes),parts[1],true));
        }
    }

    /// <summary>
    /// delegate pre udalost BarCode Scan
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">obsahuje informacie o naskenovanom kode</param>
    public delegate void BarCodeHandler(object sender, BarCodeReaderEventArgs e);

    /// <summary>
    /// delegate pre udalost zachytenia obrazka
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="picture">obrazok zachyteny prostrednictvom kamery</param>
    public delegate void ImageHandler(object sender, System.IO.MemoryStream picture);

    public delegate void OnKeyStateChangedHandler(object sender, string keyStatus);

    public delegate void OnBatteryIndikatorHandler(object sender, int level);

    public delegate void OnWLANIndikatorHandler(object sender, int newLevel);
}
