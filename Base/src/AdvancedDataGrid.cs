/*
 * Shows a DataView in a DataGrid whose data table keeps a record number in its first column, and
 * adds sorting, row filtering and row selection on top of the base grid. Reinitialize builds one
 * read-only text column style for each remaining table column, sizes it to its widest formatted
 * value and its header, and installs these styles as the grid's only table style. A header click
 * cycles a sort direction stored in the column's FilterInfo, then either sets DataView.Sort or
 * passes the collected filter state to OnColumnSort. The context menu opens a RowFilterForm whose
 * boxes write into the same FilterInfo objects; ExecuteRowFilter then either builds a
 * DataView.RowFilter expression or raises OnRowFilter, and the header prefixes '<', '>' and '*'
 * show the sort and filter state. On Windows CE a tap-and-hold gesture opens the context menu, and
 * Ctrl-clicks build a multi-row selection tracked in _SelectedRows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Code;
using Base.MessagingCE;
using System.Runtime.InteropServices;
using System.Text;
using System.ComponentModel;
namespace Base
{
    public class AdvancedDataGrid : DataGrid
    {
        /// <summary>
        /// One style per table column except the record-number column, so DGColumns[j] maps to
        /// table column j + 1. It is null until Reinitialize runs on a table with columns. Sort and
        /// filter code index it with HTI.Column, so its positions must match TableStyles[0].
        /// </summary>
        protected DataGridCustomColumnBase[] DGColumns;
        /// <summary>
        /// Submenu holding the set and clear items. RedrawWithFilter enables it only once columns
        /// exist, and OnMouseDown adds or removes it from the context menu according to
        /// _ShowRowFilterMenu.
        /// </summary>
        private MenuItem _RowFilterMenu;
        private IContainer components = null;

        /// <summary>
        /// Column style that hosts a borderless read-only TextBox bound through its Text property;
        /// null cells show "-" and sorting is allowed by default.
        /// </summary>
        protected class AdvancedTextBoxColumn : DataGridCustomColumnBase
        {
            protected bool _AllowSort = true;

            public AdvancedTextBoxColumn(Type colType) : base(colType)
            {
                this.NullValue = "-";
            }
            public override bool AllowSort
            {
                get { return _AllowSort; }
                set { _AllowSort = value; }
            }

            public virtual TextBox TextBox
            {
                get { return this.HostedControl as TextBox; }
            }

            protected override string GetBoundPropertyName()
            {
                return "Text";
            }

            protected override Control CreateHostedControl()
            {
                TextBox textBox = new TextBox();
                textBox.BorderStyle = BorderStyle.None;
                textBox.ReadOnly = true;
                return textBox;
            }
        }

        /// <summary>
        /// Thrown by Filter when the DataView rejects the built expression, with the DataView's
        /// exception as the inner exception. OnMouseDown ignores it around the gesture and menu
        /// path.
        /// </summary>
        public class FilterException : ApplicationException
        {
            public FilterException(string message) : base(message)
            {
            }
            public FilterException(string message, Exception innerException) : base(message, innerException)
            {
            }
        }

        /// <summary>
        /// OnClick catches this around the sort step and reports it; no code in this class throws
        /// it itself.
        /// </summary>
        public class SortException : ApplicationException
        {
            public SortException(string message) : base(message)
            {
            }
            public SortException(string message, Exception innerException) : base(message, innerException)
            {
            }
        }

        /// <summary>
        /// Priznaky pro rozpoznavani gest.
        /// </summary>
        [FlagsAttribute()]
        enum SHRGFlags
        {
            /// <summary>
            /// Only SHRG_RETURNCMD is passed to SHRecognizeGesture here, and GN_CONTEXTMENU is
            /// compared with the call's return value rather than used as a flag.
            /// </summary>
            SHRG_RETURNCMD = 0x00000001,
            SHRG_NOTIFYPARENT = 0x00000002,
            SHRG_LONGDELAY = 0x00000008,
            SHRG_NOANIMATION = 0x00000010,
            GN_CONTEXTMENU = 1000
        }
        /// <summary>
        /// Passed by reference to the native gesture call, so its field order must match the native
        /// structure; cbSize is filled from Marshal.SizeOf before each call.
        /// </summary>
        private struct SHRGINFO
        {
            public Int32 cbSize;
            public IntPtr hwndClient;
            public Int32 ptDownX;
            public Int32 ptDownY;
            public SHRGFlags dwFlags;
        }
        /// <summary>
        /// Funkce rozpoznavajici gesta
        /// </summary>
        [DllImport("aygshell.dll")]
        private static extern UInt32 SHRecognizeGesture(ref SHRGINFO shrg);

        /// <summary>
        /// Zjisteni handlu ke graficke kontrole
        /// </summary>
        [DllImport("coredll.dll")]
        private static extern IntPtr GetCapture();

        /// <summary>
        /// Data proudici z DataGridu v pristim eventu
        /// </summary>
        public class RowFilterSortArgs
        {
            /// <summary>
            /// Keyed by column MappingName. SaveRowFilter fills it with one entry per column,
            /// filtered or not.
            /// </summary>
            internal Dictionary<string, ColumnFilterItem> _RowFilter;
            public Dictionary<string, ColumnFilterItem> RowFilter { get { return _RowFilter; } }

            /// <summary>
            /// ClearData runs here so RowFilter is never null, even before any filter or sort has
            /// been saved.
            /// </summary>
            internal RowFilterSortArgs()
            {
                this.ClearData();
            }
            /// <summary>
            /// Replaces the dictionary instead of emptying it, so a dictionary that a handler kept
            /// from an earlier event keeps its old entries.
            /// </summary>
            internal void ClearData()
            {
                _RowFilter = new Dictionary<string, ColumnFilterItem>();
            }
        }

        /// <summary>
        /// Returns the live array; Reinitialize swaps in a new array, so a reference taken earlier
        /// keeps the previous columns.
        /// </summary>
        public DataGridCustomColumnBase[] DataGridColumns
        { get { return DGColumns; } }

        /// <summary>
        /// Barva pozadi radku
        /// </summary>
        public Color AlternativeRowBackColor
        {
            get { return _AlternativeColor; }
            set
            {
                // Unchanged values are skipped to avoid needless repaints. Columns built later
                // take the stored value in Reinitialize, so before the first Reinitialize only the
                // field changes.
                if (_AlternativeColor != value)
                {
                    _AlternativeColor = value;
                    if (DGColumns != null)
                    {
                        foreach (DataGridCustomColumnBase d in DGColumns)
                            d.AlternatingBackColor = value;
                        this.Refresh();
                    }
                }
            }
        }

        public Dictionary<string, ColumnFilterItem> ColumnFilterItems
        {
            // Each SaveRowFilter swaps in a new dictionary, so a reference read earlier keeps the
            // contents from the previous filter or sort.
            get { return _Filter._RowFilter; }
        }
        /// <summary>
        /// Nastaveni moznosti setrideni
        /// </summary>
        public bool SortEnabled
        {
            // Only header-click sorting in OnClick checks this; setting DView.Sort directly is not
            // affected.
            get { return _SortEnabled; }
            set { _SortEnabled = value; }
        }

        /// <summary>
        /// Barva pozadi
        /// </summary>
        public new Color BackColor
        {
            // Declared with new, so the refresh below runs only when the property is set through
            // an AdvancedDataGrid reference; a set through a DataGrid or Control reference goes
            // straight to the base property.
            get { return base.BackColor; }
            set
            {
                if (base.BackColor != value)
                {
                    base.BackColor = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Vraci pocet zobrazenych polozek gridu.
        /// </summary>
        public int RowCount
        {
            get
            {
                // Counts rows visible through the view, after RowFilter has been applied; gives 0
                // when no data source is bound.
                int Ct = 0;
                if (DView != null)
                    Ct = DView.Count;
                return Ct;
            }
        }

        /// <summary>
        /// Vraci celkovy počet sloupců.
        /// </summary>
        public int DataGridColumnsCount
        {
            // Counts the same elements that DGColumns.Length reports.
            get
            {
                int ct = 0;
                foreach (DataGridCustomColumnBase p in DGColumns)
                    ct++;
                return ct;
            }
        }

        /// <summary>
        /// pomocna metoda pro zjisteni id radek v otevrenem Dataview, tato metoda byla kvuli poradove nezavislosti sloupecku,vytvorena s vedomim spatneho navrhu
        /// </summary>
        public ArrayList RecordNumbers()
        {
            // Walks the underlying table rather than the view, so rows hidden by RowFilter are
            // included and the order follows the table, not the sort. Deleted rows are skipped
            // because reading their values throws. Each entry is the value of column 0, the record
            // number.
            ArrayList array = new ArrayList();
            if (DView != null)
            {
                foreach (DataRow drRow1 in this.DView.Table.Rows)
                {
                    if (drRow1.RowState != DataRowState.Deleted)
                        array.Add(drRow1[0]);
                }
            }
            return array;
        }

        /// <summary>
        /// One args object is reused for every OnRowFilter and OnColumnSort call, so handlers all
        /// receive the same instance.
        /// </summary>
        private RowFilterSortArgs _Filter = new RowFilterSortArgs();

        /// <summary>
        /// View row positions picked with Ctrl-click in multi-select mode, stored as positions
        /// rather than record numbers; cleared whenever DView is assigned.
        /// </summary>
        private List<int> _SelectedRows = new List<int>();
        /// <summary>
        /// Static, so one flag is shared by every grid in the process; this class only reads it.
        /// </summary>
        public static bool ControlKeyON = false; // zda je stisknuta klavesa CTRL

        /// <summary>
        /// Position and hit test of the last mouse press; OnClick and OnDoubleClick act on HTI, so
        /// they respond to where the press happened, not where the button was released.
        /// </summary>
        public int MouseX = -1;
        public int MouseY = -1;
        public HitTestInfo HTI;

        private Color _AlternativeColor = SystemColors.Window;
        private bool _SortEnabled = true;
        /// <summary>
        /// True lets the grid filter its own DataView. With false, the filter menu appears only
        /// once OnRowFilter has a handler.
        /// </summary>
        private bool _RowFilterOffline = true;

        /// <summary>
        /// Aktualne zobrazene pole dat.
        /// </summary>
        public DataView DView
        {
            get
            {
                // Compares the exact runtime type, so a class derived from DataView is rejected
                // too; a null DataSource returns null.
                if (this.DataSource != null && this.DataSource.GetType() != typeof(DataView))
                    throw new Exception("DataSource is not type of DataView but " + this.DataSource.GetType().ToString());
                return (DataView)this.DataSource;
            }
            set
            {
                // Every table column is made read-only before binding, so the data cannot be
                // edited through the grid.
                foreach (DataColumn dgc in value.Table.Columns)
                    dgc.ReadOnly = true;
                this.DataSource = value;
                // This runs before RedrawWithFilter, so it uses the FilterInfo of the previous
                // DGColumns against the new view; RedrawWithFilter then copies the saved items
                // onto the rebuilt columns by MappingName. With an OnRowFilter handler the stored
                // filter is not reapplied here.
                if (OnRowFilter == null && this.ColumnFilterItems.Count > 0)
                    this.ExecuteRowFilter();
                this.RedrawWithFilter();
                _SelectedRows.Clear();
                _SelectRow();
            }
        }
        /// <summary>
        /// Metoda pro znovu vykresleni obsahu Dataviewu podle filtru
        /// </summary>
        public void RedrawWithFilter()
        {
            if (DView != null)
            {
                // Reinitialize builds fresh columns with unprefixed headers, so the saved filter
                // items are copied back onto them and _ResetHeader alone is enough to add the
                // marks.
                Reinitialize();
                _RowFilterMenu.Enabled = DGColumns != null && DGColumns.Length > 0;
                if (_Filter != null && DGColumns != null)
                {
                    foreach (DataGridCustomColumnBase c in DGColumns)
                    {
                        // Columns are matched by MappingName, so a saved filter survives a rebuild
                        // only for a column whose name still exists in the new table.
                        if (_Filter._RowFilter.ContainsKey(c.MappingName))
                            c.SetRowFilter(ColumnFilterItems[c.MappingName]);
                        _ResetHeader(c);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // ObjectDisposedException raised during teardown, for example on a second dispose, is
            // ignored so that it does not escape from Dispose.
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        // Mono's DataGrid takes Enter, Esc and Shift+arrows in ProcessDialogKey, so they would never
        // reach OnKeyDown and the form's KeyPreview (WMS: Enter opens a row, Shift+arrow switches tabs;
        // Esc closes the form or sends its cancel button). After a key moves the current cell, Mono
        // resets the selection that OnCurrentCellChanged made, so a single-select grid selects the
        // current row again.
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Returning false here leaves these keys unhandled by the grid, so they continue to
            // the normal key events.
            if (keyData == Keys.Escape || keyData == (Keys.Shift | Keys.Left) || keyData == (Keys.Shift | Keys.Right))
                return false;
            if (keyData != Keys.Return)
            {
                bool processed = base.ProcessDialogKey(keyData);
                // Multi-select grids keep their Ctrl-click selection, so the current row is not
                // selected again for them.
                if (processed && !_MultiSelect)
                    _SelectRow();
                return processed;
            }
            // Enter is sent to OnKeyDown directly and reported as handled, so the base grid never
            // processes it as a navigation key.
            this.OnKeyDown(new KeyEventArgs(keyData));
            return true;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Size = new Size(266, 233);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// volat pouze z konstruktoru, jinde ne
        /// </summary>
        public AdvancedDataGrid()
            : this(true)
        {
        }
        /// <summary>
        /// Virtual hook for subclasses; no code in this class calls it, and the base version
        /// returns Color.Empty.
        /// </summary>
        public virtual Color NactiBarvuPodkladu(int row, string sysNameOfCol_BackgroundColor, string sloupecSysNameOfCol_BackgroundColor)
        {
            return Color.Empty;
        }
        /// <summary>
        /// Vytvoreni instance tohoto gridu
        /// </summary>
        /// <param name="rowFilterOffline">Druh radkoveho filtrovani automaticky offline nebo cekani na udalost zmeny dat</param>
        public AdvancedDataGrid(bool rowFilterOffline)
            : base()
        {
            // The font is scaled first, so every later text measurement in Reinitialize uses the
            // scaled font.
            this.Font = Others.ApplyFontScale(this.Font);
            // Must be set before _ShowRowFilterMenu is read below, because that property depends
            // on it.
            _RowFilterOffline = rowFilterOffline;
            InitializeComponent();
            this.ContextMenu = new ContextMenu();
            _RowFilterMenu = new MenuItem();
            _RowFilterMenu.Text = Message.GetMessage("Řádkový filtr");
            MenuItem setmenu = new MenuItem();
            setmenu.Text = Message.GetMessage("Nastavit");
            setmenu.Click += new EventHandler(SetFiltr_Click);
            _RowFilterMenu.MenuItems.Add(setmenu);
            MenuItem delmenu = new MenuItem();
            delmenu.Text = Message.GetMessage("Vymazat");
            delmenu.Click += new EventHandler(deletefilter_Click);
            _RowFilterMenu.MenuItems.Add(delmenu);
            // Stays disabled until RedrawWithFilter finds at least one column.
            _RowFilterMenu.Enabled = false;
            this.SelectionBackColor = Color.RoyalBlue;
            this.SelectionForeColor = Color.White;
            // No OnRowFilter handler can exist yet inside the constructor, so this check depends
            // only on rowFilterOffline. On Windows CE without Windows Mobile the menu item is not
            // added here; OnMouseDown adds it when a gesture opens the menu.
            if (_ShowRowFilterMenu && ((Environment.OSVersion.Platform != PlatformID.WinCE) || ExternalFunctions.IsWinMobile))
                this.ContextMenu.MenuItems.Add(_RowFilterMenu);
        }
        private bool _ShowRowFilterMenu
        {
            // Evaluated on every read, so subscribing to OnRowFilter later makes the menu item
            // appear at the next gesture.
            get { return _RowFilterOffline || OnRowFilter != null; }
        }
        /// <summary>
        /// Event vyvolany mysi.
        /// HTI.Type 4 = Radek
        ///          2 = Popisek sloupce
        ///          8 = orámování sloupečku
        /// HTI.Row = Radek
        /// HTI.Column = Sloupec
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Stored before anything else so that OnClick and OnDoubleClick, which run after this
            // method, find the hit test of this press.
            MouseX = e.X;
            MouseY = e.Y;
            HTI = this.HitTest(MouseX, MouseY);
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                // Header and resize zones are excluded so that taps used for sorting and column
                // resizing are not turned into a context menu.
                if (e.Button == MouseButtons.Left && this.ContextMenu != null && HTI.Type != HitTestType.ColumnHeader && HTI.Type != HitTestType.ColumnResize)
                {
                    // Capture is switched on and off only to get this window's handle from
                    // GetCapture for hwndClient.
                    this.Capture = true;
                    IntPtr handle = GetCapture();
                    this.Capture = false;
                    SHRGINFO rgi;
                    rgi = new SHRGINFO();
                    rgi.cbSize = Marshal.SizeOf(rgi);
                    rgi.hwndClient = handle;
                    rgi.ptDownX = MouseX;
                    rgi.ptDownY = MouseY;
                    // SHRG_RETURNCMD makes the call return its result to this code instead of
                    // notifying the parent window; the result is compared with GN_CONTEXTMENU
                    // below.
                    rgi.dwFlags = SHRGFlags.SHRG_RETURNCMD;

                    try
                    {
                        if (SHRecognizeGesture(ref rgi) == (uint)SHRGFlags.GN_CONTEXTMENU)
                        {
                            // Menu membership is brought in line with _ShowRowFilterMenu right
                            // before the menu is shown, so a handler added or removed since the
                            // last gesture takes effect.
                            if (_ShowRowFilterMenu && !ContextMenu.MenuItems.Contains(_RowFilterMenu))
                                this.ContextMenu.MenuItems.Add(_RowFilterMenu);
                            else if (!_ShowRowFilterMenu && ContextMenu.MenuItems.Contains(_RowFilterMenu))
                                this.ContextMenu.MenuItems.Remove(_RowFilterMenu);
                            // An empty menu is not shown.
                            if (this.ContextMenu.MenuItems.Count > 0)
                                this.ContextMenu.Show(this, new Point(this.MouseX, this.MouseY));
                        }
                    }
                    catch (FilterException)
                    { } //uzivatel nezadal platny filtrovaci retezec
                }
            }
            // The base handler runs on every platform after the gesture check, so normal cell and
            // row handling continues.
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Metoda navratici aktualne vybrany zaznam
        /// </summary>
        public int GetCurrentValue
        {
            get
            {
                int ivalue = 0;
                // Reads column 0 of the current view row, converted with 0 as the fallback; the
                // result is also 0 when no row is current, so 0 does not tell these two cases
                // apart.
                if (DView != null && CurrentRowIndex >= 0 && CurrentRowIndex < DView.Count)
                {
                    ivalue = Others.ConvertToInt(DView[CurrentRowIndex][0], 0);
                }
                return ivalue;
            }
        }
        public object GetCurrentObjectValue
        {
            get
            {
                object ivalue = null;
                // Returns the raw value of column 0 of the current row, or null when no row is
                // current.
                if (DView != null && CurrentRowIndex >= 0 && CurrentRowIndex < DView.Count)
                {
                    ivalue = DView[CurrentRowIndex][0];
                }
                return ivalue;
            }
        }
        /// <summary>
        /// Metoda vracejici indexy aktualne vybranzych radku
        /// </summary>
        public List<int> GetSelectedRowsIndexes
        {
            get
            {
                List<int> rows = new List<int>();
                // Checks each visible row with the base IsSelected, so the list comes back in
                // ascending view order.
                for (int i = 0; i < RowCount; i++)
                    if (IsSelected(i))
                        rows.Add(i);
                // For example, with five rows, none highlighted and current row 2, the result is
                // [2] instead of an empty list.
                if (rows.Count == 0 && DView != null && CurrentRowIndex >= 0)  //pro pripad, kdy neni vybran zadny zaznam ale zaroven je zobrazen zaznam na nmto miste neni c.c.vybran a vraci se prazdny seznam
                    rows.Add(CurrentRowIndex);
                return rows;
            }
        }

        /// <summary>
        /// Metoda navracejici cisla markeru vybranych zaznamu
        /// </summary>
        public List<int> RecordNumbersSelected
        {
            get
            {
                List<int> rows = new List<int>();
                // Maps each selected view position to its column-0 value; a value that cannot be
                // converted becomes 0.
                foreach (int index in GetSelectedRowsIndexes)
                    rows.Add(Others.ConvertToInt(DView[index][0], 0));
                return rows;
            }
        }
        /// <summary>
        /// metda, ktera docisti data v datagridu
        /// </summary>
        public static void SmazDataGrid(ref AdvancedDataGrid grid)
        {
            if (grid != null && grid.DView != null)
            {
                if (grid.DView.Count > 0)
                {
                    // Rows are deleted from the last to the first because each Delete shifts the
                    // following view positions down; with three rows, deleting at 0 first would
                    // move the old row 2 to position 1.
                    for (int i = grid.DView.Count - 1; i >=0; i--)
                        grid.DView.Delete(i);
                }
            }
        }
        protected virtual void Reinitialize()
        {
            // RedrawWithFilter calls this overridable form, which builds read-only columns.
            Reinitialize(true);
        }

        public void Reinitialize(bool readOnly)
        {
            try
            {
                if (DView != null && DView.Table.Columns.Count > 0)
                {
                    // One style per table column except column 0, so a table holding only the
                    // record-number column gives an empty array.
                    DGColumns = new DataGridCustomColumnBase[DView.Table.Columns.Count - 1];	//+1 => první sloupec s číslem záznamu v DB
                    int width;
                    DataGridTableStyle tableStyle = new DataGridTableStyle();
                    // DataGrid applies a table style only when its MappingName matches the table
                    // name of the bound list.
                    tableStyle.MappingName = this.DView.Table.TableName;
                    int k = 0, valueWidth = 0;
                    // A single Graphics object serves every measurement in the loop and is
                    // disposed once the loop ends.
                    using (Graphics g = this.CreateGraphics())
                        for (int j = 0; j < this.DView.Table.Columns.Count - 1; j++)  //+1 => první sloupec s číslem záznamu v DB
                    {
                        k = j + 1;
                        width = 0;
                        DGColumns[j] = new AdvancedTextBoxColumn(
                            DView.Table.Columns[k].DataType);		//posun sloupce => první sloupec s číslem záznamu v DB
                        DGColumns[j].ReadOnly = readOnly;
                        DGColumns[j].AlternatingBackColor = _AlternativeColor;
                        // Only decimal and int columns are right-aligned; other numeric types keep
                        // the default alignment.
                        if (DGColumns[j].ColumnType == typeof(decimal) ||
                            DGColumns[j].ColumnType == typeof(int))
                            DGColumns[j].Alignment = HorizontalAlignment.Right;
                        DGColumns[j].Owner = this;
                        DGColumns[j].MappingName = DView.Table.Columns[k].ColumnName; //posun sloupce => první sloupec s číslem záznamu v DB
                        // The cleared caption is written into the DataTable itself, so a later
                        // Reinitialize sees a null caption for the same column.
                        if (DView.Table.Columns[k].Caption.StartsWith("_"))
                            DView.Table.Columns[k].Caption = null;
                        // Columns without a caption get no header text and a fixed width of 0, or
                        // -1 on Windows CE, and are not measured.
                        if (String.IsNullOrEmpty(DView.Table.Columns[k].Caption))
                            DGColumns[j].Width = Environment.OSVersion.Platform == PlatformID.WinCE ? -1 : 0; //posun sloupce => první sloupec s číslem záznamu v DB
                        else
                        {
                            // For example, a caption "Unit_price" becomes the header "Unit price".
                            DGColumns[j].HeaderText = DView.Table.Columns[k].Caption.Replace('_', ' ');
                            // sirka sloupce podle nejsirsi naformatovane hodnoty
                            AdvancedTextBoxColumn matchedColumn;
                            foreach (DataRow dr in DView.Table.Rows)
                            {
                                if (dr.RowState != DataRowState.Deleted)
                                {
                                    // Values are measured with ToString unless a column style from
                                    // the previous layout can format them.
                                    String format = dr[k].ToString();   //posun sloupce => první sloupec s číslem záznamu v DB
                                    // The formatting is read from the style that is still
                                    // installed, by the same position j when it has one, so Format
                                    // and FormatInfo carry over from the previous layout until the
                                    // new style replaces it below.
                                    if (this.TableStyles.Count > 0 && j < this.TableStyles[0].GridColumnStyles.Count)
                                    {
                                        matchedColumn = this.TableStyles[0].GridColumnStyles[j] as AdvancedTextBoxColumn;
                                        if (matchedColumn != null)
                                        {
                                            DGColumns[j].Format = matchedColumn.Format;
                                            DGColumns[j].FormatInfo = matchedColumn.FormatInfo;
                                            format = matchedColumn.FormatText(dr[k]);   //posun sloupce => první sloupec s číslem záznamu v DB
                                        }
                                    }
                                    // The extra '0' adds one character of padding; if the widest
                                    // value "12.50" measures 30 pixels, the measured string is
                                    // "12.500".
                                    valueWidth = (int)Math.Ceiling(g.MeasureString(format + '0', this.Font).Width);
                                    if (width < valueWidth)
                                        width = valueWidth;
                                }
                            }

                            int hw;
                            // The header is measured in a bold copy of the grid font with the same
                            // '0' padding. For example, with values up to 40 pixels and a header
                            // of 55 pixels, the column width becomes 55.
                            using (Font bold = new Font(this.Font.Name, this.Font.Size, this.Font.Style | FontStyle.Bold))
                                hw = (int)Math.Ceiling(g.MeasureString(DGColumns[j].HeaderText + '0', bold).Width);
                            if (width < hw)
                                width = hw;
                            DGColumns[j].Width = width;
                        }
                        // Hidden columns are added too, so positions in TableStyles[0] stay equal
                        // to DGColumns indices and to HTI.Column.
                        tableStyle.GridColumnStyles.Add(DGColumns[j]);
                    }
                    // The old style is replaced only after the loop, because the loop reads Format
                    // and FormatInfo from it.
                    this.TableStyles.Clear();
                    this.TableStyles.Add(tableStyle);
                    // Commits every pending change on the table: rows marked deleted are removed
                    // and the rest become Unchanged, which also commits deletions made by
                    // SmazDataGrid.
                    this.DView.Table.AcceptChanges();
                }
            }
            catch (InvalidOperationException ex)
            {
                // Only InvalidOperationException is shown in a message form; other exceptions pass
                // up to the caller.
                MessageForm.Open(ex.Message, Message.GetMessage("Chyba"), ex.ToString());
            }
        }

        /// <summary>
        /// Dvoj kliknuti na radek s hlavickou provadi: Rozliseni dvojkliku radek/sloupec
        /// </summary>
        protected override void OnDoubleClick(EventArgs e)
        {
            // Acts only on a double-click on a column border. Values are measured without the '0'
            // padding and the header in the regular font plus 15 pixels, so the result can differ
            // from Reinitialize's width.
            if (HTI.Column >= 0 && HTI.Type == HitTestType.ColumnResize)
            {
                DataGridCustomColumnBase column = ((DataGridCustomColumnBase)TableStyles[0].GridColumnStyles[HTI.Column]);
                // Styles at positions past DGColumns are not resized here.
                if (HTI.Column > DGColumns.Length - 1)  //skupina sloupecku "neculovy" posledni ve skupine podrzuje "auto" resize pro sebe.
                    return;
                int col, max = 0;
                using (Graphics graph = this.CreateGraphics())
                {
                    foreach (DataRow dr in this.DView.Table.Rows)
                    {
                        if (dr.RowState != DataRowState.Deleted)
                        {
                            // Reads table rows by MappingName rather than view rows, so values
                            // hidden by the row filter still count toward the width.
                            col = (int)Math.Ceiling(graph.MeasureString(dr[column.MappingName].ToString(), this.Font).Width);
                            if (max < col)
                                max = col;
                        }
                    }
                    // For example, if the widest value measures 48 pixels and the header measures
                    // 40, then hw is 55 and the width becomes 55.
                    int hw = (int)Math.Ceiling(graph.MeasureString(column.HeaderText, this.Font).Width) + 15;   //velikost hlavicky + sipky na "<" nebo ">" a "*"
                    if (max < hw)
                        max = hw;
                    column.Width = max;
                }
            }
            base.OnDoubleClick(e);
        }

        /// <summary>
        /// Simple click ruzne provadi pro nazvy sloupcu nebo pro ostatni sloupce nebo zruseni ramecku sloupce
        /// </summary>
        protected override void OnClick(System.EventArgs e)
        {
            if (HTI.Type == HitTestType.ColumnHeader && HTI.Column >= 0)
            {
                if (_SortEnabled)
                {
                    // Every other column is reset to None so that only the clicked column carries
                    // a sort direction and a sort mark.
                    for (int index = 0; index < DGColumns.Length; index++) // vygenerovat tolik prvku kolik sloupecku ve filteru
                        if (index != HTI.Column)
                            DGColumns[index].FilterInfo._Sort = SortingDirection.None;
                    ColumnFilterItem colFilterItem = ((DataGridCustomColumnBase)this.TableStyles[0].GridColumnStyles[HTI.Column]).FilterInfo;
                    try
                    {
                        // The cycle goes None to Ascending, Ascending to Descending and Descending
                        // to Ascending, so repeated clicks switch between the two directions.
                        if (colFilterItem.Sort == SortingDirection.Descending || colFilterItem.Sort == SortingDirection.None)
                            colFilterItem._Sort = SortingDirection.Ascending;
                        else
                            colFilterItem._Sort = SortingDirection.Descending;
                        if (OnColumnSort == null)
                        {
                            // Without a handler the view sorts itself with an expression such as
                            // "Name ASC".
                            DView.Sort = DGColumns[HTI.Column].MappingName +
                                " " + (DGColumns[HTI.Column].FilterInfo._Sort == SortingDirection.Ascending ? "ASC" : "DESC");
                            _ResetHeaderColumnsPrefix();
                        }
                        else
                        {
                            // With a handler the filter state, including the new sort direction,
                            // is collected and passed on; the headers are not rebuilt on this
                            // path.
                            SaveRowFilter();
                            OnColumnSort(_Filter);
                        }
                    }
                    catch (SortException ex)
                    {
                        Message.DetailError("Nepodařilo se setřídit data podle zadaného sloupečku.", ex.ToString());
                    }
                    finally
                    {
                        // The current row is selected again even when sorting failed, because
                        // changing the sort can drop the highlight.
                        _SelectRow();
                    }
                }
            }
            else if ((HTI.Type == HitTestType.Cell || this.HTI.Type == HitTestType.RowHeader) && HTI.Row >= 0)
            {
                int row = this.HTI.Row;
                if (_MultiSelect)
                {
                    // With Ctrl the clicked row is toggled in the list, and all listed rows are
                    // selected again.
                    if (ControlKeyON) // CTRL is pressed
                    {
                        if (_SelectedRows.Contains(row))
                        {
                            this.UnSelect(row);
                            _SelectedRows.Remove(row);
                        }
                        else
                        {
                            _SelectedRows.Add(row);
                        }
                        for (int i = 0; i < _SelectedRows.Count; i++)
                        {
                            this.Select(_SelectedRows[i]);
                        }
                    }
                    else if (_SelectedRows.Count > 0) // CTRL is not pressed
                    {                        
                        for (int i = 0; i < _SelectedRows.Count; i++)
                            this.UnSelect(_SelectedRows[i]);
                        _SelectedRows.Clear();
                        this.Select(row);                        
                    }
                }
                else
                    this.Select(row);                
            }
            else
                base.OnClick(e);
        }

        /// <summary>
        /// Read by OnClick for Ctrl-click handling and by ProcessDialogKey to decide whether to
        /// select the current row again after navigation.
        /// </summary>
        bool _MultiSelect = false; // umožni vybrat více řádků najednou pro práci        
        public bool MultiSelect
        {
            get { return _MultiSelect; }
            set { _MultiSelect = value; }
        }

        protected override void OnCurrentCellChanged(EventArgs e)
        {
            // The base raises CurrentCellChanged first, so subscribers run before the new row is
            // highlighted.
            base.OnCurrentCellChanged(e);
            if (this.CurrentCell.RowNumber >= 0)
                this.Select(this.CurrentCell.RowNumber);            
        }

        private void _SelectRow()
        {
            // Skipped for a disabled grid and when no row is current, where CurrentRowIndex is -1.
            if (this.Enabled && CurrentRowIndex >= 0)
                this.Select(this.CurrentRowIndex);
        }
        /// <summary>
        /// Nastaveni filtru pro zadany sloupec
        /// </summary>
        public void SetRowFilterColumn(string colName, FilterOperator relationOperator, object filterValue, bool executeRowfilter)
        {
            // Only the first column whose MappingName matches exactly is changed; an unknown name,
            // or a call before Reinitialize, does nothing.
            if (DGColumns != null)
                foreach (DataGridCustomColumnBase c in DGColumns)
                {
                    if (c.MappingName == colName)
                    {
                        c.FilterInfo._FilterValue = filterValue;
                        c.FilterInfo._Operator = relationOperator;
                        // With false the value is only stored, so several columns can be set and
                        // then applied together by a final call with true. Header marks change
                        // only when the filter is executed.
                        if (executeRowfilter)
                            ExecuteRowFilter();
                        break;
                    }
                }
        }

        private void ExecuteRowFilter()
        {
            // _Filter is rebuilt first, so a handler sees the current FilterInfo of every column.
            SaveRowFilter();
            if (OnRowFilter != null)
            {
                OnRowFilter(_Filter);
            }
            else
            {
                // A FilterException thrown here passes up to the caller, and the headers are then
                // left unchanged.
                Filter(CreateFilterString());
                _ResetHeaderColumnsPrefix();
            }
        }

        /// <summary>
        /// Escapes text for a DataView LIKE pattern: '*', '%', '[' and ']' are wrapped in brackets
        /// and a quote is doubled, so "50%" becomes "50[%]" and "O'Neil" becomes "O''Neil".
        /// </summary>
        private static string EscapeLikeValue(string valueWithoutWildcards)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < valueWithoutWildcards.Length; i++)
            {
                char c = valueWithoutWildcards[i];
                if (c == '*' || c == '%' || c == '[' || c == ']')
                    sb.Append("[").Append(c).Append("]");
                else if (c == '\'')
                    sb.Append("''");
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Metoda spojujici potrebne relacni operatory sloupcu do jdeneho filtru definovany pod urcitou promennou
        /// </summary>
        private string CreateFilterString()
        {
            // Columns whose FilterValue is null are skipped, and the remaining parts are joined
            // with " and ", for example "[Name] LIKE 'ab*' and [Code] NOT LIKE '*x*'". With no
            // filters the result is empty and the view shows every row.
            string filter = "";
            if (DGColumns != null)
                for (int index = 0; index < DGColumns.Length; index++)
                {
                    ColumnFilterItem c = DGColumns[index].FilterInfo;
                    if (c.FilterValue != null)
                    {
                        // Column names are put in brackets so that names with spaces or reserved
                        // words still parse.
                        string atom = "[" + DGColumns[index].MappingName + "]";
                        // Date filters compare whole days, so the time of day in the data does not
                        // matter.
                        if (c.FilterValue is DateTime)
                        {
                            DateTime value = Convert.ToDateTime(c.FilterValue);
                            switch (c.Operator)
                            {
                                case FilterOperator.Equal:
                                    // Equal on day D keeps values from the start of D up to, but
                                    // not including, the start of the next day.
                                    atom = String.Format(atom + " >= '{0}' AND " + atom + " < '{1}'", value.ToShortDateString(), value.AddDays(1).ToShortDateString());
                                    break;

                                case FilterOperator.NotEqual:
                                    // This part is an OR, so it is put in parentheses before being
                                    // joined to the others with " and ".
                                    atom = String.Format(" (" + atom + " < '{0}' OR " + atom + " >= '{1}')", value.ToShortDateString(), value.AddDays(1).ToShortDateString());
                                    break;

                                case FilterOperator.GreaterThan:
                                    // Greater than day D means from the start of the next day;
                                    // LessThanOrEqual below uses the same boundary with "<".
                                    atom = String.Format(atom + " >= '{0}'", value.AddDays(1).ToShortDateString());
                                    break;

                                case FilterOperator.GreaterThanOrEqual:
                                    atom = String.Format(atom + " >= '{0}'", value.ToShortDateString());
                                    break;

                                case FilterOperator.LessThanOrEqual:
                                    atom = String.Format(atom + " < '{0}'", value.AddDays(1).ToShortDateString());
                                    break;

                                case FilterOperator.LessThan:
                                    atom = String.Format(atom + " < '{0}'", value.ToShortDateString());
                                    break;

                                default:
                                    atom = String.Empty;
                                    break;
                            }
                        }
                        else
                        {
                            switch (c.Operator)
                            {
                                case FilterOperator.StartsWith:
                                    // The escaped value is followed by '*' for a prefix match;
                                    // Contains below wraps it in '*' on both sides.
                                    atom += String.Format(" LIKE '{0}*'", EscapeLikeValue(c.FilterValue.ToString()));
                                    break;

                                case FilterOperator.DoesNotStartWith:
                                    atom += String.Format(" NOT LIKE '{0}*'", EscapeLikeValue(c.FilterValue.ToString()));
                                    break;

                                case FilterOperator.Contains:
                                    atom += String.Format(" LIKE '*{0}*'", EscapeLikeValue(c.FilterValue.ToString()));
                                    break;

                                case FilterOperator.DoesNotContain:
                                    atom += String.Format(" NOT LIKE '*{0}*'", EscapeLikeValue(c.FilterValue.ToString()));
                                    break;

                                case FilterOperator.Equal:
                                    // Non-date comparisons pass the value through Format.ToSql to
                                    // form the right-hand side.
                                    atom += " = " + Format.ToSql(c.FilterValue);
                                    break;

                                case FilterOperator.NotEqual:
                                    atom += " <> " + Format.ToSql(c.FilterValue);
                                    break;

                                case FilterOperator.GreaterThan:
                                    atom += " > " + Format.ToSql(c.FilterValue);
                                    break;

                                case FilterOperator.GreaterThanOrEqual:
                                    atom += " >= " + Format.ToSql(c.FilterValue);
                                    break;

                                case FilterOperator.LessThanOrEqual:
                                    atom += " <= " + Format.ToSql(c.FilterValue);
                                    break;

                                case FilterOperator.LessThan:
                                    atom += " < " + Format.ToSql(c.FilterValue);
                                    break;

                                default:
                                    atom = String.Empty;
                                    break;
                            }
                        }
                        filter += (filter.Length > 0 ? " and " : "") + atom;
                    }
                }
            return filter;
        }

        private void Filter(string filterString)
        {
            try
            {
                // The DataView checks the expression when RowFilter is set, so a malformed
                // expression fails here.
                DView.RowFilter = filterString;
            }
            catch (Exception ex)
            {
                // The wrapper's message includes the rejected expression, and the original error
                // is kept as the inner exception.
                throw new FilterException(Message.GetMessage("Filtr se nepovedlo sestavit ({0}).", filterString), ex);
            }
        }

        //Kvuli kompatibilite je zde jeden delegat pro pro volbu zpusobu filtrovani na radky in/off line a druhy pro zpusobu setrideni
        public event RowFilterSortHandler OnRowFilter;

        /// <summary>
        /// Once this has a handler, header clicks no longer set DView.Sort; the handler receives
        /// the filter state with the new sort direction.
        /// </summary>
        public event RowFilterSortHandler OnColumnSort;

        public delegate void RowFilterSortHandler(RowFilterSortArgs e);

        private void SaveRowFilter()
        {
            _Filter.ClearData();
            if (DGColumns != null)
                foreach (DataGridCustomColumnBase c in DGColumns)
                {
                    // The index counts from the full table, including the record-number column,
                    // and is -1 when the table has no column with that name.
                    c.FilterInfo._columnIndex = DView.Table.Columns.IndexOf(c.MappingName);
                    _Filter._RowFilter.Add(c.MappingName, c.FilterInfo);
                }
        }

        private void _ResetHeaderColumnsPrefix()
        {
            if (DGColumns != null)
            {
                // Trim removes these characters and spaces from both ends, so a caption that
                // really starts or ends with one of them loses it.
                char[] marks = new char[] { '>', '<', '*', ' ' };
                foreach (DataGridCustomColumnBase c in DGColumns)
                {
                    // For example, "<*Name" becomes "Name" and then, with Descending and no
                    // filter, ">Name".
                    c.HeaderText = c.HeaderText.Trim(marks);
                    _ResetHeader(c);
                }
            }
        }

        private void _ResetHeader(DataGridCustomColumnBase c)
        {
            // The sort mark comes first, then '*' for an active filter, so an ascending filtered
            // "Name" becomes "<*Name". Existing marks are not removed, so the header must be clean
            // before this call.
            c.HeaderText = (c.FilterInfo._Sort == SortingDirection.Ascending ? "<" : c.FilterInfo.Sort == SortingDirection.Descending ? ">" : "") +
                (c.FilterInfo.FilterValue != null ? "*" : "") + c.HeaderText;
        }

        private void deletefilter_Click(object sender, EventArgs e)
        {
            DeleteRowFilter();
        }
        public void DeleteRowFilter()
        {
            // Every column's filter is cleared and then reapplied, which leaves an empty RowFilter
            // or sends the cleared items to the handler.
            foreach (DataGridCustomColumnBase dgc in DGColumns)
                dgc.ClearFilter();
            ExecuteRowFilter();
        }
        private void GetFormBounds(Control c, out Rectangle bound)
        {
            // Walks the Parent chain up to the first Form and returns its bounds; without a Form
            // the result is an empty rectangle.
            bound = new Rectangle();
            if (c != null && c is Form)
            {
                bound = c.Bounds;
            }
            else if (c != null && c.Parent != null)
            {
                GetFormBounds(c.Parent, out bound);
            }
        }
        private void SetFiltr_Click(object sender, EventArgs e)
        {
            Rectangle bounds;
            GetFormBounds(this, out bounds);
            DataGridCustomColumnBase[] columns = DGColumns;
            // The installed column styles are preferred over DGColumns, so the dialog shows
            // exactly the columns the grid displays.
            if (this.TableStyles.Count > 0)
            {
                columns = new DataGridCustomColumnBase[this.TableStyles[0].GridColumnStyles.Count];
                for (int i = 0; i < columns.Length; i++)
                {
                    columns[i] = (DataGridCustomColumnBase)this.TableStyles[0].GridColumnStyles[i];
                }
            }
            using (RowFilterForm form = new RowFilterForm(columns, bounds))
            {
                form.ShowDialog();
                // Runs however the dialog was closed, Escape included, so every value that key
                // presses already wrote into the columns is applied.
                ExecuteRowFilter();
            }
        }

        /// <summary>
        /// Label of width 90 on the left and FilterBox across the rest. The control's height
        /// follows the FilterBox and is updated when its calendar shows or hides.
        /// </summary>
        private class ColumnFilterBox : UserControl
        {
            FilterBox _filterBox;
            Label _lblText;
            int lblWidth = 90;

            public ColumnFilterBox(Type t)
            {
                _lblText = new Label();
                _lblText.Location = new Point(0, 0);
                _lblText.Size = new Size(lblWidth, 40);

                _filterBox = new FilterBox();
                // The width is computed from the control's default size at construction; the
                // anchors stretch the box when the form later sets the width.
                _filterBox.Width = this.Width - lblWidth;
                _filterBox.SetFilterDataType(t);
                _filterBox.OnCalendarShowHide += new EventHandler(_filterBox_OnCalendarShowHide);
                _filterBox.Location = new Point(lblWidth, 0);
                _filterBox.KeyDown += new KeyEventHandler(_filterBox_KeyDown);
                _filterBox.GotFocus += new EventHandler(_filterBox_GotFocus);
                _filterBox.Anchor = AnchorStyles.Right | AnchorStyles.Left | AnchorStyles.Top;
                this.Controls.Add(_filterBox);
                this.Controls.Add(_lblText);
                this.Height = _filterBox.Height;
            }

            void _filterBox_OnCalendarShowHide(object sender, EventArgs e)
            {
                this.Height = _filterBox.Height;
                // Tells the form to stack the boxes again after the height has changed.
                if (OnHeightChanged != null)
                    OnHeightChanged(this, new EventArgs());
            }

            public event EventHandler OnHeightChanged;

            void _filterBox_GotFocus(object sender, EventArgs e)
            {
                // Passes on the ColumnFilterBox itself, so the form knows which box a scan should
                // fill.
                if (OnFocus != null)
                    OnFocus(this);
            }

            void _filterBox_KeyDown(object sender, KeyEventArgs e)
            {
                // Raised with this ColumnFilterBox as the sender, not the inner FilterBox, so the
                // form can find the column in its pairs dictionary.
                if (KeyDown != null)
                    KeyDown(this, e);
            }

            public object FilterValue
            {
                get { return _filterBox.Value; }
                set
                {
                    _filterBox.Value = value;
                }
            }

            public FilterOperator Operator
            {
                get { return _filterBox.Operator; }
                set
                {
                    _filterBox.Operator = value;
                }
            }

            /// <summary>
            /// Hides Control.Text to set the label's text.
            /// </summary>
            public new string Text
            {
                get { return _lblText.Text; }
                set { _lblText.Text = value; }
            }

            public delegate void FilterBoxFocusHandler(ColumnFilterBox filterbox);
            public event FilterBoxFocusHandler OnFocus;
            public new event KeyEventHandler KeyDown;
        }
        /// <summary>
        /// Dialog with one ColumnFilterBox per column, stacked in a scrolling panel. pairs maps
        /// each box to its column, and edits are written straight into the column's FilterInfo.
        /// </summary>
        private class RowFilterForm : MessagingCEForm
        {
            private Rectangle _CallerBounds;
            private ColumnFilterBox ActiveFilterBox;
            private Dictionary<ColumnFilterBox, DataGridCustomColumnBase> pairs;
            private Panel panel;

            public RowFilterForm(DataGridCustomColumnBase[] VisibleColumns, Rectangle bounds)
                : base(Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                Initialize();
                // Keeps the dialog above other windows while it is open.
                this.TopMost = true;
                _CallerBounds = bounds;
                int row = 0;
                int i = 0;
                ColumnFilterBox filterbox;
                foreach (DataGridCustomColumnBase c in VisibleColumns)
                {
                    filterbox = new ColumnFilterBox(c.ColumnType);
                    pairs.Add(filterbox, c);
                    filterbox.TabIndex = i++;
                    filterbox.Location = new Point(0, row);
                    filterbox.Width = this.panel.Width;
                    filterbox.Anchor = AnchorStyles.Right | AnchorStyles.Left | AnchorStyles.Top;
                    // Sort and filter marks are trimmed from the header so that the label shows
                    // the plain caption.
                    filterbox.Text = c.HeaderText.Trim('*', '<', '>');
                    filterbox.FilterValue = c.FilterInfo._FilterValue;
                    // This default operator is written into the column's own FilterInfo, so it
                    // stays even when the dialog is closed without changes.
                    if (c.ColumnType == typeof(string) &&
                        c.FilterInfo._FilterValue == null)
                        c.FilterInfo._Operator = FilterBox.DefaultStringOperator;
                    filterbox.Operator = c.FilterInfo._Operator;
                    this.panel.Controls.Add(filterbox);
                    filterbox.KeyDown += new KeyEventHandler(fb_KeyDown);
                    filterbox.OnFocus += new ColumnFilterBox.FilterBoxFocusHandler(fb_OnFocus);
                    // Each box is placed directly below the previous one.
                    row = filterbox.Location.Y + filterbox.Height;
                    filterbox.OnHeightChanged += new EventHandler(fb_HeightChanged);
                }
            }

            void fb_HeightChanged(object sender, EventArgs e)
            {
                // Before the form is shown OnLoad does the sizing, so restacking runs only while
                // the form is visible.
                if (Visible)
                {
                    if (this.panel.Controls.Count > 1)
                    {
                        // Relies on the panel's control order matching the order the boxes were
                        // added.
                        for (int i = 1; i < this.panel.Controls.Count; i++)
                            this.panel.Controls[i].Location = new Point(0, this.panel.Controls[i - 1].Location.Y + this.panel.Controls[i - 1].Height);
                    }
                    ChangeSizePosition();
                }
            }

            private void Initialize()
            {
                // Lets the form's OnKeyDown see Escape before the focused box handles it.
                this.KeyPreview = true;
                this.panel = new Panel();
                this.panel.Dock = DockStyle.Top;
                this.panel.AutoScroll = true;
                this.Controls.Add(panel);
                this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                this.MaximizeBox = this.MinimizeBox = false;

                this.pairs = new Dictionary<ColumnFilterBox, DataGridCustomColumnBase>();

                this.Text = Message.GetMessage("Řádkový filtr");
                this.ControlBox = true;
            }

            private void fb_OnFocus(ColumnFilterBox filterbox)
            {
                ActiveFilterBox = filterbox;
            }
            private void fb_KeyDown(object sender, KeyEventArgs e)
            {
                ColumnFilterBox activeControl = (ColumnFilterBox)sender;

                // Enter moves focus to the next box and wraps from the last box to the first.
                if (e.KeyCode == Keys.Enter)
                    activeControl.Parent.SelectNextControl(activeControl, true, true, false, false);

                {
                    // Every key, Enter too, writes the box's current operator and value back to the
                    // column, so edits take effect live on the column filter and a value typed just
                    // before Enter counts.
                    DataGridCustomColumnBase column = pairs[activeControl];
                    column.FilterInfo._Operator = activeControl.Operator;
                    column.FilterInfo._FilterValue = activeControl.FilterValue;
                }
            }

            protected override void OnKeyDown(KeyEventArgs e)
            {
                base.OnKeyDown(e);
                // Closing here does not discard values already written into the columns; the
                // caller applies them after the dialog returns.
                if (e.KeyCode == Keys.Escape)
                {
                    e.Handled = true;
                    this.Close();
                }
            }

            protected override void OnLoad(EventArgs e)
            {
                // Sizing runs before the base load, so the form is shown with its final size and
                // position.
                ChangeSizePosition();
                base.OnLoad(e);
            }

            private void ChangeSizePosition()
            {
                // Height is the bottom of the last box and needs at least one box. When it exceeds
                // the caller's height, it becomes that height minus 30.
                int size = panel.Controls[panel.Controls.Count - 1].Location.Y + panel.Controls[panel.Controls.Count - 1].Height;
                if (size > _CallerBounds.Height)
                    size = _CallerBounds.Height - 30;
                // For a caller of 240 by 320 at (0,0) and boxes 400 high, the client size becomes
                // 216 by 290 and the form is centered on the caller, with its top never above 0.
                this.ClientSize = new Size((int)(_CallerBounds.Width * 0.9), size);
                int X1 = _CallerBounds.Width / 2 - this.Size.Width / 2 + _CallerBounds.Location.X;
                int Y1 = _CallerBounds.Height / 2 - this.Size.Height / 2 + _CallerBounds.Location.Y;
                if (Y1 < 0)
                    Y1 = 0;
                this.Location = new Point(X1, Y1);
            }

            /// <summary>
            /// A scanned barcode fills the last focused box, is stored as a key press would store
            /// it, and moves focus on; with no box focused yet, it fills the first box.
            /// </summary>
            public override void OnRetrieveMessage(string message)
            {
                // Turns the raw message into scanner event data that carries the barcode text.
                BarCodeScanner.BarCodeReaderEventArgs scanEvent = BarCodeScanner.BarCodeReaderEventArgs.DecodeScannerMessage(message);
                if (ActiveFilterBox == null)
                    ActiveFilterBox = (ColumnFilterBox)panel.Controls[0];
                ActiveFilterBox.FilterValue = scanEvent.BarCode.Trim();
                // Keys.None skips the Enter branch of fb_KeyDown, so only the write-back runs and
                // focus moves once, on the next line.
                fb_KeyDown(ActiveFilterBox, new KeyEventArgs(Keys.None));
                ActiveFilterBox.Parent.SelectNextControl(ActiveFilterBox, true, true, false, false);
            }
        }
    }
}
