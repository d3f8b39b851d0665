/*
 * Reports WLAN state on Symbol devices through the Fusion WLAN API. _Init starts a Windows Forms
 * timer that fires every 3000 ms while the manager is enabled. Each tick raises
 * WLANIndikatorChangeEvent so listeners can read SignalLevel, which sorts the raw strength of the
 * first adapter into levels 0 to 5. The adapter methods each open a short-lived WLAN object, work
 * only on Adapters[0], and turn exceptions into false or a fallback result. _Init must run before
 * EnableWLANManager is set, and _Dispose clears the timer again.
 */
using System;
using Symbol.Fusion.WLAN;
using System.Windows.Forms;
using Symbol.Fusion;

namespace BarCodeScanner
{
    class SymbolWLANManager : WLANManager
    {
        internal override void _Dispose()
        {
            // The flag is raised before the timer is stopped, so IsWLANDisposed reads true at
            // once; a second call finds the timer null and skips it.
            _WLANDisposed = true;
            if (_ObnovaSignalu != null)
            {
                _ObnovaSignalu.Enabled = false;
                _ObnovaSignalu.Dispose();
                _ObnovaSignalu = null;
            }
        }

        internal override void _Init()
        {
            _WLANDisposed = false;
            // A WLAN object is created and disposed at once; if its constructor throws, _Init
            // exits before the timer exists.
            using (WLAN newW = new WLAN())
            {
            }
            _ObnovaSignalu = new Timer();
            _ObnovaSignalu.Tick += new EventHandler(_ObnovaSignalu_Tick);
            _ObnovaSignalu.Interval = 3000;
            // Ticks start here only if enabling was requested before _Init; otherwise the timer
            // waits for the EnableWLANManager setter.
            _ObnovaSignalu.Enabled = _EnableWLANManager;
            _IsEnableWLANManager = true;
           
        }

        void _ObnovaSignalu_Tick(object sender, EventArgs e)
        {
            WLANIndikatorChangeEvent();
        }

        /// <summary>
        /// Vrati aktualnu uroven signalu wifi
        /// </summary>
        public override int SignalLevel
        {
            get
            {
                int result = 0;
                // While disabled, the adapter is not queried and the level stays 0.
                if (_EnableWLANManager)
                {
                    int level = _SignalStrength();
                   
                    // Zero is treated as "no reading" and gives level 0; the failure value from
                    // _SignalStrength is -100, which falls below every threshold and also gives 0.
                    // Example: -55 gives 3, -90 gives 1, -97 gives 0.
                    if (level == 0)
                        result = 0;
                    else if (level >= -40)
                        result = 5;
                    else if (level >= -50)
                        result = 4;
                    else if (level >= -60)
                        result = 3;
                    else if (level >= -85)
                        result = 2;
                    else if (level >= -96)
                        result = 1;

                }
                return result;
            }
        }

        public override bool EnableWLANManager
        {
            get
            {
                return _EnableWLANManager;
            }
            set
            {
                _EnableWLANManager = value;
                // This line uses the timer directly, so the setter needs _Init to have run and
                // _Dispose not to have cleared the timer.
                _ObnovaSignalu.Enabled = _EnableWLANManager;
            }
        }

        public override bool IsEnableWLANManager
        {
            get 
            {
                return _IsEnableWLANManager;
            }
        }

        public override void PowerOnAdapter()
        {
            try
            {
                using (WLAN newWLAN = new WLAN(FusionAccessType.COMMAND_MODE))
                {
                    Adapter adap = newWLAN.Adapters[0];
                    
                    // An adapter that is off is simply switched on. One that is already on is
                    // switched off and on again, then every disabled profile is enabled. Any
                    // failure, including one on a missing adapter, ends silently.
                    if (adap.PowerState == Adapter.PowerStates.Off)
                    {
                        adap.PowerState = Adapter.PowerStates.On;
                    }
                    else
                    {
                        adap.PowerState = Adapter.PowerStates.Off;
                        adap.PowerState = Adapter.PowerStates.On;
                        Profiles profiles = newWLAN.Profiles;
                        for (int i = 0; i < profiles.Length; i++)
                        {
                            Profile profile = profiles[i];
                            if (!profile.Enabled)
                            {
                                profile.Enabled = true;
                            }

                        }

                    }
                }
            }
            catch { }
        }

        public override bool IsWLANDisposed
        {
            get 
            {
                return _WLANDisposed;
            }
        }

        public override bool GetPowerOnAdapter()
        {
            bool result = false;
            try
            {
                using (WLAN newWLAN = new WLAN(FusionAccessType.COMMAND_MODE))
                {
                    Adapter adap = newWLAN.Adapters[0];
                    if (adap.PowerState == Adapter.PowerStates.On)
                        result = true;
                }
            }
            catch 
            {
                result = false;
            }

            return result;

        }

        /// <summary>
        /// Funkcia testovania wifi adaptera
        /// </summary>
        public override bool TestWLANAdapter()
        {
            //Ziskaj WLAN
            try
            {
                using (WLAN newWLAN = new WLAN(FusionAccessType.COMMAND_MODE))
                {
                    Adapter adap = newWLAN.Adapters[0];
                    // The result is true only when the first adapter reports
                    // CONNECTION_STATUS_NON; any other status or an exception gives false.
                    if (adap.ConnectionStatus != Adapter.ConnectionStatuses.CONNECTION_STATUS_NON)
                    {
                        
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the raw reading even while the manager is disabled, unlike SignalLevel.
        /// </summary>
        public override int SignalStrength { get { return _SignalStrength(); } }

        int _SignalStrength()
        {
            // The result is -100 whenever any exception is raised while opening the WLAN in
            // statistics mode or reading the first adapter.
            int result = -100;
            try
            {
                using (WLAN newWLAN = new WLAN(FusionAccessType.STATISTICS_MODE))
                {
                    
                    Adapter adap = newWLAN.Adapters[0];
                    result = adap.SignalStrength;
                }
            }
            catch (Exception)
            {
                result = -100;
                
            }
            return result;
        }

        Timer _ObnovaSignalu = null;
        bool _WLANDisposed = false;
    }

}
