using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Base
{
    /// <summary>
    /// Funkce systému Windows CE (coredll). Volají se jen tam, kde volající hlídá platformu
    /// nebo chytá výjimku chybějící knihovny.
    /// </summary>
    public static class ExternalFunctions
    {
        private const uint SPI_GETOEMINFO = 258;

        /// <summary>
        /// Windows Mobile (Pocket PC, Smartphone); na jiné platformě než Windows CE vždy false
        /// </summary>
        public static bool IsWinMobile
        {
            get { return BarCodeScanner.MobileDevice.IsWinMobile; }
        }

        /// <summary>
        /// Název zařízení od výrobce (OEM info); mimo Windows CE jméno počítače
        /// </summary>
        public static string GetMachineName()
        {
            if (Environment.OSVersion.Platform != PlatformID.WinCE) return Environment.MachineName;
            StringBuilder sb = new StringBuilder(128);
            if (!Coredll.SystemParametersInfo(SPI_GETOEMINFO, (uint)sb.Capacity, sb, 0)) return string.Empty;
            return sb.ToString();
        }

        [Flags]
        public enum SIPFlags : uint
        {
            SIPF_OFF = 0x00,
            SIPF_ON = 0x01,
            SIPF_DOCKED = 0x02,
            SIPF_LOCKED = 0x04
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// Stav softwarové klávesnice (SIP)
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SIPINFO
        {
            public uint cbSize;
            public SIPFlags fdwFlags;
            public RECT rcVisibleDesktop;
            public RECT rcSipRect;
            public uint dwImDataSize;
            public IntPtr pvImData;
        }

        public static class Coredll
        {
            [DllImport("coredll.dll")]
            public static extern bool SipGetInfo(ref SIPINFO pSipInfo);

            /// <summary>
            /// Plní strukturu MEMORYSTATUS (osm hodnot uint)
            /// </summary>
            [DllImport("coredll.dll")]
            public static extern unsafe void GlobalMemoryStatus(uint* lpBuffer);

            [DllImport("coredll.dll")]
            public static extern int FindWindow(string lpClassName, string lpWindowName);

            [DllImport("coredll.dll")]
            internal static extern bool SystemParametersInfo(uint uiAction, uint uiParam, StringBuilder pvParam, uint fWinIni);
        }
    }
}
