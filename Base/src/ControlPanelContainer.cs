using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Base
{
    public class ControlPanelContainer : Panel
    {
        int actualIndex=-1;
        List<ControlPanel> _Panels = new List<ControlPanel>();
        Point LocationForNext = new Point();

        public ControlPanelContainer()
        {
            Dock = DockStyle.Bottom;
        }

        public void AddButtons(Control[] buttons)
        {
            foreach (Control c in buttons) AddButton(c);
        }
        public void RemovePanel(ControlPanel panel)
        {
            if (_Panels.Contains(panel))
            {
                RemovePanel(_Panels.IndexOf(panel));
            }
        }

        public void RemovePanel(int index)
        {
            Controls.Remove(_Panels[index]);
            _Panels.RemoveAt(index);
            _Panels.TrimExcess();
            // After any removal, new buttons go to the last row and not to the row that was
            // removed.
            actualIndex = _Panels.Count - 1;
            // The remaining rows are stacked again from the top and the container height is
            // recomputed from them.
            OnResize(new EventArgs());
        }

        public void RemoveAll()
        {
            Controls.Clear();
            _Panels.Clear();
            actualIndex = -1;
            LocationForNext = new Point();
        }

        public void AddButton(Control btn)
        {
            // A new row starts when there is none yet or when the current row reports that it is
            // full.
            if (actualIndex < 0 || !_Panels[actualIndex].CanAddControl)
            {
                actualIndex = AddPanel();
            }

            _Panels[actualIndex].AddControl(btn);
            // The row took the height of its buttons, so the rows are stacked again.
            OnResize(new EventArgs());
        }

        int AddPanel()
        {
            ControlPanel panel = new ControlPanel(DockStyle.None,true);
            AddPanel(panel);
            return _Panels.IndexOf(panel);
        }

        public void AddPanel(ControlPanel panel)
        {
            if (panel != null)
            {
                panel.Dock = DockStyle.None;
                Controls.Add(panel);
                panel.Location = LocationForNext;
                panel.Width = Width;
                panel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                // Rows are stacked top to bottom: each new row starts where the previous one ends.
                LocationForNext = new Point(0, panel.Location.Y + panel.Size.Height);
                _Panels.Add(panel);
                OnResize(new EventArgs());
            }
        }


            


        protected override void OnResize(EventArgs e)
        {
            // The next row goes below the last one, or to the top when there is none.
            LocationForNext = new Point();
            if (_Panels.Count > 0)
            {
                int newHeight = 0;

                foreach (ControlPanel panel in _Panels)
                {
                    // Each row is stretched to the container width, keeps its own height and is
                    // placed right below the previous one.
                    panel.Size = new Size(Width, panel.Height);
                    panel.Location = LocationForNext;
                    newHeight += panel.Height;
                    LocationForNext = new Point(0, newHeight);
                }

                // The container height becomes the sum of the row heights; with no rows it is left
                // unchanged.
                Height = newHeight;
            }
        }
    }
}
