/*
 * Modal prompt with a word-wrapped label above a text box, and OK and cancel buttons in a
 * ControlPanel row docked at the bottom. OK can come from the button, from Return in a single-line
 * box, or from a non-empty scanned barcode; it copies the text into Result and sets DialogResult
 * to OK. Cancel sets Result to null, and the button's DialogResult closes the form. On load and on
 * each resize, the label and text box are laid out with a margin derived from the measured height
 * of "0".
 */
using System;
using System.Windows.Forms;
using Base.Data;
using System.Drawing;
using BarCodeScanner;
using System.Xml.Serialization;

namespace Base
{
    /// <summary>
    /// Formulář pro husté dotazy uživateli
    /// </summary>
    [System.ComponentModel.DesignerCategory("Code")]
    public class InputForm : FBase
    {
        #region Eventy a delegates        
        
        #endregion

        #region Privátní data
        Panel _Panel;
        AdvancedLabel _Label;
        protected TextBox Edit;
        ControlPanel _ButtonPanel;
        BaseButton _BtnStorno;
        protected BaseButton BtnOK;
        /// <summary>
        /// Result stays null until OK runs. OK is virtual, so a subclass can store something other
        /// than the edit text here.
        /// </summary>
        public object Result;
        #endregion

        #region Public members

        /// <summary>
        /// Vrací text zadaný v editačním poli.
        /// </summary>
        public string Value
        {
            get { return Edit.Text; }
        }

        public bool MaskedText
        {
            set
            {
                // Only true changes the text box; setting false leaves any password character
                // already set in place.
                if (value) Edit.PasswordChar = '*';
            }
        }

        public bool Multiline
        {
            set
            {
                Edit.Multiline = value;
            }
        }
        public InputForm(string label,string defaultValue) : base(true)
        {
            InitializeComponent();
            Edit.Text = defaultValue;
            _Label.Text = label;
        }

        #endregion 

        #region Privátní metody
        private void InitializeComponent()
        {
            SuspendLayout();
            _Panel = new Panel();
            Controls.Add(_Panel);
            #region Panel - správa informací pro Unit
            _Panel.SuspendLayout();
            _Panel.Dock = DockStyle.Fill;
            _Panel.Controls.Add(_Label = new AdvancedLabel());
            _Label.WordWrap = true;
            _Label.Font = Others.ApplyFontScale(_Label.Font);
            _Label.TextAlignment = LabelTextAlignment.Bottom| LabelTextAlignment.Left;
            _Panel.Controls.Add(Edit = new TextBox());
            Edit.Font = Others.ApplyFontScale(Edit.Font);
            // buttons
            _BtnStorno = new BaseButton(Message.GetMessage("Storno"));
            _BtnStorno.Click += _BtnStorno_Click;
            _BtnStorno.DialogResult = DialogResult.Cancel;
            BtnOK = new BaseButton("OK");
            BtnOK.Click += _BtnOK_Click;
            _Panel.Controls.Add(_ButtonPanel = new ControlPanel());
            _ButtonPanel.SuspendLayout();
            _ButtonPanel.Dock = DockStyle.Bottom;
            _ButtonPanel.AddControls(new Control[] { BtnOK, _BtnStorno });
            _ButtonPanel.ResumeLayout(false);
            _Panel.ResumeLayout();

            #endregion
            ResumeLayout(false);
        }

        void _BtnOK_Click(object sender, EventArgs e)
        {
            OK();
        }

        void _BtnStorno_Click(object sender, EventArgs e)
        {
            Result = null;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Return counts as OK only when the box is focused and single-line; any other key, or
            // Return in a multiline box, goes to the base handler.
            if (e.KeyCode == Keys.Return && Edit.Focused && !Edit.Multiline)
            {
                e.Handled = true;
                OK();
            }
            else base.OnKeyDown(e);
        }

        protected virtual void OK()
        {
            Result = Edit.Text;
            DialogResult = DialogResult.OK;
        }



        #endregion 

        #region Overridnuté metody

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Runs the layout once more after load, so the controls are placed even if no resize
            // follows.
            OnResize(new EventArgs());
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            _Resize();
            
        }

        void _Resize()
        {
            // This guard skips layout whenever OnResize runs before InitializeComponent has
            // created the controls.
            if (_ButtonPanel != null)
            {
                Graphics g=Others.CreateGraphicsFromForm(this);
                int textWidthStd=0;
                int textHeightStd = 0;
                int margin = 0;
                using (Label lbl = new Label())
                {
                    SizeF sizeStringStd = g.MeasureString("0", Others.ApplyFontScale(lbl.Font));
                    textWidthStd = Convert.ToInt32(Math.Ceiling(sizeStringStd.Width));
                    textHeightStd = Convert.ToInt32(Math.Ceiling(sizeStringStd.Height));
                    // Example: if "0" measures 8×16 px, the margin is 4 px. The label then starts
                    // at (4,4) and is the panel's client width minus 8 px wide, and the text box
                    // sits 4 px below the label with the same width.
                    margin = textHeightStd / 4;
                }
                g.Dispose();

                SuspendLayout();
                _Label.Location = new Point(margin, margin);
                _Label.Width = _Panel.ClientSize.Width - 2 * margin;
                Edit.Location=new Point(_Label.Location.X, _Label.Location.Y+_Label.Height+margin);
                Edit.Width = _Label.Width;
                ResumeLayout();
            }
        }



        protected override void OnRetrievedBarCode(object sender, BarCodeReaderEventArgs e)
        {
            Edit.Text=e.BarCode;
            Edit.SelectionStart=Edit.Text.Length;
            // A scan replaces the text and puts the caret at its end. A non-empty code confirms at
            // once, so a scan needs no key press.
            if (!string.IsNullOrEmpty(Edit.Text)) OK();
        }
        #endregion
    }
}
