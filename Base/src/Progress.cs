using System;
using System.Windows.Forms;
using System.Threading;
using Base;

namespace Base
{
    /// <summary>
    /// Obecná implementace dialogu informujícího o zpoždění operace
    /// </summary>
    public class Progress : IProgress, IDisposable
    {
        private string _Title;
        private int _Timeout;
        private int _Pokus = 0;
        private DateTime _StartTime = DateTime.Now;
        private Cursor _OriginCursor = Cursor.Current;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="timeout">Timeout operace</param>
        public Progress(int timeout, string text)
        {
            // v Desktopu mame 8s timeout na WLAN indikator, po 8s se musi refreshnout, jinak zhasne
            if( BarCodeScanner.MobileDevice.WLAN.IsEnableWLANManager ) BarCodeScanner.MobileDevice.WLAN.WLANIndikatorChangeEvent(BarCodeScanner.MobileDevice.WLAN.SignalQuality, BarCodeScanner.MobileDevice.WLAN.SignalStrength);

            _Title = text + ":\r\n";
            _Timeout = timeout;
            // The cursor is changed only from a foreground thread, and Dispose restores it under
            // the same rule.
            if (!Thread.CurrentThread.IsBackground) Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            if (!Thread.CurrentThread.IsBackground) Cursor.Current = _OriginCursor;
        }

        /// <summary>
        /// Udělá pauzu podle zadaného delay a vrátí, jestli má ještě proces pokračovat v dalším pokusu.
        /// </summary>
        /// <param name="text">text pokusu</param>
        /// <param name="delay">Prodleva v sekundách.</param>
        /// <returns>Jestli má proces pokračovat v dalším pokusu.</returns>
        public bool NextStep(string text, int delay)
        {
            _Pokus++;

            TimeSpan cas = DateTime.Now - _StartTime;
            // Elapsed time is truncated to whole seconds; 7.9 s counts as 7.
            int elapsed = (int)cas.TotalSeconds;
            string message = _Pokus + ". attempt: " + elapsed + "/" + _Timeout + " s : " + text + "\r\n";
            Auditlog.AddToAuditlog(message);

            int timeLeft = _Timeout - elapsed;
            // At or past the timeout no sleep happens; the attempt is logged but the method
            // returns false.
            if (timeLeft <= 0) return false;

            // The last wait is cut to the remaining time: timeout 10, elapsed 8, delay 5 sleeps 2
            // s.
            if (timeLeft < delay) Thread.Sleep(timeLeft * 1000);
            else Thread.Sleep(delay * 1000);
            return true;
        }
    }
}
