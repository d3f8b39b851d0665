/*
 * Shows a modal message window. Open builds the form, whose constructor normalizes line breaks in
 * the text and detail, then fills a read-only text box and a button panel. A Detail button is
 * added only when the detail text is non-empty, and it toggles whether that detail appears below
 * the message.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Base
{
    /// <summary>
    /// Modální okno se zprávou: titulek, text a na tlačítko Detail podrobnosti (např. text výjimky).
    /// Barva titulku platí pro vlastní titulek v režimu celé obrazovky.
    /// </summary>
    [System.ComponentModel.DesignerCategory("Code")]
    public class MessageForm : FBase
    {
        TextBox _Text;
        ControlPanel _ButtonPanel;
        BaseButton _BtnOK;
        BaseButton _BtnDetail;
        string _Zprava;
        string _Detail;
        bool _ZobrazenDetail = false;

        private MessageForm(string text, string caption, string detail, Color captionColor) : base(true)
        {
            // Both texts are set before InitializeComponent, which reads them to fill the text box
            // and to decide whether a Detail button is needed.
            _Zprava = _NovyRadek(text);
            _Detail = _NovyRadek(detail);
            if (captionColor != Color.Empty) CaptionBackColor = captionColor;
            InitializeComponent();
            Text = caption ?? string.Empty;
        }

        public override void Init()
        {
            CloseBox = false;
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            _Text = new TextBox();
            _Text.Multiline = true;
            _Text.ReadOnly = true;
            _Text.ScrollBars = ScrollBars.Vertical;
            _Text.Dock = DockStyle.Fill;
            _Text.Font = Others.ApplyFontScale(_Text.Font);
            _Text.Text = _Zprava;

            _BtnOK = new BaseButton("OK");
            _BtnOK.DialogResult = DialogResult.OK;
            _ButtonPanel = new ControlPanel();
            if (!string.IsNullOrEmpty(_Detail))
            {
                _BtnDetail = new BaseButton(Message.GetMessage("Detail"));
                _BtnDetail.Click += new EventHandler(_BtnDetail_Click);
                _ButtonPanel.AddControls(_BtnOK, _BtnDetail);
            }
            else _ButtonPanel.AddControls(_BtnOK);

            Controls.Add(_Text);
            Controls.Add(_ButtonPanel);
            ResumeLayout(false);
        }

        /// <summary>
        /// Přepíná mezi samotnou zprávou a zprávou s podrobnostmi
        /// </summary>
        void _BtnDetail_Click(object sender, EventArgs e)
        {
            _ZobrazenDetail = !_ZobrazenDetail;
            _Text.Text = _ZobrazenDetail ? _Zprava + CR + CR + _Detail : _Zprava;
        }

        static string _NovyRadek(string text)
        {
            // The first pass turns existing CR sequences into "\n", so the second pass turns every
            // line break into CR once, without doubling breaks that were already CR.
            return string.IsNullOrEmpty(text) ? string.Empty : text.Replace(CR, "\n").Replace("\n", CR);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            _BtnOK.Focus();
        }

        #region public static metody
        public static void Open(string text, string caption)
        {
            Open(text, caption, string.Empty, Color.Empty);
        }

        public static void Open(string text, string caption, string detail)
        {
            Open(text, caption, detail, Color.Empty);
        }

        public static void Open(string text, string caption, string detail, Color captionColor)
        {
            using (MessageForm frm = new MessageForm(text, caption, detail, captionColor))
            {
                frm.ShowDialog();
                // The using block disposes the form only after the dialog closes and the caller
                // has been refreshed.
                if (frm.Caller != null) frm.Caller.Refresh();
            }
        }
        #endregion
    }
}
