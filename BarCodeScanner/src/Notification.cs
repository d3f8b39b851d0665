using System.Runtime.InteropServices;

namespace BarCodeScanner
{
    /// <summary>
    /// Sound notification of the device; a derived class may use the device's own audio.
    /// </summary>
    public class Notification
    {
        const uint MB_ICONHAND = 0x10;
        const uint MB_ICONEXCLAMATION = 0x30;

        /// <summary>
        /// Plays the system sound for the type on Windows CE; elsewhere it does nothing.
        /// </summary>
        public virtual void BeepVibrate(MobileDevice.SoundType type)
        {
            if (MobileDevice.IsWinCE)
                MessageBeep(type == MobileDevice.SoundType.Error ? MB_ICONHAND : MB_ICONEXCLAMATION);
        }

        [DllImport("coredll.dll")]
        static extern bool MessageBeep(uint uType);
    }
}
