/*
 * Maps each handheld family to a DeviceFactory subclass that builds the objects used to talk to
 * that device: a barcode reader, which every subclass must supply, plus an audio notifier and
 * keyboard, WLAN and battery managers. A subclass overrides only the parts its device provides.
 * The rest fall back to the base class, which returns a plain Notification or one of the Empty
 * managers below; these do nothing and report zero, false or an empty string. Each Get call builds
 * a new object, so a caller that wants one shared instance must keep it.
 */
namespace BarCodeScanner
{
    /// <summary>
    /// Symbol devices get their own reader, audio, keyboard and WLAN objects, plus the
    /// CoreBatteryManager that the Dolphin factory also uses.
    /// </summary>
    class SymbolBarcodeScannerFactory : DeviceFactory
    {
        public override BarCodeReader GetBarcodeScanner()
        {
            return new SymbolBarCodeReader();
        }
        public override Notification GetAudio()
        {
            return new SymbolAudio();
           
        }
        public override KeyboardManager GetKeyBoardManager()
        { 
            return new SymbolKeyBoardManager();
        }

        public override WLANManager GetWLANManager()
        {
            return new SymbolWLANManager();
        }
        public override BatteryManager GetBatteryManager()
        {
            return new CoreBatteryManager();
        }
    }

    /// <summary>
    /// Overrides only the reader, so audio, keyboard, WLAN and battery come from the DeviceFactory
    /// defaults, as for the Intermec, DataLogic, Nautiz and Casio factories below.
    /// </summary>
    class UnitechBarcodeScannerFactory : DeviceFactory
    {
        public override BarCodeReader GetBarcodeScanner()
        {
            return new UnitechBarCodeReader();
        }
    }
    class DolphinBarcodeScannerFactory : DeviceFactory
    {
        public override BarCodeReader GetBarcodeScanner()
        {
            return new DolphinBarcodeReader();
        }
        public override KeyboardManager GetKeyBoardManager()
        {
            // If the Dolphin keyboard manager cannot be built, the exception is swallowed and the
            // base EmptyKeyBoardManager is returned, so the caller gets an object either way.
            try
            {
                return new DolphinKeyBoardManager();
            }
            catch
            {
                return base.GetKeyBoardManager();
            }
        }
        public override BatteryManager GetBatteryManager()
        {
            return new CoreBatteryManager();
        }
    }
    class IntermecBarcodeScannerFactory : DeviceFactory
    {
        public override BarCodeReader GetBarcodeScanner()
        {
            return new IntermecBarCodeReader();
        }
    }
    /// <summary>
    /// Denso and Psion supply their own reader and audio but keep the default keyboard, WLAN and
    /// battery managers.
    /// </summary>
    class DensoBarcodeScannerFactory : DeviceFactory
    {
        public override BarCodeReader GetBarcodeScanner()
        {
            return new DensoBarCodeReader();
        }
        public override Notification GetAudio()
        {
            return new DensoAudio();

        }
    }
    class PsionBarcodeScannerFactory : DeviceFactory
    {
        public override BarCodeReader GetBarcodeScanner()
        {
            return new PsionBarCodeReader();
        }
        public override Notification GetAudio()
        {
            return new PsionAudio();

        }
    }

    class DataLogicScannerFactory : DeviceFactory
    {
        public override BarCodeReader GetBarcodeScanner()
        {
            return new DataLogicReader();
        }
    }

    class NautizScannerFactory: DeviceFactory 
    {
        public override BarCodeReader GetBarcodeScanner()
        {
            return new NautizReader();
        }
    }
    class CasioDTX8ScannerFactory: DeviceFactory 
    {
        public override BarCodeReader GetBarcodeScanner()
        {
            return new CasioDTX8Reader();
        }
    }
    /// <summary>
    /// Trieda DeviceFactory implementuje vytvorovanie instancii trried
    /// pre rozne casti dedikovane pre pripojenie
    /// </summary>
    abstract class DeviceFactory
    {
        /// <summary>
        /// metoda na vytrojenie readeru 
        /// </summary>
        public abstract BarCodeReader GetBarcodeScanner();
        /// <summary>
        /// metoda na audio notification
        /// </summary>
        public virtual Notification GetAudio()
        {
            // Used by every factory that does not override GetAudio.
            return new Notification();
        }
        /// <summary>
        /// metoda na riadenie klavesnice
        /// </summary>
        public virtual KeyboardManager GetKeyBoardManager()
        {
            // Default for factories without a keyboard override, and also the fallback in the
            // Dolphin factory.
            return new EmptyKeyBoardManager();
        }
        /// <summary>
        /// metoda na wifi manager
        /// </summary>
        public virtual WLANManager GetWLANManager()
        {
            return new EmptyWLANManager();
        }
        public virtual BatteryManager GetBatteryManager()
        {
            // Default for every factory except Symbol and Dolphin, which return
            // CoreBatteryManager.
            return new EmptyBatteryManager();
        }
    }

    /// <summary>
    /// Keyboard manager with no device behind it: setup and disposal do nothing, and the key state
    /// is always the empty string.
    /// </summary>
    class EmptyKeyBoardManager : KeyboardManager
    {
        internal override void _Dispose()
        {
        }
        internal override void Init()
        {
        }

        public override string CurrentKeyState
        {
            get { return ""; }
        }
    }
    /// <summary>
    /// Initialize and EnableDeviceScanner report failure with false, while DisableDeviceScanner
    /// reports success with true.
    /// </summary>
    class EmptyBarCodeReader : BarCodeReader
    {
        protected override bool Initialize()
        {
            return false;
        }

        protected override void Terminate()
        {
        }

        protected override void BarcodeInitialize()
        {
        }

        protected override bool EnableDeviceScanner()
        {
            return false;
            
        }

        protected override bool DisableDeviceScanner()
        {
            return true;
        }

    }
    /// <summary>
    /// WLAN manager with no adapter behind it. It reports signal level 0, never reports being
    /// disposed, reports the adapter as off and fails the adapter test; PowerOnAdapter does
    /// nothing.
    /// </summary>
    class EmptyWLANManager : WLANManager 
    {
        internal override void _Dispose()
        {
        }

        internal override void _Init()
        {
        }

        public override int SignalLevel
        {
            get { return 0; }
        }

        public override bool IsWLANDisposed
        {
            get { return false; }
        }

        public override void PowerOnAdapter()
        {
        }

        public override bool GetPowerOnAdapter()
        {
            return false;
        }

        public override bool TestWLANAdapter()
        {
            return false;
        }

        /// <summary>
        /// The setter still records the value in _EnableWLANManager, but this getter and
        /// IsEnableWLANManager keep returning false.
        /// </summary>
        public override bool EnableWLANManager
        {
            get
            {
                return false;
            }
            set
            {
                _EnableWLANManager = value;
            }
        }

        public override bool IsEnableWLANManager
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Battery counterpart of EmptyWLANManager: the level is 0 and the enable flags read false
    /// whatever is set.
    /// </summary>
    class EmptyBatteryManager : BatteryManager
    {
        internal override void _Dispose()
        {
        }

        internal override void Init()
        {
        }

        public override int BatteryLevel
        {
            get { return 0; }
        }

        public override bool IsBatteryDisposed
        {
            get { return false; }
        }

        public override bool EnableBatteryManager
        {
            get
            {
                return false;
            }
            set
            {
                _EnableBatteryManager = value;
            }
        }

        public override bool IsEnableBatteryManager
        {
            get { return false; }
        }
    }
}
