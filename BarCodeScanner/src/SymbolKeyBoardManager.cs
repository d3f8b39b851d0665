/*
 * Turns Symbol keypad notifications into modifier text. Each KeyStateNotify or AlphaNotify
 * rebuilds _CurrentState from the key state bits and the keypad's alpha mode, joins the labels
 * with Delimiter, and then raises the base change event. DisplayKeyShortCuts chooses short labels
 * such as F or long ones such as FUNC.
 */
using Symbol.Keyboard;
namespace BarCodeScanner
{
    /// <summary>
    /// WM záležitost protoze implementuje klavesnici
    /// </summary>
    class SymbolKeyBoardManager : KeyboardManager
    {
        private KeyPad klavesnice;
        internal override void _Dispose()
        {
            klavesnice.Dispose();
        }

        internal override void Init()
        {
            klavesnice = new KeyPad();
            klavesnice.KeyStateNotify += new KeyPad.KeyboardEventHandler(klavesnice_KeyStateNotify);
            // try protoze obcas to vyhodi exception na nepodporovany event u start up skeneru
            // ale nemusi to vadit, iosu to jaraze
            try
            {
                klavesnice.AlphaNotify += new KeyPad.KeyboardEventHandler(klavesnice_KeyStateNotify);
            }
            catch
            { }

        }

        private string _CurrentState;
        private void klavesnice_KeyStateNotify(object sender, KeyboardEventArgs e)
        {
            // Rebuilt from scratch on every notification. Example with short labels and the
            // default delimiter: KeyState 132 outside alpha mode sets bits 128 and 4, which gives
            // F+CTRL+1.
            _CurrentState = string.Empty;

            if ((e.KeyState & 128) > 0)
                _AddKey(DisplayKeyShortCuts ? FUNCTION : "FUNC");

            if ((e.KeyState & 32) > 0)
                _AddKey(DisplayKeyShortCuts ? NUMLOCK : "123");

            if ((e.KeyState & 8) > 0)
                _AddKey(ALT);

            if ((e.KeyState & 4) > 0)
                _AddKey(CTRL);



            if (klavesnice.AlphaMode)
            {
                // In alpha mode, bit 2, or bit 64 together with any other bit, selects the
                // upper-case label. KeyState 66 gives A, while 64 alone gives a.
                if ((((e.KeyState & 64) > 0) && (e.KeyState != 64)) ||
                    ((e.KeyState & 2) > 0))
                    _AddKey(DisplayKeyShortCuts ? CAPSLOCK : "ABC");
                else
                    _AddKey(DisplayKeyShortCuts ? ALPHA : "abc");
            }
            else
            {
                if ((e.KeyState & 2) > 0)
                    _AddKey(DisplayKeyShortCuts ? SHIFT : "SHIFT");

                _AddKey(DisplayKeyShortCuts ? NUMLOCK : "123");
            }

            FireStateChangedEvent();
        }

        private void _AddKey(string key)
        {

            _CurrentState = _CurrentState + (!string.IsNullOrEmpty(_CurrentState) ? Delimiter : string.Empty) + key;
        }

        public override string CurrentKeyState
        {
            get { return _CurrentState; }
        }
    }
}
