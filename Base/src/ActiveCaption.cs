using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Base
{
    /// <summary>
    /// Vlastní titulek okna v režimu celé obrazovky: text vlevo, ovládací prvky (ikony, zavírací tlačítko) vpravo
    /// </summary>
    [System.ComponentModel.DesignerCategory("Code")]
    public class ActiveCaption : Panel
    {
        Label _Text;

        public ActiveCaption(int height)
        {
            Dock = DockStyle.Top;
            Height = height;
            BackColor = SystemColors.ActiveCaption;
            _Text = new Label();
            _Text.Dock = DockStyle.Fill;
            _Text.TextAlign = ContentAlignment.MiddleLeft;
            _Text.ForeColor = SystemColors.ActiveCaptionText;
            _Text.Font = new Font(_Text.Font.Name, _Text.Font.Size, FontStyle.Bold);
            Controls.Add(_Text);
        }

        public override string Text
        {
            get { return _Text != null ? _Text.Text : base.Text; }
            set { if (_Text != null) _Text.Text = value; else base.Text = value; }
        }

        /// <summary>
        /// Přidá prvky zleva doprava za text titulku; poslední prvek je úplně vpravo
        /// </summary>
        public void AddControls(List<Control> controls)
        {
            SuspendLayout();
            foreach (Control c in controls)
            {
                c.Dock = DockStyle.Right;
                // ukotvení se zpracuje od posledního prvku, ten se dostane nejvíc doprava
                Controls.Add(c);
            }
            ResumeLayout();
        }
    }
}
