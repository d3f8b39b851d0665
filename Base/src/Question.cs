/*
 * A modal, borderless choice dialog. Show builds a Question from a Config, centres it over the
 * caller and returns the returnValue of the clicked button. It returns -1 on Escape, on the back
 * button, or when the form closes without a click. The constructor places an optional word-wrapped
 * message label at the top and creates one FastButton per ButtonDescription, plus a back button
 * when ZobrazitZpet is set. It then lays the buttons out in a grid and gives every control the
 * caller's background colour. The number of grid columns is the static _PocetSloupcu, shared by
 * all dialogs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Base.MessagingCE;

namespace Base
{
    [System.ComponentModel.DesignerCategory("Code")]
    public sealed class Question : MessagingCEForm
    {
        /// <summary>
        /// Each button's height is its measured text height times this factor, rounded up.
        /// </summary>
        private const double HEIGHT_MULTIPLIER = 1.6D;
        public class ButtonDescription
        {
            public string Text;
            public int returnValue;

            public ButtonDescription() { }
        }

        public class MenuButtons : List<ButtonDescription>
        {
            public void Add(string Text, int returnValue)
            {
                ButtonDescription button = new ButtonDescription();
                button.returnValue = returnValue;
                button.Text = Text;
                Add(button);
            }
            /// <summary>
            /// The new indexer hides List's setter, but only when the list is accessed through a
            /// MenuButtons reference.
            /// </summary>
            new public ButtonDescription this[int key]
            {
                get
                {
                    return base[key];
                }
            }
        }

        public class Config
        {
            public Form Caller;
            public MenuButtons Buttons;
            public string Text;
            public string Popis;
            private bool _ZobrazitZpet = false;
            public bool ZobrazitZpet { get { return _ZobrazitZpet; } set { _ZobrazitZpet = value; } }
            private int _DefaultButIndex = 0;
            public int DefaultButIndex { get { return _DefaultButIndex; } set { _DefaultButIndex = value; } }

            /// <summary>
            /// Buttons are numbered in enumeration order from 0. For example, {"Yes","No"} gives
            /// Yes=0 and No=1.
            /// </summary>
            public Config(Form caller, IEnumerable<string> tlacitka) : this(caller)
            {
                int index = 0;
                foreach (string popis in tlacitka)
                {
                    Buttons.Add(popis, index++);
                }
            }

            public Config(Form caller)
            {
                Caller = caller;
                Buttons = new MenuButtons();
                Text = string.Empty;
                Popis = string.Empty;
            }
        }

        private const int _Distance = 5;
        private int _Xpos;
        private int _Ypos;
        private AdvancedLabel _LblMsg;
        private List<FastButton> _Tlacitka;
        private Rectangle _CallerBounds;
        /// <summary>
        /// Static, so every dialog uses the same value. A value of 0 or less is reset to 1 at
        /// layout.
        /// </summary>
        private static int _PocetSloupcu = 1;
        private Config Settings;

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ClientSize = new System.Drawing.Size(200, 177);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.ControlBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Question";
            this.ResumeLayout(false);
            this.KeyPreview = true;

        }
        /// <summary>
        /// Stays -1 unless a button click sets it, so closing by other means reports -1.
        /// </summary>
        private int _Value = -1;
        private Question(Config config) : base(false)
        {
            Settings = config;
            InitializeComponent();

            _Xpos = _Ypos = _Distance;

            this.Text = config.Popis;
            // Caller must not be null. Its bounds are read here and later used to centre the
            // dialog.
            _CallerBounds = config.Caller.Bounds;
            if (ExternalFunctions.IsWinMobile) this.WindowState = FormWindowState.Maximized;
            if (!string.IsNullOrEmpty(config.Text))
            {
                _LblMsg = new AdvancedLabel();

                _LblMsg.Font = Others.ApplyFontScale(_LblMsg.Font);
                _LblMsg.TextAlignment = LabelTextAlignment.Center;
                _LblMsg.WordWrap = true;
                // The label starts at the full client size (200×177 from InitializeComponent). Its
                // height is then added to _Ypos, which pushes the buttons below it.
                _LblMsg.Size = this.ClientSize;
                _LblMsg.BackColor = this.BackColor;
                _LblMsg.ForeColor = Color.Black;
                _LblMsg.Text = config.Text;

                _LblMsg.Location = new Point(_Xpos, _Ypos);
                this.Controls.Add(_LblMsg);
                _LblMsg.Refresh();
                _Ypos += _LblMsg.Size.Height + _Distance;
            }

            _Tlacitka = new List<FastButton>();
            foreach (ButtonDescription but in config.Buttons)
                _VytvorTlacitko(but.Text, but.returnValue);

            // The back button returns -1, the same as Escape. Its text is not passed through
            // Message.GetMessage.
            if(config.ZobrazitZpet)
                _VytvorTlacitko("Zpět", -1);

            _UsporadejTlacitka();

            _Barvicky(this);
        }

        private void _VytvorTlacitko(string popis, int return_value)
        {
            FastButton but = new FastButton(popis);
            // The boxed return value travels in Tag and is unboxed in tlacitko_Click.
            but.Tag = return_value;
            but.Click += new EventHandler(tlacitko_Click);
            but.GotFocus += new EventHandler(tlacitko_GotFocus);
            but.LostFocus += new EventHandler(tlacitko_LostFocus);

            but.BackColor = Settings.Caller.BackColor;
            this.Controls.Add(but);
            _Tlacitka.Add(but);
        }

        void tlacitko_LostFocus(object sender, EventArgs e)
        {
            ((Button)sender).BackColor = Settings.Caller.BackColor;
        }

        void tlacitko_GotFocus(object sender, EventArgs e)
        {
            ((Button)sender).BackColor = SystemColors.ControlLightLight;
        }

        void tlacitko_Click(object sender, EventArgs e)
        {
            _Value = (int)((FastButton)sender).Tag;
            this.Close();
        }
        
        private void _UsporadejTlacitka()
        {
            int ypos = _Ypos + _Distance;
            if (_PocetSloupcu <= 0) _PocetSloupcu = 1;
            int marginHei = 2;
            int poc_sloupcu = _PocetSloupcu;
            // Rows are the button count divided by columns, rounded up. For example, 5 buttons in
            // 2 columns give 3 rows.
            int poc_radku = Convert.ToInt32(Math.Ceiling(((float)_Tlacitka.Count) / poc_sloupcu));
            int left = _Distance;
            // The width splits the client width minus the gaps. With width 200 and 1 column, (200
            // - 2*5)/1 = 190.
            int wid = (this.ClientSize.Width - (poc_sloupcu + 1) * _Distance) / poc_sloupcu;
            int hei;
            using (Graphics g = Others.CreateGraphicsFromForm(this))
                hei = Convert.ToInt32(Math.Ceiling(g.MeasureString(_Tlacitka[0].Text, _Tlacitka[0].Font).Height * HEIGHT_MULTIPLIER));
            // The client height is recomputed as rows × (hei + 2) + 15 + the label height. For
            // example, hei 20, 3 rows and no label give 81.
            this.ClientSize = new Size(this.ClientSize.Width, (poc_radku) * (hei + marginHei) + (_Distance *3) + (_LblMsg == null ? 0 : _LblMsg.Size.Height));
            int index = 0;
            for (int j = 0; j < poc_radku; j++)
            {
                for (int i = 0; i < poc_sloupcu; i++)
                {
                    _Tlacitka[index].Size = new Size(wid, hei);
                    _Tlacitka[index].Location = new Point(left, ypos);
                    _Tlacitka[index].Visible = true;
                    left += wid + _Distance;
                    index++;

                    // Stops at the last button, so a partly filled last row leaves no empty cells.
                    if (index == _Tlacitka.Count) return;
                }
                left = _Distance;
                ypos += hei + marginHei;
            }
        }

        private void _Barvicky(Control thisC)
        {
            // Recurses through all child controls, so the label and buttons also take the caller's
            // colour.
            thisC.BackColor = Settings.Caller.BackColor;
            foreach (Control c in thisC.Controls)
            {
                _Barvicky(c);
            }
        }

        public static int Show(Config config)
        {
            using (Question ot = new Question(config))
            {
                ot.Owner = config.Caller;
                // ShowDialog blocks until the form closes. The caller is then repainted before the
                // result is returned.
                ot.ShowDialog();
                config.Caller.Refresh();
                return ot._Value;
            }
        }

        public static int Show(Form caller, IEnumerable<string> buttons, int defaultButton, string message)
        {
            Config config = new Config(caller, buttons);
            config.DefaultButIndex = defaultButton;
            config.Text = message;
            config.Caller = caller;
            return Show(config);
        }       

        protected override void OnLoad(EventArgs e)
        {
            // OnLoad runs after the constructor has set the final size, so centring uses the real
            // dialog height.
            int Xpos = (_CallerBounds.Width / 2) - (this.Size.Width / 2);
            int Ypos = (_CallerBounds.Height / 2) - (this.Size.Height / 2);
            this.Location = new Point (Xpos + _CallerBounds.Location.X, Ypos + _CallerBounds.Location.Y);
            // An index past the end focuses the last button. The index must not be negative.
            if (Settings.DefaultButIndex >= _Tlacitka.Count) _Tlacitka[_Tlacitka.Count - 1].Focus();
            else
                _Tlacitka[Settings.DefaultButIndex].Focus();
            base.OnLoad(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // KeyPreview, set in InitializeComponent, lets the form see Escape even while a button
            // has focus.
            if (e.KeyCode == Keys.Escape)
            {
                _Value = -1;
                e.Handled = true;
                this.Close();
            }
            base.OnKeyDown(e);

        }

        /// <summary>
        /// Messages from the MessagingCE base are ignored by this dialog.
        /// </summary>
        public override void OnRetrieveMessage ( string message )
        {

        }
    }
}
