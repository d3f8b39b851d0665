using System;
using System.Windows.Forms;

namespace BarCodeScanner
{
    /// <summary>
    /// Battery status of the device; the derived class reads the battery.
    /// </summary>
    public abstract class BatteryManager : IDisposable
    {
        /// <summary>
        /// Raised with the new level 0 to 4.
        /// </summary>
        public event OnBatteryIndikatorHandler OnBatteryIndikatorChange;

        protected bool _EnableBatteryManager;

        /// <summary>
        /// The constructor calls the abstract Init, so derived Init runs before derived
        /// constructor bodies.
        /// </summary>
        internal BatteryManager()
        {
            Init();
        }

        public void Dispose()
        {
            _Dispose();
        }

        protected void FireBatteryIndikatorChange(int level)
        {
            if (OnBatteryIndikatorChange != null)
                OnBatteryIndikatorChange(this, level);
        }

        internal abstract void _Dispose();
        internal abstract void Init();

        /// <summary>
        /// Battery level 0 to 4.
        /// </summary>
        public abstract int BatteryLevel { get; }
        public abstract bool IsBatteryDisposed { get; }
        public abstract bool EnableBatteryManager { get; set; }
        public abstract bool IsEnableBatteryManager { get; }
    }

    /// <summary>
    /// Battery manager of Windows CE (GetSystemPowerStatusEx2); while enabled it polls the level
    /// every minute and raises the event when the level changes.
    /// </summary>
    class CoreBatteryManager : BatteryManager
    {
        Timer _Obnova = null;
        bool _Disposed = false;
        int _LastLevel = -1;

        internal override void _Dispose()
        {
            _Disposed = true;
            if (_Obnova != null)
            {
                _Obnova.Enabled = false;
                _Obnova.Dispose();
                _Obnova = null;
            }
        }

        internal override void Init()
        {
            _Obnova = new Timer();
            _Obnova.Tick += new EventHandler(_Obnova_Tick);
            _Obnova.Interval = 60000;
            _Obnova.Enabled = _EnableBatteryManager;
        }

        void _Obnova_Tick(object sender, EventArgs e)
        {
            int level = BatteryLevel;
            if (level != _LastLevel)
            {
                _LastLevel = level;
                FireBatteryIndikatorChange(level);
            }
        }

        /// <summary>
        /// 0-19 % gives 0, 20-39 % gives 1 and so on up to 4; no reading gives 0.
        /// </summary>
        public override int BatteryLevel
        {
            get
            {
                MobileDevice.SYSTEM_POWER_STATUS_EX2 status;
                if (MobileDevice.GetSystemPowerStatus(out status) == 0)
                    return 0;
                return Math.Min(4, status.BatteryLifePercent / 20);
            }
        }

        public override bool IsBatteryDisposed
        {
            get { return _Disposed; }
        }

        public override bool EnableBatteryManager
        {
            get
            {
                return _EnableBatteryManager;
            }
            set
            {
                _EnableBatteryManager = value;
                _Obnova.Enabled = value;
            }
        }

        public override bool IsEnableBatteryManager
        {
            get { return !_Disposed; }
        }
    }
}
