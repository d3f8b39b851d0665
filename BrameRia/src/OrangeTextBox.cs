/*
 * Single-line text box that checks its text against a chosen input style when validated, masks
 * input for the Heslo style, selects its contents on focus, and shows or parks the input panel as
 * focus comes and goes.
 */
using System;
using System.Windows.Forms;
using BarCodeScanner;
using Base;

namespace BrameRia
{
    class OrangeTextBox : TextBox
    {
        public OrangeTextBox()
        {
            Validating += new System.ComponentModel.CancelEventHandler(MytextBox_Validating);
        }

        public InputStyle TypVstupu
        {
            get
            {
                return _TypVstupu;
            }
            set
            {
                _TypVstupu = value;
                // Only the Heslo style changes how text is shown; the other styles affect
                // validation alone.
                if (_TypVstupu == InputStyle.Heslo)
                    base.PasswordChar = '*';
            }
        }

        private InputStyle _TypVstupu = InputStyle.Text;

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Selecting everything on focus lets new typing replace the old value.
            if (!String.IsNullOrEmpty(Text))
                base.SelectAll();
            if (cIni.AutoKeyboard)
                Form1.ShowInputPanel(this);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);            
            if (cIni.AutoKeyboard && MobileDevice.IsWinCE)
            {
                MobileDevice.SIP.Enabled = false;
                MobileDevice.SIP.SetLocation(0, Screen.PrimaryScreen.Bounds.Height - MobileDevice.SIP.Bounds.Height);
            }
        }

        /// <summary>
        /// Kontroluj, jestli data odpoviduja alespon povere nastavenym typum
        /// </summary>
        private void MytextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Empty text always passes; only Numeric and Datum are checked, and setting e.Cancel
            // keeps focus in the box.
            if (!String.IsNullOrEmpty(Text))
            {
                switch (_TypVstupu)
                {
                    case InputStyle.Numeric:
                        if (!Others.KontrolaStrToDec(Text))
                        {
                            e.Cancel = true;
                        }
                        break;
                    case InputStyle.Datum:
                        try
                        {
                            // The converted value is not used; the call serves only as a format
                            // test, and only FormatException counts as invalid input.
                            System.Data.SqlTypes.SqlDateTime dtVystup = Others.ConvertToDateTime(Text);
                        }
                        catch (FormatException )
                        {
                            e.Cancel = true;
                        }
                        break;
                }
            }
        }
    }
}
