/*
 * Base for reporting the device keyboard state as text. A subclass sets up its keypad in Init,
 * builds a string such as CTRL+ALT in CurrentKeyState, and calls FireStateChangedEvent, which
 * passes that string to OnKeyStateChanged subscribers. The subclass reads Delimiter and
 * DisplayKeyShortCuts while it builds the text.
 */
using System;
using Symbol.Keyboard;


namespace BarCodeScanner
{
    public abstract class KeyboardManager : System.IDisposable
    {
        public event OnKeyStateChangedHandler OnKeyStateChanged;
        public string Delimiter { get { return _delimiter; } set { _delimiter = value; } }
        public bool DisplayKeyShortCuts { get { return _DisplayKeyShortCuts; } set { _DisplayKeyShortCuts = value; } }
        
        protected bool _DisplayKeyShortCuts;
	    private string _delimiter = "+";
        protected const string CTRL = "CTRL";
        protected const string ALT = "ALT";
        protected const string NUMLOCK = "1";
        protected const string CAPSLOCK = "A";
        protected const string FUNCTION = "F";
        protected const string SHIFT = "SFT";
        protected const string NOTDEFINED = "";
        protected const string ALPHA = "a";


        internal KeyboardManager()
        {
            _DisplayKeyShortCuts = true;
            // Init runs from this base constructor, after DisplayKeyShortCuts is set to true, so
            // the subclass keypad hooks are live before the subclass constructor body runs.
            Init();

        }

        public void Dispose()
        {

            _Dispose();

        }

        protected void FireStateChangedEvent()
        {
            if (OnKeyStateChanged != null)
                OnKeyStateChanged(this, CurrentKeyState);
        }

        internal abstract void _Dispose();
        internal abstract void Init();

        public abstract string CurrentKeyState { get; }

    }
}
