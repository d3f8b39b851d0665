/*
 * Collects the serial numbers for a quantity of goods. InitDialog sets the target count, seeds a
 * table with an initial value and shows the dialog only when needed. It then optionally sorts
 * every number into stock/extra lists. Inside the dialog, Enter or a scan inserts, edits or
 * deletes a number, double-click selects a row for editing, and Generuj extends one number into a
 * sequence. _VyrobniCislaDT and _VyrobniCislaList, which holds uppercased numbers for
 * case-insensitive duplicate checks, must change together.
 */
namespace WMS
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;

    using Base;
    using static FFunction;
    using static Cache;
    using BarCodeScanner;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Dialog pro zadání výrobních čísel.
    /// </summary>
    public class FCreateVC : FBase
    {
        #region Controls

        private WmsButton _BtnGeneruj;
        private WmsButton _BtnOK;
        private WmsButton _BtnStorno;
        private AdvancedDataGrid _AdgVyrCisla;
        private TextBox _TxtVyrCislo;
        private ControlPanel _Tlacitka;

        #endregion

        #region Constructor

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public FCreateVC()
        {
        }

        #endregion


        #region Public

        /// <summary>
        /// Table index of the row being edited, or -1 when none is.
        /// </summary>
        private int _EditedRow = -1;


        /// <summary>
        /// Inicializace dialogu.
        /// </summary>
        /// <param name="mnozstviZMJ">Finální množství v ZMJ.</param>
        /// <param name="vyrobniCislo">Výchozí hodnota výrobního čísla.</param>
        /// <param name="rozpad">Rozpad koncentrátu/rozpadový člen.</param>
        /// <param name="kontrolaStavu">Druh kontroly stavu výrobního čísla.</param>
        public void InitDialog(decimal mnozstviZMJ, string vyrobniCislo, Globals.Rozpad rozpad,
            KontrolaStavuVC kontrolaStavu)
        {
            // The target count rounds up, so a quantity of 2.3 requires 3 numbers.
            this._PocetVC = Convert.ToInt32(Math.Ceiling(mnozstviZMJ));
            this._Rozpad = rozpad;
            this._KontrolaStavu = kontrolaStavu;
            // The "EDIT:" prefix forces the dialog to open even when the seeded value already has
            // the full count. For example, "EDIT:ABC" seeds "ABC".
            bool edit = vyrobniCislo.StartsWith("EDIT:");
            if (edit)
                vyrobniCislo = vyrobniCislo.Remove(0, "EDIT:".Length);

            _VyrobniCislaDT = new Datastore
            {
                TableName = "serialNumbers"
            };
            _VyrobniCislaDT.AddColumn("id", typeof(string));
            _VyrobniCislaDT.AddColumn("serial_number", typeof(string));
            _VyrobniCislaDT.AddColumn("order", typeof(string));
            
            // A multi-line value seeds several rows. Exceptions from this call leave InitDialog
            // uncaught.
            this._InsertSerialNumberItem(0, vyrobniCislo);

            // The dialog opens only when editing or when the seeded rows differ from the target.
            // Cancel raises FSilentException, so the classification below is skipped.
            if ((edit || this._PocetVC != _VyrobniCislaDT.Rows.Count) && this._VytvorDialog() == DialogResult.Cancel)
                throw new FSilentException();

            if (kontrolaStavu == KontrolaStavuVC.PoNacteniVsech)
            {
                // Each number is checked against stock. Numbers with stock go to
                // VyrobniCislaStavem. All others go to VyrobniCislaNavic and also to the recorded
                // or unrecorded extra list, depending on the extra quantity.
                for (int i = 0; i < this._VyrobniCislaDT.Rows.Count; i++)
                {
                    string vc = this._VyrobniCislaDT.GetItemString(i, "serial_number", "");
                    rozpad.VyrobniCislo = vc;
                    Globals.MnozstviRozpad rozpadMnozstvi;
                    Globals.MnozstviNaRozpadu(rozpad, out rozpadMnozstvi);
                    if (rozpadMnozstvi.Stavem > 0m)
                        this.VyrobniCislaStavem.Add(vc);
                    else
                    {
                        this.VyrobniCislaNavic.Add(vc);
                        if (rozpadMnozstvi.Navic > 0m)
                            this.VyrobniCislaNavicEvidovane.Add(vc);
                        else
                            this.VyrobniCislaNavicNeevidovane.Add(vc);
                    }
                }
            }
        }

        #endregion

        #region Private

        private void InitializeComponent()
        {
            _Tlacitka = new ControlPanel();
            _BtnGeneruj = new WmsButton(Base.Message.GetMessage("Generuj"));
            _BtnOK = new WmsButton("OK");
            _BtnStorno = new WmsButton(Base.Message.GetMessage("Zrušit"));
            _AdgVyrCisla = new AdvancedDataGrid();
                _AdgVyrCisla.SortEnabled = false;
            _TxtVyrCislo = new TextBox();

            SuspendLayout();
            // 
            // btnGeneruj
            // 
            this._BtnGeneruj.TabIndex = 2;
            this._BtnGeneruj.Click += new EventHandler(this._BtnGeneruj_Click);
            // 
            // btnOK
            // 
            this._BtnOK.Name = "btnOK";
            this._BtnOK.TabIndex = 3;
            this._BtnOK.DialogResult = DialogResult.OK;
            this._BtnStorno.DialogResult = DialogResult.Cancel;
            // 
            // btnStorno
            // 
            this._BtnStorno.TabIndex = 4;

            // 
            // adgVyrCisla
            // 
            this._AdgVyrCisla.Dock = DockStyle.Fill;
            this._AdgVyrCisla.Location = new System.Drawing.Point(3, 3);
            this._AdgVyrCisla.Name = "adgVyrCisla";
            this._AdgVyrCisla.Size = new System.Drawing.Size(232, 204);
            this._AdgVyrCisla.TabIndex = 5;
            // 
            // txbVyrCislo
            // 
            this._TxtVyrCislo.Name = "txbVyrCislo";
            this._TxtVyrCislo.TabIndex = 1;
            this._TxtVyrCislo.Dock = DockStyle.Top;

            this.Controls.Add(_AdgVyrCisla);
            this.Controls.Add(_Tlacitka);
            this.Controls.Add(this._TxtVyrCislo);

            this._Tlacitka.AddControls(this._BtnGeneruj, this._BtnOK, this._BtnStorno);
            // 
            // FCreateVC
            // 
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ControlBox = false;
            this.Name = "FCreateVC";
            this.ResumeLayout(false);
        }

        private void _ClickToClose(object sender, EventArgs e)
        {
            this.Close();
        }

        #region Events

        private void _BtnGeneruj_Click(object sender, EventArgs e)
        {
            this._Generuj();
        }

        private void _DView_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Generuj is enabled only while exactly one number exists, because _Generuj uses it as
            // the template.
            if (this._AdgVyrCisla.DView.Count == 1)
                this._BtnGeneruj.Enabled = true;
            else
                this._BtnGeneruj.Enabled = false;
        }

        private void _TxbVyrCislo_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (IsPressedEnter(e))
            {
                this._UpdateGrid();
            }
            else if(e.KeyChar == (char)Keys.Escape)
            {
                // Escape leaves edit mode, but _EditedRow keeps its value until the next
                // _UpdateGrid resets it.
                this._EditMode = false;
                this._TxtVyrCislo.Text = "";
            }
        }

        private void _AdgVyrCisla_CurrentCellChanged(object sender, EventArgs e)
        {
            this._EditMode = false;
        }

        private void _AdgVyrCisla_DoubleClick(object sender, EventArgs e)
        {
            if (this._AdgVyrCisla.HTI.Type == DataGrid.HitTestType.Cell ||
                this._AdgVyrCisla.HTI.Type == DataGrid.HitTestType.RowHeader)
                this._FillVCTextBox();
        }

        #endregion

        protected override void OnClosing(CancelEventArgs e)
        {
            // On OK with a count that differs from the target, a question is shown. Any answer
            // other than index 0 cancels the close and keeps the dialog open.
            if (this.DialogResult == DialogResult.OK && this._PocetVC != this._VyrobniCislaDT.Rows.Count &&
                    QuestionForm.Show(Base.Message.AnoNe, 0,
                        Base.Message.GetMessage("Počet výrobních čísel ({0}) se liší od zadaného množství ({1}). Upravit množství a pokračovat?",
                            this._VyrobniCislaDT.Rows.Count, this._PocetVC ))
                    != 0)
            {
                e.Cancel = true;
            }
            base.OnClosing(e);
        }

        protected override void OnRetrievedBarCode(object sender, BarCodeReaderEventArgs e)
        {
            BcParser.Parse(e.BarCode, e.CodeType);
            // Only the serial-number attribute parsed from the barcode is used, and it goes
            // through the same path as typed input.
            string vc = BcParser.GetWMSattribute(WMSTextBoxesEnum.vyrobni_cislo, true);

            this._TxtVyrCislo.Text = vc;
            this._UpdateGrid();
        }
        
        private DialogResult _VytvorDialog()
        {
            // Controls are created only here, so they do not exist when InitDialog skips the
            // dialog.
            this.InitializeComponent();

            this.Text = Base.Message.GetMessage("Vkládání výrobních čísel");
            this._AdgVyrCisla.DoubleClick += new EventHandler(_AdgVyrCisla_DoubleClick);
            this._AdgVyrCisla.CurrentCellChanged += 
                new EventHandler(this._AdgVyrCisla_CurrentCellChanged);
            this._TxtVyrCislo.KeyPress += new KeyPressEventHandler(this._TxbVyrCislo_KeyPress);

            this._AdgVyrCisla.DView = this._VyrobniCislaDT.DefaultView;
            this._AdgVyrCisla.DView.ApplyDefaultSort = false;
            this._AdgVyrCisla.DView.ListChanged += new ListChangedEventHandler(this._DView_ListChanged);

            this._TxtVyrCislo.Focus();
            
            // Every table column is made writable before the dialog is shown.
            foreach (DataColumn col in this._VyrobniCislaDT.Columns)
            {
                col.ReadOnly = false;
            }
            return this.ShowDialog();
        }
        
        private void _FillVCTextBox()
        {
            if (this._AdgVyrCisla.CurrentRowIndex < 0)
                return;

            this._EditMode = true;

            // The grid position is mapped through the view to its DataRow, and IndexOf gives the
            // table index that update and delete use.
            DataRow dr = this._AdgVyrCisla.DView[this._AdgVyrCisla.CurrentRowIndex].Row;
            this._EditedRow = this._VyrobniCislaDT.Rows.IndexOf(dr);
            this._TxtVyrCislo.Text = Datastore.GetItemString(dr, "serial_number", string.Empty);
            this._TxtVyrCislo.Focus();
        }

        private void _UpdateGrid()
        {
            string vc = _TxtVyrCislo.Text.Trim();

            try
            {
                // An edit with an empty text deletes the row. Deletion renumbers "order" so that
                // row i reads (count − i)/target, for example "2/5" and "1/5" after one of three
                // rows is removed.
                if (_EditMode && this._EditedRow >= 0)
                {
                    // Pokud nebylo zadáno nové výrobní číslo, smaž starou hodnotu
                    if (!string.IsNullOrEmpty(vc))
                    {
                        _UpdateSerialNumberItem(_EditedRow, vc);
                    }
                    else
                    {
                        _DeleteSerialNumberItem(_EditedRow);

                        for (int i = 0; i < _AktualniPocetVC; i++)
                            _VyrobniCislaDT.SetItem(i, "order",
                                (_AktualniPocetVC - i).ToString() + "/" + _PocetVC);
                    }
                }
                else
                    this._InsertSerialNumberItem(0, vc);
            }
            catch (Exception ex)
            {
                // Errors such as duplicates or a full count are reported, and the reset below
                // still runs, so the input is discarded.
                Globals.CatchEx(ex);
            }

            this._TxtVyrCislo.Text = "";
            this._EditMode = false;
            this._EditedRow = -1;

            // When the count is complete, focus moves to OK.
            if (this._AktualniPocetVC == this._PocetVC)
                this._BtnOK.Focus();
            else
                this._TxtVyrCislo.Focus();
        }

        private void _ZkontrolujStavVC(string serialNumber)
        {
            // Only in JeStavem mode is each number checked as it is entered. A number with no
            // stock is rejected before it reaches the table.
            if (this._KontrolaStavu == KontrolaStavuVC.JeStavem)
            {
                this._Rozpad.VyrobniCislo = serialNumber;
                Globals.MnozstviRozpad rozpad;
                Globals.MnozstviNaRozpadu(this._Rozpad, out rozpad);
                if (rozpad.Stavem <= 0m)
                    throw new FFunctionException("Výrobní číslo {0} není stavem.",
                        serialNumber);
            }
        }

        private int _PocetVC;
        
        private KontrolaStavuVC _KontrolaStavu;
        private Datastore _VyrobniCislaDT;
        private Globals.Rozpad _Rozpad;

        private int _AktualniPocetVC
        {
            get { return this._VyrobniCislaDT.Rows.Count; }
        }

        private bool _EditMode
        {
            // Edit mode is kept as the text box background colour rather than in a separate field.
            get { return this._TxtVyrCislo.BackColor == Color.LightSalmon; }
            set
            {
                if (value)
                    this._TxtVyrCislo.BackColor = Color.LightSalmon;
                else
                    this._TxtVyrCislo.BackColor = SystemColors.Window;
            }
        }

        public Datastore VyrobniCislaDT
        {
            get
            {
                // Returns a copy containing only the serial_number column, so callers cannot
                // change the dialog's table.
                DataTable dt = this._VyrobniCislaDT.Copy();
                dt.Columns.Remove("id");
                dt.Columns.Remove("order");
                return (Datastore)dt;
            }
        }

        public string VyrobniCislaToString()
        {
            string vyrobniCislo = "";

            // Rows are read from the last to the first, which is the order of entry because
            // inserts go to row 0. Rows [C, B, A] give "A\r\nB\r\nC".
            for (int i = _VyrobniCislaDT.Rows.Count - 1; i >= 0; i--)
            {
                if (i < (_VyrobniCislaDT.Rows.Count - 1))
                    vyrobniCislo += "\r\n";

                vyrobniCislo += _VyrobniCislaDT.Rows[i]["serial_number"].ToString();
            }

            return vyrobniCislo;
        }

        public List<string> VyrobniCislaStavem = new List<string>();
        public List<string> VyrobniCislaNavic = new List<string>();
        public List<string> VyrobniCislaNavicEvidovane = new List<string>();
        public List<string> VyrobniCislaNavicNeevidovane = new List<string>();

        #region Serial numbers
        private List<string> _VyrobniCislaList = new List<string>();

        private void _InsertSerialNumberItem(int row, string input)
        {
            // Splits on any line-break style. Blank lines are skipped, and each remaining line is
            // trimmed.
            string[] lines = Regex.Split(input, "\r\n|\r|\n");
            
            foreach (string line in lines)
            {
                string vc = line.Trim();
                
                if (!string.IsNullOrEmpty(vc))
                {
                    // The checks run per line, so an exception partway through keeps the lines
                    // already inserted.
                    if (this._AktualniPocetVC >= this._PocetVC)
                        throw new FFunctionException(
                            "Vytvořen plný počet výrobních čísel.");
                    if (this._VyrobniCislaList.Contains(vc.ToUpper()))
                        throw new FFunctionException(
                            "Výrobní číslo {0} již v seznamu existuje.", vc);

                    _ZkontrolujStavVC(vc);

                    // New rows go to the top. "order" is the count after the insert over the
                    // target, so the third of five numbers reads "3/5".
                    _VyrobniCislaDT.Rows.InsertAt(_VyrobniCislaDT.NewRow(), row);
                    _VyrobniCislaDT.SetItem(row, "id", vc);
                    _VyrobniCislaDT.SetItem(row, "serial_number", vc);
                    _VyrobniCislaDT.SetItem(row, "order", 
                        (_AktualniPocetVC - row).ToString() + "/" + _PocetVC.ToString());

                    _VyrobniCislaList.Add(vc.ToUpper());
                }
            }
        }

        private void _UpdateSerialNumberItem(int row, string serialNumber)
        {
            string oldSN = _VyrobniCislaDT.GetItemString(row, "serial_number", "");

            // A change of letter case alone is not stored, and "order" is left as it was.
            if (oldSN.ToUpper() != serialNumber.ToUpper())
            {
                if (this._VyrobniCislaList.Contains(serialNumber.ToUpper()))
                    throw new FFunctionException(
                        "Výrobní číslo {0} již v seznamu existuje.", serialNumber);

                _ZkontrolujStavVC(serialNumber);

                _VyrobniCislaDT.SetItem(row, "id", serialNumber);
                _VyrobniCislaDT.SetItem(row, "serial_number", serialNumber);
                
                _VyrobniCislaList.Remove(oldSN.ToUpper());
                _VyrobniCislaList.Add(serialNumber.ToUpper());
            }
        }

        private void _DeleteSerialNumberItem(int row)
        {
            string vc = _VyrobniCislaDT.GetItemString(row, "serial_number", "");

            _VyrobniCislaDT.Rows.RemoveAt(row);
            _VyrobniCislaList.Remove(vc.ToUpper());
        }
        #endregion

        #region Generate
        private void _Generuj()
        {
            try
            {
                // Works only with a single number, which serves as the template for the sequence.
                if (this._AdgVyrCisla.DView.Count != 1) return;

                string format = _VyrobniCislaDT.Rows[0]["serial_number"].ToString();
     
                string mask;

                using (FMaskSelectVC dialog = new FMaskSelectVC(format))
                {
                    dialog.ShowDialog();
                    mask = dialog.Mask;
                }

                if (string.IsNullOrEmpty(mask)) return;
                
                // ZJISTIT SUFFIX sufix = VC.#####, FORMAT #%%%%%#
                Match matchedMask = Regex.Match(mask, "(#+)");

                string sufix = format.Substring(matchedMask.Index, matchedMask.Value.Length);
                
                // GENERUJ
                for (int i = 1; i < _PocetVC; i++)
                {
                    if (!_IncrementNumber(ref sufix, sufix.Length - 1))
                        throw new FFunctionException("Další čísla nelze generovat - vyčerpána maska.");

                    _InsertSerialNumberItem(0, mask.Replace(matchedMask.Value, sufix));
                }
            }
            catch (OverflowException ex)
            {
                // An overflow gets its own message. Every other error, including the
                // mask-exhausted exception, goes through the general handler.
                Globals.CatchEx(ex, null, "Rozpoznaný suffix výrobního čísla je příliš dlouhý.");
            }
            catch (Exception ex)
            {
                Globals.CatchEx(ex);
            }
        }

        /// <summary>
        /// Inkrementuje o 1 číslo na zadané pozici.
        /// </summary>
        private static bool _IncrementNumber(ref string sufix, int position)
        {
            // Adds 1 to the digit string with decimal carry. Incrementing "0199" at position 3
            // sets 9 to 0, carries to position 2 (9 becomes 0), then position 1 changes 1 to 2,
            // giving "0200".
            bool accept;

            char[] numberArray = sufix.ToCharArray();
            // A non-digit character makes Convert.ToInt32 throw, which _Generuj reports.
            int number = Convert.ToInt32(numberArray[position].ToString()) + 1;
            
            // A carry out of the leftmost digit returns false. By then the lower digits are
            // already zeroed, so "999" becomes "900".
            if (number > 9 && position == 0)
                accept = false;
            else
            {
                accept = true;

                //pokud je číslo na pozici větší než devět, postup do vedlejšího čísla
                if (number > 9)
                {
                    numberArray[position] = Convert.ToChar(0.ToString());
                    sufix = new string(numberArray);
                    accept = _IncrementNumber(ref sufix, position - 1);
                }
                else
                {
                    numberArray[position] = Convert.ToChar(number.ToString());
                    sufix = new string(numberArray);
                }
            }
            return accept;
        }

        #endregion

        #endregion
    }
}
