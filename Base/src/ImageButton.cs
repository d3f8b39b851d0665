/*
 * Paints a Windows Forms button with an optional image and text into an offscreen bitmap, then
 * copies that bitmap to the screen in OnPaint. Mouse and focus handlers only set the pushed and
 * focused flags and call Invalidate, so each visual change happens in the next OnPaint. Layout
 * follows one of four cases: image and text with the image on top, image and text with the image
 * on the left, image only, or text only. Images are scaled down to fit but never enlarged, and the
 * colour of their top-left pixel is drawn as transparent. _MeasureText and _CorrectPosition are
 * shared by these cases: the first measures text and may wrap it, and the second shifts content
 * one pixel while a Fixed3D button is pushed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

namespace Base
{
    public class ImageButton : Control
    {

        #region Enums
        /// <summary>
        /// Chooses between the two image-and-text branches of OnPaint.
        /// </summary>
        public enum ImageLocation { Top = 0, Left = 1 };
        /// <summary>
        /// Inside this class this nested enum hides System.Windows.Forms.BorderStyle. Fixed3D swaps
        /// its white and black edges when pushed, FixedSingle draws a thin black frame that becomes
        /// 5 pixels wide when pushed, and None draws a frame only while pushed.
        /// </summary>
        public enum BorderStyle { Fixed3D = 0, FixedSingle = 1, None = 2 }
        #endregion

        #region Class Variables
        private ImageLocation _ImagePosition = ImageLocation.Top;
        private BorderStyle _ButtonStyle = BorderStyle.Fixed3D;
        /// <summary>
        /// Padding in pixels at the control edges, and also the gap between image and text in the
        /// left layout.
        /// </summary>
        private const int distance = 2;
        /// <summary>
        /// Vertical gap between the bottom of the image and the top of the text in the top layout.
        /// </summary>
        private const int controlDistance = 1;
        private Image image = null;
        private bool _multiLine = false;
        /// <summary>
        /// True from OnMouseDown until OnMouseUp; it selects the sunken border and the one-pixel
        /// content shift.
        /// </summary>
        private bool bPushed = false;
        /// <summary>
        /// Assigned to Font by _MeasureText when measuring with the current Font throws.
        /// </summary>
        private Font _fontZaloha = new Font("Arial", 10, FontStyle.Regular);
        private bool focused = false;
        /// <summary>
        /// Everything is drawn here first and copied to the screen in one DrawImage, which avoids
        /// flicker. It is created at the client size and made again when that size changes.
        /// </summary>
        private Bitmap m_bmpOffscreen;
        #endregion

        #region Properties

        /// <summary>
        /// Pozícia obrázku
        /// </summary>
        public ImageLocation ImagePosition
        {
            set
            {
                // Invalidate makes a layout change visible at once, whereas the setters below take
                // effect only at the next repaint.
                _ImagePosition = value;
                Invalidate();
            }
            get { return _ImagePosition; }
        }

        /// <summary>
        /// Štýl rámu
        /// </summary>
        public BorderStyle ButtonStyle
        {
            set { _ButtonStyle = value; }
            get { return _ButtonStyle; }
        }

        /// <summary>
        /// Primerane viacriadkové zobrazovanie textu, najmä kvoli textu v slovenčine.
        /// Môže viesť k zobrazeniu nevhodného textového zlomu (napr.za oddelovačom)
        /// </summary>
        public bool Multiline
        {
            set { _multiLine = value; }
            get { return _multiLine; }
        }

        /// <summary>
        /// Nastavuje robný font, použije ho v prípade ak sa vyskytne chyba pri nastavovaní fontu na hlavicu
        /// napr. sa nedá zohnať hlavica Arial, ak sa nasatví napr. font Arial 18, bold alebo font s veľkosťou 0.....
        /// </summary>
        public Font FontZaloha
        {
            set { _fontZaloha = value; }
            get { return _fontZaloha; }
        }

        /// <summary>
        /// Obrázok tlačidla
        /// </summary>
        public Image Image
        {
            // The control takes ownership: Dispose(true) disposes whatever Image is assigned here.
            set { image = value; }
            get { return image; }
        }

        /// <summary>
        /// The new modifier hides Control.Enabled, so the Invalidate below runs only when the
        /// property is set through an ImageButton reference. When disabled, text is drawn in
        /// GrayText.
        /// </summary>
        public new bool Enabled
        {
            set
            {
                base.Enabled = value;
                Invalidate();
            }
            get { return base.Enabled; }
        }
        #endregion

        public ImageButton()
            : base()
        {
            bPushed = false;
            focused = false;
            this.Size = new Size(21, 21);
        }

        #region UserControl Overrides

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphicsOff;
            Brush backgroundBrush = new SolidBrush(this.BackColor);

            // Make sure our offscreen Bitmap object is valid
            if(m_bmpOffscreen==null || m_bmpOffscreen.Size!=this.ClientSize)
            {
                if (m_bmpOffscreen != null) m_bmpOffscreen.Dispose();
                m_bmpOffscreen = new Bitmap(this.ClientSize.Width,
                this.ClientSize.Height);
            }
           
            // Create a Graphics object for offscreen drawing and
            // fill the background.
            graphicsOff = Graphics.FromImage(m_bmpOffscreen);
            // Clear provides the whole background, since OnPaintBackground is overridden to do
            // nothing.
            graphicsOff.Clear(this.BackColor);

            int xPos;
            int yPos;
            
            SolidBrush textBrush=new SolidBrush(!this.Enabled ? SystemColors.GrayText : this.ForeColor);
            if ((image != null) && !string.IsNullOrEmpty(this.Text))  // with Image and Text
            {
                string newText = this.Text;

                if (_ImagePosition == ImageLocation.Top)  // with Image an Text, ImageLocation.Top
                {
                    // Text may wrap within the width minus padding on both sides; newText receives
                    // the wrapped form.
                    SizeF tf = _MeasureText(graphicsOff, ref newText, this.Width-(2*distance ));
                    // m is the height left for the image after the text and the top and bottom
                    // padding.
                    int m = System.Convert.ToInt32(this.Height - tf.Height - 2 * distance);

                    // For example, with a 60x60 control, text 15 high and a 64x64 image: m =
                    // 60-15-4 = 41 and ratio = min(60/64, 41/64) = 0.640625, so the image is drawn
                    // at 41x41. A 32x32 image gives ratio = min(1.875, 1.28), which is at least 1,
                    // so it keeps 32x32.
                    decimal ratio = Math.Min(System.Convert.ToDecimal(this.Width) / System.Convert.ToDecimal(image.Width), System.Convert.ToDecimal(m) / System.Convert.ToDecimal(image.Height));

                    int height = (ratio < 1) ? (System.Convert.ToInt32(image.Height * ratio)) : (image.Height);
                    int width = (ratio < 1) ? (System.Convert.ToInt32(image.Width * ratio)) : (image.Width);

                    // The image, gap and text are centred as a single block: in the 60x60 example
                    // with a 32x32 image, xPos = 30-16 = 14 and yPos = 30-(32+15+1)/2 = 6.
                    int ttlHeight = height + System.Convert.ToInt32(tf.Height) + controlDistance;

                    xPos = this.Width / 2 - width / 2;
                    yPos = this.Height / 2 - ttlHeight / 2;
                    _CorrectPosition(ref xPos,ref yPos);
                    Rectangle r = new Rectangle(xPos, yPos, width, height);
                    ImageAttributes imageAttr = new ImageAttributes();
                    Color imageColor = BackgroundImageColor();
                    // Passing the same low and high colour makes only that exact colour
                    // transparent.
                    imageAttr.SetColorKey(imageColor, imageColor);
                    graphicsOff.DrawImage(image, r, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttr);
                    imageAttr.Dispose();

                    xPos = System.Convert.ToInt32(this.Width / 2 - tf.Width / 2);
                    // Text wider than the control is pinned to the left padding rather than given
                    // a negative x.
                    if (xPos < distance) xPos = distance;
                    // The text x gets its own push shift here because _CorrectPosition is not
                    // applied to the text in this branch; y already follows r, which was shifted.
                    if (this.bPushed && _ButtonStyle == BorderStyle.Fixed3D) xPos++;
                    yPos = r.Top + r.Height + controlDistance;

                    graphicsOff.DrawString(newText, this.Font, textBrush, xPos, yPos);
                }
                else  // with Image an Text, ImageLocation.Left
                {
                    // Only the height decides the scale, including padding above and below. With a
                    // height of 20 and an image 24 high, ratio = 20/28 ≈ 0.714, so the image is
                    // drawn 17 high; an image 16 high gives ratio 1 and keeps its size.
                    decimal ratio = System.Convert.ToDecimal(this.Height) / System.Convert.ToDecimal(image.Height+2*distance);
                    int height = (ratio < 1) ? (System.Convert.ToInt32(image.Height * ratio)) : (image.Height);
                    int width = (ratio < 1) ? (System.Convert.ToInt32(image.Width * ratio)) : (image.Width);

                    xPos = distance;
                    yPos = (this.Height / 2 - height / 2);
                    _CorrectPosition(ref xPos, ref yPos);
                    Rectangle r = new Rectangle(xPos, yPos, width, height);
                    ImageAttributes imageAttr = new ImageAttributes();
                    Color imageColor = this.BackgroundImageColor();
                    imageAttr.SetColorKey(imageColor, imageColor);
                    graphicsOff.DrawImage(image, r, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttr);
                    imageAttr.Dispose();

                    // w is the space right of the image minus trailing padding, and it is also the
                    // wrap width.
                    int w = this.Width - ((r.Left + r.Width) + distance);
                    SizeF tf=_MeasureText(graphicsOff, ref newText, w);

                    xPos = r.Left + r.Width + distance;
                    yPos = System.Convert.ToInt32(this.Height / 2 - tf.Height / 2);

                    // Text is centred in the space right of the image only when it fits there;
                    // otherwise it starts right after the image.
                    float xOffset= ((w-tf.Width)/2.0F);
                    if (xOffset>0)
                        xPos+= (int)Math.Round(xOffset);
                    _CorrectPosition(ref xPos, ref yPos);

                    graphicsOff.DrawString(newText, this.Font, textBrush, xPos, yPos);
                }
            }
            else if(image!= null) // with Image only
            {
                // With no text, the image fits the whole control with no padding.
                decimal ratio = Math.Min(System.Convert.ToDecimal(this.Width) / System.Convert.ToDecimal(image.Width), System.Convert.ToDecimal(this.Height) / System.Convert.ToDecimal(image.Height));
                int height = (ratio < 1) ? (System.Convert.ToInt32(image.Height * ratio)) : (image.Height);
                int width = (ratio < 1) ? (System.Convert.ToInt32(image.Width * ratio)) : (image.Width);

                xPos = this.Width / 2 - width / 2;
                yPos = this.Height / 2 - height/2;

                _CorrectPosition(ref xPos, ref yPos);
                ImageAttributes imageAttr = new ImageAttributes();
                Color imageColor = this.BackgroundImageColor();
                imageAttr.SetColorKey(imageColor, imageColor);
                graphicsOff.DrawImage(image, new Rectangle(xPos, yPos, width, height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttr);
                imageAttr.Dispose();
            }
            else if(!string.IsNullOrEmpty(this.Text)) // with Text only
            {
                string newText = this.Text;
                SizeF tf = _MeasureText(graphicsOff, ref newText, this.Width - (2 * distance));
                // Both axes are centred; only x is clamped, so text taller than the control starts
                // above its top edge.
                xPos = System.Convert.ToInt32(this.Width / 2 - tf.Width / 2);
                yPos = System.Convert.ToInt32(this.Height / 2 - tf.Height / 2);
                if (xPos < distance) xPos = distance;

                _CorrectPosition(ref xPos, ref yPos);
                graphicsOff.DrawString(newText, this.Font, textBrush, xPos, yPos);
            }

            Pen dark = new Pen(Color.Black, 2);
            Pen light = new Pen(Color.White, 2);

            Rectangle r1 = this.ClientRectangle;
            // Width and height minus one put the right and bottom lines on the last pixel row and
            // column inside the bitmap.
            int w1 = r1.Width-1;
            int h1 = r1.Height-1;
            if (_ButtonStyle != BorderStyle.None)
            {
                if (!bPushed)
                {
                    if (_ButtonStyle == BorderStyle.Fixed3D)
                    {
                        graphicsOff.DrawLine(light, r1.Left, r1.Top, r1.Left + w1, r1.Top);
                        graphicsOff.DrawLine(light, r1.Left, r1.Top, r1.Left, r1.Top + h1);
                        graphicsOff.DrawLine(dark, r1.Left, r1.Top + h1, r1.Left + w1, r1.Top + h1);
                        graphicsOff.DrawLine(dark, r1.Left + w1, r1.Top, r1.Left + w1, r1.Top + h1);
                    }
                    else
                        using (Pen black = new Pen(Color.Black))
                            graphicsOff.DrawRectangle(black, new Rectangle(r1.Left, r1.Top, w1, h1));

                    // The dashed focus rectangle sits 5 pixels inside the edges and is drawn only
                    // when a border is shown and the button is not pushed.
                    if (focused)
                    {
                        Pen focusPen = new Pen(Color.Black);
                        focusPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                        graphicsOff.DrawRectangle(focusPen, r1.Left + 5, r1.Top + 5, w1 - 10, h1 - 10);
                        focusPen.Dispose();
                    }
                }
                else
                {
                    if (_ButtonStyle == BorderStyle.Fixed3D)
                    {
                        Pen white = new Pen(Color.White);
                        graphicsOff.DrawLine(dark, r1.Left, r1.Top, r1.Left + w1, r1.Top);
                        graphicsOff.DrawLine(dark, r1.Left, r1.Top, r1.Left, r1.Top + h1);
                        graphicsOff.DrawLine(white, r1.Left, r1.Top + h1, r1.Left + w1, r1.Top + h1);
                        graphicsOff.DrawLine(white, r1.Left + w1, r1.Top, r1.Left + w1, r1.Top + h1);
                        white.Dispose();
                    }
                    else
                        using (Pen thick = new Pen(Color.Black, 5))
                            graphicsOff.DrawRectangle(thick, new Rectangle(r1.Left, r1.Top, w1, h1 ));
                }
            }
            else if (bPushed)
            {
                using (Pen thick = new Pen(Color.Black, 5))
                    graphicsOff.DrawRectangle(thick, new Rectangle(r1.Left, r1.Top, w1, h1));
            }
            dark.Dispose();
            light.Dispose();
            textBrush.Dispose();
            backgroundBrush.Dispose();
            graphicsOff.Dispose();

            // A single copy of the finished bitmap is what keeps the drawing free of flicker.
            e.Graphics.DrawImage(m_bmpOffscreen, 0, 0);
            base.OnPaint(e);
        }

        private void _CorrectPosition(ref int xPos, ref int yPos)
        {
            if (this.bPushed && this._ButtonStyle == BorderStyle.Fixed3D)
            {
                xPos = xPos + 1;
                yPos = yPos + 1;
            }
        }

        /// <summary>
        /// If MeasureString throws with the current Font, the control's Font is replaced by
        /// FontZaloha and the text is measured again; an exception on that second call is not
        /// caught. When Multiline is on and the text is wider than width, Format.TextWordWrap may
        /// rewrite text through ref, and the text is measured again so the returned size matches
        /// what the caller draws.
        /// </summary>
        private SizeF _MeasureText(Graphics gxOff,ref string text,int width)
        {
            SizeF ret = new SizeF();
            try
            {
                 ret = gxOff.MeasureString(text, this.Font);
            }
            catch (Exception)
            {
                this.Font = this._fontZaloha;
                ret = gxOff.MeasureString(text, this.Font);
            }

            if (this._multiLine && ret.Width > width)
            {
                Base.Format.TextWordWrap(ref text, gxOff, this.Font, width);
                ret = gxOff.MeasureString(text, this.Font);
            }

            return ret;
        }

        /// <summary>
        /// Leaving this empty stops the default background erase; OnPaint's offscreen Clear already
        /// covers the whole client area.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            //nema volat akciu z bazovej triedy :-) 
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Focus comes first so that OnGotFocus sets focused before the pushed repaint.
            Focus();
            bPushed = true;
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            bPushed = false;
            Invalidate();
        }

        /// <summary>
        /// Left/Up and Right/Down move focus to the previous or next tab-stop sibling and wrap
        /// around at the ends. Enter raises Click through OnClick, and any other key goes to the
        /// base handler.
        /// </summary>
        protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Left:
                case Keys.Up:
                    this.Parent.SelectNextControl(this, false, true, false, true);
                    break;
                case Keys.Right:
                case Keys.Down:
                    this.Parent.SelectNextControl(this, true, true, false, true);
                    break;
                case Keys.Enter:
                    this.OnClick(new System.EventArgs());
                    break;
                default:
                    base.OnKeyDown(e);
                    break;
            }
        }

        /// <summary>
        /// Builds a temporary Bitmap copy of the image on every call, which is three times per
        /// paint in the image branches, and returns its top-left pixel for use as the transparent
        /// colour key.
        /// </summary>
        private Color BackgroundImageColor()
        {
            using (Bitmap bmp = new Bitmap(image))
            {
                return bmp.GetPixel(0, 0);
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            focused = true;
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            focused = false;
            Invalidate();
        }

        /// <summary>
        /// The assigned Image is disposed here too, so it should not still be used elsewhere after
        /// this control is disposed.
        /// </summary>
        protected override void  Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose of the bitmap.
                if (m_bmpOffscreen != null)
                {
                    m_bmpOffscreen.Dispose();
                    m_bmpOffscreen = null;
                }

                if (image != null)
                {
                    image.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion


    }
}
