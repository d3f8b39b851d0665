/*
 * Form objects of a TermForm, one class per kind of control. Each CreateFromINI reads the base
 * keys first, then its own keys from the object's INI section. OrangePanel._VytvorPrvek builds the
 * on-screen control from these fields. The editable classes' WriteToIni then reads the user's
 * current value back from Prvek into Data, so it works only while Prvek holds the drawn control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Base;

namespace BrameRia
{
    //Tlacitko; Default se posle Enterem, Cancel Escapem
    public class TButton : TFControl
    {
        /// <summary>
        /// In KeydownExtern, Enter sends the focused button, or otherwise getDefaultButton's. Esc
        /// uses getCancelButton.
        /// </summary>
        public bool Default;
        public bool Cancel;

        public TButton(TermForm f) : base(f, TypFormControl.Button) { }

        public override void CreateFromINI(IniSection sekce)
        {
            base.CreateFromINI(sekce);
            // Both flags are stored as integers, and a missing key gives false.
            Default = sekce.getBooleanFromInteger("Default", false);
            Cancel = sekce.getBooleanFromInteger("Cancel", false);
        }
    }

    public class TLabel : TFControl
    {
        public TLabel(TermForm f) : base(f, TypFormControl.Label) { }
    }

    public class TLine : TFControl
    {
        public TLine(TermForm f) : base(f, TypFormControl.Line) { }
    }

    public class TBevel : TFControl
    {
        public TBevel(TermForm f) : base(f, TypFormControl.Bevel) { }
    }

    //Obrazek prijde v klici Obrazek jako base64
    public class TImage : TFControl
    {
        public Image Obrazek;

        public TImage(TermForm f) : base(f, TypFormControl.Image) { }

        public override void CreateFromINI(IniSection sekce)
        {
            base.CreateFromINI(sekce);
            string data = sekce.getStringValue("Obrazek", "");
            // A missing or empty key leaves Obrazek null, so the PictureBox has no image. Text
            // that is not valid base64 throws out of CreateFromINI.
            if (data.Length > 0)
                Obrazek = Image.FromStream(new System.IO.MemoryStream(Convert.FromBase64String(data)));
        }
    }

    //Zaskrtavatko; Data je 1 nebo 0
    public class TCheckBox : TFControlEditable
    {
        public bool Checked;

        public TCheckBox(TermForm f) : base(f, TypFormControl.CheckBox) { }

        public override void CreateFromINI(IniSection sekce)
        {
            base.CreateFromINI(sekce);
            Checked = sekce.getBooleanFromInteger("Data", false);
        }

        public override void WriteToIni(ref IniSection sekce)
        {
            base.WriteToIni(ref sekce);
            // The cast relies on OrangePanel making a CheckBox for every TCheckBox. The value sent
            // is the box's state on screen, not the Checked field, which holds only the server's
            // initial value.
            sekce.Add("Data", ((CheckBox)Prvek).Checked ? "1" : "0");
        }
    }

    //Editacni pole; Data je text, TypVstupu je jmeno z InputStyle
    public class TEdit : TFControlEditable
    {
        public string Data = String.Empty;
        public InputStyle TypVstupu = InputStyle.Text;

        public TEdit(TermForm f) : base(f, TypFormControl.Edit) { }

        public override void CreateFromINI(IniSection sekce)
        {
            base.CreateFromINI(sekce);
            Data = sekce.getStringValue("Data", "");
            // Parsing ignores case; a name that is not in InputStyle throws ArgumentException.
            TypVstupu = (InputStyle)Enum.Parse(typeof(InputStyle), sekce.getStringValue("TypVstupu", "Text"), true);
        }

        public override void WriteToIni(ref IniSection sekce)
        {
            base.WriteToIni(ref sekce);
            // Sends what is in the box now, since Data holds only the text the server sent.
            sekce.Add("Data", Prvek.Text);
        }
    }

    public class TMemo : TFControlEditable
    {
        public string Data = String.Empty;

        public TMemo(TermForm f) : base(f, TypFormControl.Memo) { }

        public override void CreateFromINI(IniSection sekce)
        {
            base.CreateFromINI(sekce);
            // The memo text is read through Dekoduj here and written back through Zakoduj in
            // WriteToIni.
            Data = Dekoduj(sekce.getStringValue("Data", ""));
        }

        public override void WriteToIni(ref IniSection sekce)
        {
            base.WriteToIni(ref sekce);
            sekce.Add("Data", Zakoduj(Prvek.Text));
        }
    }

    /// <summary>
    /// Items are sent as one line separated by \n, the chosen or typed text as Data.
    /// </summary>
    public class TComboBox : TFControlEditable
    {
        public List<string> Items = new List<string>();
        public bool ListStyle;
        public bool EnterAsTab;

        public TComboBox(TermForm f) : base(f, TypFormControl.ComboBox) { }

        public override void CreateFromINI(IniSection sekce)
        {
            base.CreateFromINI(sekce);
            string polozky = sekce.getStringValue("Items", "");
            if (polozky.Length > 0)
                Items.AddRange(polozky.Split(new string[] { "\\n" }, StringSplitOptions.None));
            // Text holds the server's chosen value, which getItemIndex looks up.
            Text = sekce.getStringValue("Data", "");
            ListStyle = sekce.getBooleanFromInteger("ListStyle", false);
            EnterAsTab = sekce.getBooleanFromInteger("EnterAsTab", false);
        }

        public int getItemIndex()
        {
            // Returns -1 when the text was typed and is not in Items.
            return Items.IndexOf(Text);
        }

        public override void WriteToIni(ref IniSection sekce)
        {
            base.WriteToIni(ref sekce);
            sekce.Add("Data", Prvek.Text);
        }
    }

    /// <summary>
    /// A box the user draws in with the stylus. Data sends the strokes: points "x,y" separated by
    /// spaces, strokes separated by ';'.
    /// </summary>
    public class TDrawBox : TFControlEditable
    {
        /// <summary>
        /// OrangePanel starts a new stroke on each mouse press and adds points while the left
        /// button is held.
        /// </summary>
        public List<List<Point>> Tahy = new List<List<Point>>();

        public TDrawBox(TermForm f) : base(f, TypFormControl.DrawBox) { }

        public override void WriteToIni(ref IniSection sekce)
        {
            base.WriteToIni(ref sekce);
            List<string> tahy = new List<string>();
            foreach (List<Point> tah in Tahy)
                tahy.Add(String.Join(" ", tah.ConvertAll(p => p.X + "," + p.Y).ToArray()));
            sekce.Add("Data", String.Join(";", tahy.ToArray()));
        }
    }
}
