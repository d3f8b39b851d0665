using System;
using System.Drawing;
using System.Windows.Forms;
using Base;

namespace BrameRia
{
    //Typy objektu, ktere server posila v klici Typ
    public enum TypFormControl { Button, Label, CheckBox, Edit, Memo, Line, ComboBox, Browser, Bevel, Image, DrawBox }

    //Zvuk prehrany pri zobrazeni formulare (klic Zvuk v DefForm)
    public enum TypZvuku { Nic, Varovani, Chyba }

    //Typ vstupu editacniho pole (klic TypVstupu)
    public enum InputStyle { Text, Heslo, Numeric, Datum }

    /// <summary>
    /// One object of a server form. The shared keys are ID, SysName, X, Y, Sirka, Vyska,
    /// Viditelne, Povoleno, Barva (a COLORREF as in DefForm) and Text with TextBarva, TextStyl and
    /// TextVelikost. OrangePanel makes the control for it and setSharedAttributes links the two.
    /// </summary>
    public class TFControl : IDisposable
    {
        public int ID;
        public string SysName = String.Empty;
        public TypFormControl Typ;
        public TermForm Formular;
        public string Text = String.Empty;
        public TTxtParam TextX = new TTxtParam("Text");
        public Control Prvek;
        int X, Y, Sirka, Vyska;
        bool Viditelne = true, Povoleno = true;
        Color? Barva;

        // Objekt se sam zaradi do formulare
        public TFControl(TermForm f, TypFormControl t)
        {
            this.Formular = f;
            this.Typ = t;
            f.Add(this);
        }

        public virtual void CreateFromINI(IniSection sekce)
        {
            ID = sekce.getIntValue("ID", ID);
            SysName = sekce.getStringValue("SysName", SysName);
            X = sekce.getIntValue("X", 0);
            Y = sekce.getIntValue("Y", 0);
            Sirka = sekce.getIntValue("Sirka", 0);
            Vyska = sekce.getIntValue("Vyska", 0);
            Viditelne = sekce.getBooleanFromInteger("Viditelne", true);
            Povoleno = sekce.getBooleanFromInteger("Povoleno", true);
            if (sekce.ContainsKey("Barva"))
                Barva = TermForm.getColorFromRGB(sekce.getIntValue("Barva", 0));
            Text = sekce.getStringValue("Text", Text);
            TextX.CreateFromINI(sekce);
        }

        /// <summary>
        /// Every object sends its ID and SysName; the editable ones add their Data.
        /// </summary>
        public virtual void WriteToIni(ref IniSection sekce)
        {
            sekce.Add("ID", ID.ToString());
            sekce.Add("SysName", SysName);
        }

        /// <summary>
        /// Position, size (when given), visibility, enabling, colour and font go onto the control,
        /// and the control and this object are linked through Prvek and Tag.
        /// </summary>
        public void setSharedAttributes(Control c)
        {
            this.Prvek = c;
            c.Tag = this;
            c.Location = new Point(X, Y);
            if (Sirka > 0 && Vyska > 0)
                c.Size = new Size(Sirka, Vyska);
            c.Visible = Viditelne;
            c.Enabled = Povoleno;
            if (Barva.HasValue)
                c.BackColor = Barva.Value;
            c.Font = new Font(c.Font.Name, TextX.TextSize, TextX.Fstyle);
            c.ForeColor = TextX.TextColor;
        }

        // L, R a C jako zarovnani vlevo, vpravo a na stred
        public static System.Windows.Forms.HorizontalAlignment GetFromShortString(string s)
        {
            if (s == "R") return System.Windows.Forms.HorizontalAlignment.Right;
            if (s == "C") return System.Windows.Forms.HorizontalAlignment.Center;
            return System.Windows.Forms.HorizontalAlignment.Left;
        }

        public void Dispose()
        {
            if (Prvek != null)
                Prvek.Dispose();
            Prvek = null;
        }
    }

    /// <summary>
    /// An object whose value the user changes and that is sent back in Data.
    /// </summary>
    public class TFControlEditable : TFControl
    {
        public TFControlEditable(TermForm f, TypFormControl t) : base(f, t) { }

        // Radky se v INI posilaji jako \n
        protected static string Zakoduj(string s) { return s.Replace("\r\n", "\\n").Replace("\n", "\\n"); }
        protected static string Dekoduj(string s) { return s.Replace("\\n", Environment.NewLine); }
    }
}
