using System;
using System.Drawing;
using Base;
using static Base.Others;

namespace BrameRia
{
    //Nacita parametry textu
    public class TTxtParam
    {
        string PrefixKey;
        FontStyle _Fstyle;
        public FontStyle Fstyle { get{ return _Fstyle;} }
        public float TextSize;
        Color _TextColor;
        public Color TextColor { get { return _TextColor; } }

        public TTxtParam(string prefix) {
            this.PrefixKey = prefix;
            this._Fstyle = FontStyle.Regular;
            this.TextSize = 10f;
            this._TextColor = Color.Black;
        }
        public void CreateFromINI(IniSection sekce) {
            int rgb = sekce.getIntValue(PrefixKey + "Barva", 0);
            this._TextColor = TermForm.getColorFromRGB(rgb);
            this.DecodeStyle(sekce.getStringValue(PrefixKey + "Styl", ""));
            float velikost = sekce.getFloatValue(PrefixKey + "Velikost", TextSize);
            // Converts pixels to points at the screen's vertical DPI: 20 at 96 DPI gives 15. If
            // the key is missing, the default 10 gives 7.5.
            this.TextSize = velikost * 72 / Grafika.DpiY;
        }
        private void DecodeStyle(String text) {
            if (!String.IsNullOrEmpty(text)) {
                foreach (Char c in text) {
                    switch (c) { 
                        case 'B' :
                            this._Fstyle |= FontStyle.Bold; 
                            break;
                        case 'I':
                            this._Fstyle |= FontStyle.Italic;
                            break;
                        case 'U':
                            this._Fstyle |= FontStyle.Underline;
                            break;
                    }
                }
            }
        }
    }
}
