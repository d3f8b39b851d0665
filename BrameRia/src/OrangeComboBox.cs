/*
 * Builds a combo box from a TComboBox description, copying its items, font, colour, list style,
 * selection and typed text, and can treat Enter as a move to the next control.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using BarCodeScanner;

namespace BrameRia
{
    class OrangeComboBox : ComboBox
    {
        private bool _EnterAsTab = false;

        public OrangeComboBox(TComboBox tCombo)
        {
            tCombo.setSharedAttributes(this);
            foreach (String item in tCombo.Items)
                base.Items.Add(item);
            this.Font = new Font(this.Font.Name, tCombo.TextX.TextSize, tCombo.TextX.Fstyle);
            this.ForeColor = tCombo.TextX.TextColor;
            // ListStyle true gives a pick-only list; false lets the user type free text.
            base.DropDownStyle = tCombo.ListStyle == true ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
            _EnterAsTab = tCombo.EnterAsTab;
            // Set after the items are copied, so the index refers to the new list.
            base.SelectedIndex = tCombo.getItemIndex();
            
            // Free text is restored only when no item was selected and the style allows typing.
            if(!String.IsNullOrEmpty(tCombo.Text)&& this.SelectedIndex < 0 && base.DropDownStyle == ComboBoxStyle.DropDown)
                Text = tCombo.Text;
        }


        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Enter moves focus forward among tab stops, wrapping at the end, and the key still
            // reaches the base handler.
            if (Char.IsControl(e.KeyChar) && e.KeyChar == '\r' && _EnterAsTab)
                base.Parent.SelectNextControl(this, true, true, false, true);
            base.OnKeyPress(e);
        }
    }
}
