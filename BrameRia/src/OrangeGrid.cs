/*
 * Shows a browser definition as a read-only grid and reports user actions back through
 * SendDataEvent. The constructor copies the visible columns and all items into a string DataTable
 * and builds the context menu from the visible menu items. Reinitialize turns each table column
 * into a styled column using the definition's sort, alignment, width and background-colour
 * settings. The event carries the browser ID, a code and a parameter: 0 for Enter or a
 * double-click, 1001 with the column name for a header sort, or a menu item's ID. IsDisposing is
 * raised by a sort click or a menu choice and then blocks further header clicks and double-clicks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using Base;
using HorizontalAlignment = System.Windows.Forms.HorizontalAlignment;

// OrangeGrid je konkretni grid pouzity pro browsery.

namespace BrameRia
{
    class OrangeGrid : AdvancedDataGrid
    {
		/// <summary>
		/// Receives the browser ID, the exit code and an extra text parameter, which is the column
		/// name for a sort request and empty otherwise.
		/// </summary>
		public delegate void SendDataHandler(int id, int exitCode, string exitParam);
		public event SendDataHandler SendDataEvent = null;

		private TBrowser _BrowserDefinition;
		private List<TBrowserCol> _VisibleColumns;
		/// <summary>
		/// Set by a sort click or a context menu choice; once true, header clicks and double-clicks
		/// stop sending events.
		/// </summary>
		private bool IsDisposing;
		/// <summary>
		/// Makes the focused-row setup in OnPaint run only on the first paint.
		/// </summary>
		internal bool painted;

        /// <summary>
        /// The column named by the per-column setting wins, and the shared column is used only when
        /// that yields an empty string. The cell holds a decimal integer with red in the low byte,
        /// then green, then blue: "255" gives (255,0,0) and "65280" gives (0,255,0).
        /// </summary>
        public override Color NactiBarvuPodkladu(int row, string sysNameOfCol_BackgroundColor, string sloupecSysNameOfCol_BackgroundColor) {
            String bgColor = String.Empty;
            if (!String.IsNullOrEmpty(sloupecSysNameOfCol_BackgroundColor))
            {
                TBrowserCol col = this._BrowserDefinition.getColumnBySysName(sloupecSysNameOfCol_BackgroundColor);
                // The grid row is used directly as an index into Items, which matches because the
                // table rows were added in Items order.
                bgColor = this._BrowserDefinition.Items[row].getColumnData(col.getColumnIndex());
            }
            if (String.IsNullOrEmpty(bgColor))
            {
                if (!String.IsNullOrEmpty(sysNameOfCol_BackgroundColor))
                {
                    TBrowserCol col = this._BrowserDefinition.getColumnBySysName(sysNameOfCol_BackgroundColor);
                    bgColor = this._BrowserDefinition.Items[row].getColumnData(col.getColumnIndex());
                }
            }
            if (!String.IsNullOrEmpty(bgColor))
                return Color.FromArgb((Convert.ToInt32(bgColor) & 0xff), ((Convert.ToInt32(bgColor) & 0xff00) >> 8), ((Convert.ToInt32(bgColor) & 0xff0000) >> 16));
            return Color.Empty;
        }
        private void Context_item_Click(object sender, EventArgs e) {
            if (this.SendDataEvent != null) {
                ItemMenu cmi = (ItemMenu)sender;
                // Set before the event is raised, so the grid ignores header clicks and
                // double-clicks while the handler works.
                this.IsDisposing = true;
                this.SendDataEvent(this._BrowserDefinition.ID, cmi.ID, String.Empty);
            }
        }

        protected override void OnPaint(PaintEventArgs pea) {
            bool rowFocused = false;
            base.OnPaint(pea);
            // Runs once: moves the current cell to the focused item's row, or raises
            // CurrentCellChanged for the first row when nothing is focused and rows exist.
            if (!this.painted) {
				try {
					TBrowserItem focusedItem = this._BrowserDefinition.getFocusedItem();
                    if (focusedItem != null) {
                        int row = focusedItem.getRowIndex();
						this.CurrentCell = new DataGridCell(row, 0);
                        // Row 0 is where the current cell already starts, so the change
                        // notification is raised here explicitly.
                        if (row == 0)
                            this.OnCurrentCellChanged(new EventArgs());
                        rowFocused = true;
                    }
                    if (!rowFocused && this.DView.Table.Rows.Count > 0)
                        this.OnCurrentCellChanged(new EventArgs());
                } catch (Exception) { }
                this.painted = true;
            }
        }

        protected override void OnKeyDown(KeyEventArgs kea) {
            base.OnKeyDown(kea);
            // Enter sends code 0, the same code a double-click sends.
            if (kea.KeyCode == Keys.Return) {
                if (this.SendDataEvent != null)
                {
                    this.SendDataEvent(this._BrowserDefinition.ID, 0, String.Empty);
                }
            }
        }

        protected override void OnClick(EventArgs e) {
            // Acts only on a header hit for a column whose AllowSort was left on by Reinitialize.
            // HTI.Column indexes the single table style that Reinitialize installs.
            if (!this.IsDisposing &&
                this.HTI.Type == DataGrid.HitTestType.ColumnHeader && this.HTI.Column >= 0 && 
                ((AdvancedTextBoxColumn)this.TableStyles[0].GridColumnStyles[HTI.Column]).AllowSort) {
                   
                    this.IsDisposing = true;
                    AdvancedTextBoxColumn column = (AdvancedTextBoxColumn)this.TableStyles[0].GridColumnStyles[HTI.Column];
                    try {
                        if (this.SendDataEvent != null)
                            this.SendDataEvent(this._BrowserDefinition.ID, 1001, column.MappingName);
                    }
                    catch (SortException sex) {
                        // A SortException from the handler is shown to the user instead of
                        // propagating.
                        MessageForm.Open("Nepodařilo se setřídit data podle zadaného sloupečku", "Info", sex.Message);
                    }
            }
        }

		public OrangeGrid(TBrowser browser) : base(false)
		{
			this.IsDisposing = false;
			this.painted = false;
            this.HeaderBackColor = Color.Orange;
            this.SelectionBackColor = Color.YellowGreen;
            this.SelectionForeColor = Color.Black;
            // Font size and style come from the browser's text parameters, already converted to
            // points.
            this.Font = new Font(this.Font.Name, browser.TextX.TextSize, browser.TextX.Fstyle);
            this.ForeColor = browser.TextX.TextColor;
            this.AlternativeRowBackColor = Color.LemonChiffon;


                this._BrowserDefinition = browser;
                this._VisibleColumns = new List<TBrowserCol>();
				DataTable ZDataTable = new DataTable();
				this.Font = new Font(this.Font.Name, browser.TextX.TextSize, browser.TextX.Fstyle);
					// Only visible columns go into the table, keyed by Sysname with the display
					// name as caption, and all are typed as String.
					foreach (TBrowserCol col in this._BrowserDefinition.Columns)
					{
						if (col.Visible)
						{
							DataColumn DC = new DataColumn();
							DC.ColumnName = col.Sysname;
							DC.Caption = col.Nazev;
							DC.DataType = System.Type.GetType("System.String");
							this._VisibleColumns.Add(col);
							ZDataTable.Columns.Add(DC);
						}
					}
					// Each item gives one row, with each visible column filled from the item's
					// data at that column's index.
					foreach (TBrowserItem item in browser.Items)
					{
						DataRow Row = ZDataTable.NewRow();
						foreach (TBrowserCol col in this._VisibleColumns)
						{
							Row[col.Sysname] = item.getColumnData(col.getColumnIndex());
						}
						ZDataTable.Rows.Add(Row);
					}
					// Hidden menu items are skipped; each added entry keeps its ID for
					// Context_item_Click.
					foreach (TMenuItem m in this._BrowserDefinition.ContextMenu.Items)
					{
						if (m.Visible)
						{
							ItemMenu im = new ItemMenu();
							im.ID = m.ID;
							im.Enabled = m.Enabled;
							im.Checked = m.Checked;
							im.Text = m.Nazev;
							im.Click += new System.EventHandler(Context_item_Click);
							this.ContextMenu.MenuItems.Add(im);
						}
					}

                this.RowHeadersVisible = false;
				DView = ZDataTable.DefaultView;

				browser.setSharedAttributes(this);
		}

		/// <summary>
		/// Builds one column style per table column, finding its definition by Sysname, and
		/// replaces all table styles with this single style. A table with no columns leaves the
		/// styles unchanged, and an InvalidOperationException is swallowed.
		/// </summary>
		protected override void Reinitialize()
		{
			try
			{
				if (this.DView.Table.Columns.Count > 0)
				{
					this.DGColumns = new AdvancedTextBoxColumn[this.DView.Table.Columns.Count];
					System.Windows.Forms.DataGridTableStyle dataGridTableStyle = new System.Windows.Forms.DataGridTableStyle();
					dataGridTableStyle.MappingName = DView.Table.TableName;
					dataGridTableStyle.RowHeadersVisible = this.RowHeadersVisible;
					for (int i = 0; i < this.DView.Table.Columns.Count; i++)
					{
						TBrowserCol col = this._BrowserDefinition.getColumnBySysName(DView.Table.Columns[i].ColumnName);
						
						this.DGColumns[i] = new AdvancedTextBoxColumn(this.DView.Table.Columns[i].DataType);
						this.DGColumns[i].Owner = this;

						this.DGColumns[i].ReadOnly = true;
						this.DGColumns[i].MappingName = this.DView.Table.Columns[i].ColumnName;
						if (col.DatovyTyp == TypColumnData.Semafor)
						{
							this.DGColumns[i].JeSemafor = true;
						}
                        this.DGColumns[i].SysNameOfCol_BackgroundColor = col.SysNameOfCol_BackgroundColor;
                        this.DGColumns[i].SloupecSysNameOfCol_BackgroundColor = col.SloupecSysNameOfCol_BackgroundColor;
                        
                        DGColumns[i].AlternatingBackColor = this.AlternativeRowBackColor;
						// The header gets "<" for ascending, ">" for descending, and a column
						// marked Zakazano is made unsortable, which OnClick checks.
						switch (col.Sorting)
						{
							case TypTrideni.ASC:
								this.DGColumns[i].HeaderText = "<" + col.Nazev;
								break;
							case TypTrideni.DES:
								this.DGColumns[i].HeaderText = ">" + col.Nazev;
								break;
							case TypTrideni.Zakazano:
								this.DGColumns[i].HeaderText = col.Nazev;
								this.DGColumns[i].AllowSort = false;
								break;
							default:
								this.DGColumns[i].HeaderText = col.Nazev;
								break;
						}
						// Maps the WinForms alignment onto the Base enum; any other value leaves
						// the column's default.
						switch (col.Zarovnani)
						{
							case HorizontalAlignment.Right:
								this.DGColumns[i].Alignment = Base.HorizontalAlignment.Right;
								break;
							case HorizontalAlignment.Left:
								this.DGColumns[i].Alignment = Base.HorizontalAlignment.Left;
								break;
							case HorizontalAlignment.Center:
								this.DGColumns[i].Alignment = Base.HorizontalAlignment.Center;
								break;
						}
						this.DGColumns[i].Width = col.Sirka;
						dataGridTableStyle.GridColumnStyles.Add(DGColumns[i]);
					}
					this.TableStyles.Clear();
					this.TableStyles.Add(dataGridTableStyle);
					this.DView.Table.AcceptChanges();
				}
			}
			catch (System.InvalidOperationException) { }
		}

        protected override void OnDoubleClick(EventArgs e) {
            if (!IsDisposing) {
                base.OnDoubleClick(e);
                // Sends code 0 only when the definition enables double-click and the hit was on a
                // cell or row header.
                if (_BrowserDefinition.Doubleclick && this.SendDataEvent != null) {
                    if (this.HTI.Type == DataGrid.HitTestType.Cell || this.HTI.Type == DataGrid.HitTestType.RowHeader) {
                        this.SendDataEvent(this._BrowserDefinition.ID, 0, String.Empty);
                    }
                }
            }
        }
    }
}
