/*
 * Creates a TextBox that starts hidden, with 9-point Tahoma, a single border, a light sky blue
 * background and a 22-pixel height; the code that uses it must position, size and show it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Base
{
        public class GTextBox : TextBox
        {
            public GTextBox()
            {
                Enabled = true;

                Font = new Font("Tahoma", 9F, FontStyle.Regular);
                Location = new Point(1, 0);
                Name = "textBoxEditGrid";
                Size = new Size(1, 1);
                TabIndex = 2;
                Height = 22;
                BorderStyle = BorderStyle.FixedSingle;
                BackColor = Color.LightSkyBlue;

                Visible = false;
            }
        }
}
