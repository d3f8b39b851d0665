using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Base
{
    /// <summary>
    /// Panel s tlačítky: v řádku vedle sebe stejně široká, jinak pod sebou přes celou šířku.
    /// Tlačítka jsou přímo v Controls v pořadí přidání.
    /// </summary>
    [System.ComponentModel.DesignerCategory("Code")]
    public class ControlPanel : Panel
    {
        /// <summary>
        /// Nejvyšší počet prvků v jednom řádku (ControlPanelContainer pak založí další řádek)
        /// </summary>
        public const int MaxPocetVRadku = 3;
        private const int _Mezera = 1;

        bool _VRadku;

        /// <summary>
        /// Řádek tlačítek vedle sebe dole
        /// </summary>
        public ControlPanel() : this(DockStyle.Bottom, true) { }

        /// <param name="dock">Ukotvení panelu</param>
        /// <param name="vRadku">true = prvky vedle sebe v jednom řádku, false = pod sebou</param>
        public ControlPanel(DockStyle dock, bool vRadku)
        {
            Dock = dock;
            _VRadku = vRadku;
            if (!_VRadku && (dock == DockStyle.Left || dock == DockStyle.Right || dock == DockStyle.Fill)) AutoScroll = true;
        }

        /// <summary>
        /// Vejde se do řádku další prvek
        /// </summary>
        public bool CanAddControl
        {
            get { return !_VRadku || Controls.Count < MaxPocetVRadku; }
        }

        public void AddControl(Control control)
        {
            control.Dock = DockStyle.None;
            Controls.Add(control);
            _Rozmistit();
        }

        public void AddControls(IEnumerable<Control> controls)
        {
            foreach (Control c in controls)
            {
                c.Dock = DockStyle.None;
                Controls.Add(c);
            }
            _Rozmistit();
        }

        public void AddControls(params Control[] controls)
        {
            AddControls((IEnumerable<Control>)controls);
        }

        public void FocusToFirst()
        {
            if (Controls.Count > 0) Controls[0].Focus();
        }

        /// <summary>
        /// Odstraní a uvolní všechny prvky
        /// </summary>
        public void SmazControly()
        {
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                Control c = Controls[i];
                Controls.RemoveAt(i);
                c.Dispose();
            }
            _Rozmistit();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            _Rozmistit();
        }

        /// <summary>
        /// Rozmístí prvky a výšku panelu přizpůsobí jejich výšce (ukotvený vlevo, vpravo nebo vyplňující panel svou výšku drží)
        /// </summary>
        void _Rozmistit()
        {
            int pocet = Controls.Count;
            if (pocet == 0) return;
            int sirka = ClientSize.Width;
            int vyska;
            if (_VRadku)
            {
                int h = 0;
                foreach (Control c in Controls) h = Math.Max(h, c.Height);
                // stejná šířka pro všechny s mezerou 1 px, jako v CaptureImageForm
                int w = (sirka - (pocet + 1) * _Mezera) / pocet;
                int x = _Mezera;
                foreach (Control c in Controls)
                {
                    c.Bounds = new Rectangle(x, _Mezera, w, h);
                    x += w + _Mezera;
                }
                vyska = h + 2 * _Mezera;
            }
            else
            {
                int y = AutoScrollPosition.Y;
                foreach (Control c in Controls)
                {
                    c.Bounds = new Rectangle(0, y, sirka, c.Height);
                    y += c.Height + _Mezera;
                }
                vyska = y - AutoScrollPosition.Y;
            }
            if (Dock != DockStyle.Left && Dock != DockStyle.Right && Dock != DockStyle.Fill && Height != vyska) Height = vyska;
        }
    }
}
