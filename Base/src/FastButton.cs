/*
 * Buttons that raise Click when Return is pressed while they have focus, unless the static
 * IsWinMobile flag is set. BaseButton adds a dock style and a lighter background while focused,
 * and restores the earlier color when focus is lost.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Base
{
    /// <summary>
    /// Rychlé tlačítko.<br></br>
    /// Umožňuje aktivaci i užívání klávesy enter.
    /// </summary>
    [System.ComponentModel.DesignerCategory("Code")]
    public class FastButton : Button
    {
        #region Public members

        public FastButton(string text)
        {
            Font = Others.ApplyFontScale(Font);
            Text = text;
            Height = 25;
        }

        public FastButton() : this("OK") { }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Return is marked handled and turned into a click, and the base handler still
            // receives the key. IsWinMobile is one static flag shared by every FastButton, so
            // setting it turns this off for all of them at once.
            if ((e.KeyCode == Keys.Return) && !IsWinMobile)
            {
                e.Handled = true;
                OnClick(new EventArgs());
            }
            base.OnKeyDown(e);
        }

        public static bool IsWinMobile=false;
        #endregion
    }

    public class BaseButton : FastButton
    {
        #region Data

        Color _BackColor = SystemColors.Control;

        #endregion

        #region Public member
        public BaseButton(string text, DockStyle dockStyle) : base(text) 
        {
            Dock = dockStyle;
        }

        public BaseButton(string text): this(text,DockStyle.Bottom) {}



        #endregion

        #region Metody - override
        protected override void OnGotFocus(EventArgs e)
        {
            // The color in place when focus arrives is saved, so OnLostFocus puts back a color the
            // caller set and not just SystemColors.Control.
            _BackColor = BackColor;
            BackColor = SystemColors.ControlLightLight;
        }
 
        protected override void OnLostFocus(EventArgs e)
        {
            BackColor = _BackColor;
        }
        #endregion
    }
}
