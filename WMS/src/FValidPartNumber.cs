/*
 * Modal dialog that checks a typed or scanned part number against the values allowed for one item.
 * The constructor stores the item id and info text, builds the controls, then loads the allowed
 * numbers, upper-cased, into _ListPrNm. Enter in the edit box or a non-empty scan runs
 * _KontrolaPartNumber. A match sets DialogResult to Yes, and a miss shows a red error and
 * reselects the input. SelectPartNumber returns true only for Yes; closing the dialog any other
 * way or an exception gives false.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using Base;
using BarCodeScanner;
using System.Collections.Generic;

namespace WMS
{
    /// <summary>
    /// Kontrola PartNumber.
    /// </summary>
    internal class FValidPartNumber : FBase
    {
        #region Constructors

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="zbozi">Identifikátor zboží.</param>
        /// <param name="info">Informace o zboží.</param>
        public FValidPartNumber(int zbozi, string info)
            : base(true)
        {
            _Zbozi = zbozi;
            // Must be set before InitializeComponent, which copies it into _LabelInfo.
            _ZboziInfo = info;
            InitializeComponent();
            // Loads after the controls exist; a failed load leaves the list empty, so every check
            // fails.
            _NactiPrNm();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Opakování načtení hodnoty do pole Part Number.
        /// </summary>
        /// <param name="bZobrMsg">Zobrazit hlášku.</param>
        private void _ErrorMsg(bool bZobrMsg)
        {
            if (bZobrMsg)
            {
                // Layout runs again after the text is set because the wrapped message can change
                // size. SelectAll lets the next scan or typed value replace the wrong one.
                _LabelError.Visible = true;
                _LabelError.Text = Base.Message.GetMessage("Part Number {0} nebyl nalezen.", _EditPrNm.Text);
                _LabelError.Refresh();
                _ResizeControls();
                _EditPrNm.Focus();
                _EditPrNm.SelectAll();
            }
            else
            {
                _LabelError.Text = "";
                _LabelError.Visible = false;
                this.Refresh();
            }
        }
        /// <summary>
        /// Pro zboží stáhne povolené Part Number.
        /// </summary>
        private void _NactiPrNm()
        {
            // Cleared first so a repeated load cannot duplicate entries. If an exception is passed
            // to Globals.CatchEx, the list keeps only the rows added before it.
            this._ListPrNm.Clear();
            try
            {
                Retrieve rt = new Retrieve("part_numbers");
                rt.AddParameter("zdroj", Convert.ToString(this._Zbozi));
                DataTable dt = rt.RetrieveDT();
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Stored upper-case so that the check can compare without regard to case.
                        this._ListPrNm.Add(dt.Rows[i]["partnumber"].ToString().ToUpper());
                    }
                }
            }
            catch (Exception e) { Globals.CatchEx(e); }
        }
        /// <summary>
        /// Kontrola Part Number.
        /// </summary>
        private void _KontrolaPartNumber()
        {
            _ErrorMsg(false);
            // Exact match after upper-casing, with no trimming. Example: allowed "AB-1" matches
            // input "ab-1", but not "ab-1 ".
            if (!_ListPrNm.Contains(_EditPrNm.Text.ToUpper()))
            {
                _ErrorMsg(true);
            }
            else
            {
                this.DialogResult = DialogResult.Yes;
            }
        }
        void InitializeComponent()
        {
            Graphics grf = Others.CreateGraphicsFromForm(this);

            SuspendLayout();
            _LabelInfo = new AdvancedLabel();
            _LabelInfo.WordWrap = true;
            _LabelInfo.Font = Others.ApplyFontScale(_LabelInfo.Font);
            _LabelInfo.TextAlignment = LabelTextAlignment.MiddleLeft;
            _LabelInfo.Text = _ZboziInfo;
            //
            _LabelText = new AdvancedLabel();
            _LabelText.Font = Others.ApplyFontScale(_LabelText.Font);
            _LabelText.TextAlignment = LabelTextAlignment.TopLeft;
            _LabelText.Text = Base.Message.GetMessage("Part Number");
            SizeF s = grf.MeasureString(_LabelText.Text, _LabelText.Font);
            grf.Dispose();
            _LabelText.Width = Convert.ToInt32(s.Width) + 10;
            //
            _EditPrNm = new TextBox();
            _EditPrNm.Font = Others.ApplyFontScale(_EditPrNm.Font);
            //
            _LabelError = new AdvancedLabel();
            _LabelError.WordWrap = true;
            _LabelError.Font = Others.ApplyFontScale(_LabelError.Font);
            _LabelError.Text = "";
            _LabelError.ForeColor = Color.Red;
            _LabelError.Visible = false;
            _LabelError.TextAlignment = LabelTextAlignment.MiddleLeft;
            //
            this.Controls.Add(_LabelInfo);
            this.Controls.Add(_LabelText);
            this.Controls.Add(_EditPrNm);
            this.Controls.Add(_LabelError);
            this.Name = "FValidPartNumber";
            this.Text = Base.Message.GetMessage("Kontrola PartNumber.");
            _ResizeControls();
            ResumeLayout(false);
        }
        
        private void _ResizeControls()
        {
            // Skips layout until all four controls exist, so resize events raised before
            // InitializeComponent finishes do nothing.
            if (_LabelInfo != null && _LabelText != null && _EditPrNm != null && _LabelError != null)
            {
                Graphics grf = Others.CreateGraphicsFromForm(this);

                SuspendLayout();
                // Info starts one "W" line height plus 10 pixels from the top, with 5-pixel side
                // margins. Example: client width 240 and text label right edge 75 give an edit box
                // 155 pixels wide.
                _LabelInfo.Location = new Point(5, Convert.ToInt32(grf.MeasureString("W", _LabelInfo.Font).Height + 10));
                grf.Dispose();
                _LabelInfo.Width = this.ClientRectangle.Width - 10;
                _LabelText.Location = new Point(5, _LabelInfo.Bounds.Bottom);
                _EditPrNm.Location = new Point(_LabelText.Bounds.Right, _LabelText.Bounds.Top);
                _EditPrNm.Width = this.ClientRectangle.Width - 10 - _LabelText.Bounds.Right;
                _LabelError.Location = new Point(5, _EditPrNm.Bounds.Bottom);
                _LabelError.Width = this.ClientRectangle.Width - 10;
                _LabelError.BringToFront();
                ResumeLayout(false);
            }
        }

        #endregion Methods

        #region Event Handlers

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            _ResizeControls();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Enter is consumed only while the edit box has focus. Every other key goes to the
            // base handler.
            if (e.KeyCode == Keys.Enter && _EditPrNm.Focused)
            {
                e.Handled = true;
                _KontrolaPartNumber();
            }
            else
                base.OnKeyDown(e);
        }
        #endregion Event handlers

        #region Overridden methods

        protected override void OnRetrievedBarCode(object sender, BarCodeReaderEventArgs e)
        {
            // The scan replaces the typed text and puts the caret at the end. An empty scan is not
            // checked.
            _EditPrNm.Text = e.BarCode;
            _EditPrNm.SelectionStart = _EditPrNm.Text.Length;
            if (!String.IsNullOrEmpty(_EditPrNm.Text)) {
                _KontrolaPartNumber();
            }
        }
        #endregion Overridden methods

        #region Static members

        /// <summary>
        /// Výběr Part number.
        /// </summary>
        /// <param name="zbozi">Identifikátor zboží.</param>
        /// <param name="info">Informace o zboží.</param>
        /// <returns>true - Proces proběhl v pořádku.</returns>
        public static bool SelectPartNumber(int zbozi, string info)
        {
            bool bOk = false;
            try
            {
                // The using block disposes the form whether the check succeeded or not.
                using (FValidPartNumber f = new FValidPartNumber(zbozi, info))
                {
                    if (f.ShowDialog() == DialogResult.Yes)
                        bOk = true;
                }
            }
            catch (Exception e) { Globals.CatchEx(e); }
            return bOk;

        }
        #endregion Static members

        #region Constants
        #endregion Constants
        #region Fields
        private AdvancedLabel _LabelText;
        private AdvancedLabel _LabelInfo;
        private AdvancedLabel _LabelError;
        private TextBox _EditPrNm;
        private string _ZboziInfo = String.Empty;
        private int _Zbozi = 0;
        /// <summary>
        /// Allowed part numbers for _Zbozi, in upper case, filled by _NactiPrNm.
        /// </summary>
        private List<string> _ListPrNm = new List<string>();
        #endregion Fields
    }
}
