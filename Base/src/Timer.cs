using System.Threading;

namespace Base
{
    /// <summary>
    /// Vylepšená třída pro vytvoření a práci s timerem<br></br>
    /// Při vytvoření se timer nespustí.<br></br>
    /// Pro spuštění se musí zavolat metoda<br></br>
    /// Start
    /// </summary>
    public sealed class Timer
    {
        bool _isRunning;
        System.Threading.Timer _Timer;
        int _interval;

        /// <summary>
        /// Konstruktor třídy.
        /// </summary>
        /// <param name="elapsedEventHandler">Slouží jako callback třídy.</param>
        public Timer(System.Threading.TimerCallback elapsedEventHandler)
        {
            // -1 is Timeout.Infinite, so the timer is created stopped and stays stopped until
            // Start runs with a positive interval.
            _interval = -1;
            _isRunning = false;
            _Timer = new System.Threading.Timer(elapsedEventHandler,null, _interval, _interval);
        }

        /// <summary>
        /// Metoda pro spuštění timeru
        /// </summary>
        public void Start()
        {
            _Timer.Change(_interval, _interval);
            // Start with an interval of zero or less leaves the timer marked as not running, so a
            // later Interval change does not restart it.
            _isRunning = _interval > 0;
        }

        /// <summary>
        /// Metoda pro zastavení timeru
        /// </summary>
        public void Stop()
        {
            _Timer.Change(-1, -1);
            _isRunning = false;
        }

        public int Interval
        {
            set
            {
                _interval = value;
                // Changing the interval of a running timer restarts it, and the countdown begins
                // again from zero.
                if (_isRunning) Start();
            }
            get { return _interval; }
        }

    }
}
