using System;

namespace BarCodeScanner
{
    /// <summary>
    /// Quality of the WLAN signal: the levels 0 to 5 of SignalLevel, or NotConnected.
    /// </summary>
    public enum WLANSignalQuality
    {
        NotConnected = -1,
    }

    public class WLANIndikatorEventArgs : EventArgs
    {
        private WLANSignalQuality _Quality;
        private int _Strength;

        public WLANIndikatorEventArgs(WLANSignalQuality quality, int strength)
        {
            _Quality = quality;
            _Strength = strength;
        }

        public WLANSignalQuality Quality { get { return _Quality; } }

        /// <summary>
        /// Signal strength in dBm; -100 or less means no signal.
        /// </summary>
        public int Strength { get { return _Strength; } }
    }

    /// <summary>
    /// WLAN status of the device; the derived class reads its adapter.
    /// </summary>
    public abstract class WLANManager : IDisposable
    {
        public event EventHandler<WLANIndikatorEventArgs> OnWLANIndikatorChange;

        protected bool _EnableWLANManager;
        protected bool _IsEnableWLANManager;

        /// <summary>
        /// The constructor calls the abstract _Init, so derived _Init runs before derived
        /// constructor bodies.
        /// </summary>
        internal WLANManager()
        {
            _Init();
        }

        public void Dispose()
        {
            _Dispose();
        }

        internal abstract void _Dispose();
        internal abstract void _Init();

        /// <summary>
        /// Signal level 0 to 5.
        /// </summary>
        public abstract int SignalLevel { get; }
        public abstract bool IsWLANDisposed { get; }
        public abstract void PowerOnAdapter();
        public abstract bool GetPowerOnAdapter();
        public abstract bool TestWLANAdapter();
        public abstract bool EnableWLANManager { get; set; }
        public abstract bool IsEnableWLANManager { get; }

        public WLANSignalQuality SignalQuality
        {
            get { return (WLANSignalQuality)SignalLevel; }
        }

        /// <summary>
        /// Signal strength in dBm; -100 when the device gives no reading.
        /// </summary>
        public virtual int SignalStrength
        {
            get { return -100; }
        }

        /// <summary>
        /// Sends the current quality and strength to the subscribers.
        /// </summary>
        public void WLANIndikatorChangeEvent()
        {
            WLANIndikatorChangeEvent(SignalQuality, SignalStrength);
        }

        public void WLANIndikatorChangeEvent(WLANSignalQuality quality, int strength)
        {
            if (OnWLANIndikatorChange != null)
                OnWLANIndikatorChange(this, new WLANIndikatorEventArgs(quality, strength));
        }
    }
}
