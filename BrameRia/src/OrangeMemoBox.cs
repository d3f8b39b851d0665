/*
 * Multiline text box that shows the input panel on focus when the AutoKeyboard setting is on and,
 * on Windows CE, disables and parks the panel when focus leaves.
 */
using System;
using System.Windows.Forms;
using BarCodeScanner;

namespace BrameRia
{
    class OrangeMemoBox : TextBox
    {
        public OrangeMemoBox()
        {
            this.Multiline = true;
        }
        
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);            
            if (cIni.AutoKeyboard)
                Form1.ShowInputPanel(this);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);            
            if (cIni.AutoKeyboard && MobileDevice.IsWinCE)
            {
                MobileDevice.SIP.Enabled = false;
                // Parks the panel at the bottom edge: with a 320-pixel-high screen and an 80-pixel
                // panel, its top goes to y = 240.
                MobileDevice.SIP.SetLocation(0, Screen.PrimaryScreen.Bounds.Height - MobileDevice.SIP.Bounds.Height);
            }
        }

        private void MytextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!String.IsNullOrEmpty(Text))
            {
                e.Cancel = true;
            }
        }
    }
}
