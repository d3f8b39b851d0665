using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Base;
using Message = Base.Message;
using Trace = Base.Trace;
using XmlCommunicator;

namespace WMS
{
	//********************************************
	/// <summary>
	/// Control třídy <code>Panel</code>, který obsahuje <code>AdvancedDataGrid</code>.
	/// Standardní zobrazení dat v jedné tabulce (gridu), s možností doplnění v
	/// záložce a zobrazení dat nesouvisejících s gridem v dalších stránkách.
	/// </summary>
	[DesignerCategory("Code")]
	public class GridPanel : Panel
	{
		private AdvancedDataGrid _Grid;
		private DataGridCell _EditCell;
		private string[] _EditColumnsS;
		private int[] _EditColumnsI;

		#region vlastni metody
		//--------------------------------------
		/// <summary>
		/// Proměnná reprezentující handler pro metodu <code>EditValueEvent</code> .
		/// </summary>
		public event EditValueEventHandler EditValueEvent;

		//--------------------------------------
		/// <summary>
		/// Atribut vrací hodnotu ID prvního vybraného řádku gridu a nebo NULL pokud
		/// není grid prázdný.
		/// </summary>
		public int CurrentValue
		{
			get { return _Grid.GetCurrentValue; }
		}

		//--------------------------------------
		/// <summary>
		/// Atribut vrací instanci objektu <code>AdvancedDataGrid</code> nacházející
		/// se v <code>GridPanel</code>. Tuto instanci lze použít pouze pro čtení dat
		/// nemelo by se do ní nijak zasahovat.
		/// </summary>
		public AdvancedDataGrid Grid
		{
			get { return _Grid; }
		}

		//--------------------------------------
		/// <summary>
		/// Nastavuje grid do režimu vyberu více řádků. Její atribut <code>
		/// RecordNumbersSelected</code> pak vrací jejich přehled.
		/// </summary>
		internal bool SelectMoreRows
		{
			set
			{
				_Grid.MultiSelect = value;
			}
			get
			{
				return _Grid.MultiSelect;
			}
		}

		//--------------------------------------
		/// <summary>
		/// Vrací přehled vybraných hodnot. Tuto metodu je nutné používat při použití
		/// atributu <code>SelectMoreRows</code>.
		/// </summary>
		public System.Collections.Generic.List<int> SelectedValues
		{
			get
			{
				return _Grid.RecordNumbersSelected;
			}
		}

		//--------------------------------------
		/// <summary>
		/// Vrací přehled ID aktuálních záznamů v zobrazeném gridu
		/// </summary>
		public System.Collections.ArrayList GetValues()
		{
			return _Grid.RecordNumbers();
		}

		//--------------------------------------
		/// <summary>
		/// Vrací počet řádků zobrazených v gridu
		/// </summary>
		public Int32 PocetRadku
		{
			get
			{
				Int32 poc = 0;
				if (_Grid.DView != null)
					poc = _Grid.DView.Count;
				return poc;
			}
		}

		// ************************* Editace v přehledu ****************************
		GTextBox _TbEdit = null;
		bool _InEditMode = false;
		bool _InUpdateMode = false;
		bool _ZapsatZmeny = false;
		XMLRunArgs _SelectArgs = null;
		// ********************* konec Editace v přehledu **************************

		//--------------------------------------
		/// <summary>
		/// Event handler na editaci hodnoty v gridu
		/// </summary>
		/// <param name="sender">Zdrojový objekt události</param>
		/// <param name="Grid">Grid editovaného sloupce</param>
		public delegate void EditValueEventHandler(object sender, AdvancedDataGrid Grid);
		#endregion //vlastni metody

		#region standardni metody
		//--------------------------------------
		/// <summary>
		/// Standadní konstruktor třídy <code>GridPanel</code>.
		/// </summary>
		public GridPanel()
		{
			// Grid je možné dynamicky vytvořit nebo využít z instance designer
			_Grid = new AdvancedDataGrid();			
			this.Controls.Add(_Grid);

			// Registrace událostí
			_Grid.DoubleClick += new EventHandler(_Grid_DoubleClick);
			_Grid.KeyDown += new KeyEventHandler(_Grid_KeyDown);
			_Grid.CurrentCellChanged += new EventHandler(_Grid_CurrentCellChanged);

			// Nastavení
			_Grid.AlternativeRowBackColor = Color.LemonChiffon;
		}

		//--------------------------------------
		/// <summary>
		/// Konstruktor třídy <code>GridPanel</code> s uložením názvu Panelu.
		/// </summary>
		/// <param name="nazev">Název Panelu</param>
		public GridPanel(string nazev) : this()
		{
			this.Text = nazev;
		}

		//-------------------------------------- 
		/// <summary>
		/// Konstruktor třídy <code>GridPanel</code> s načtením tabulky dat.
		/// </summary>
		/// <param name="table">Data načtená v <code>DataTable</code></param>
		public GridPanel(System.Data.DataTable table) : this()
		{			
			// Načtení dat do DataView
			if (_Grid.DView != null) _Grid.DView.Dispose();
			_Grid.DView = table.DefaultView;
		}

		public bool InEditMode
		{
			get { return _InEditMode; }
		}		

		private void _OK()
		{
			if (_Grid.CurrentRowIndex >= 0)
			{
				// The first column of the view holds the row ID; unparseable values give 0. The
				// value is currently not used further.
				int value = Others.ConvertToInt(_Grid.DView[_Grid.CurrentRowIndex][0], 0);
			}
		}

		// Události gridu
		private void _Grid_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Control && e.KeyCode == Keys.R)
				RefreshView();
			if (e.KeyCode == Keys.Enter)
				_OK();
		}

		private void _Grid_DoubleClick(object sender, EventArgs e)
		{
			// Double Click na Header
			if ((_Grid.HTI.Type == DataGrid.HitTestType.None) &&
				(_Grid.HTI.Column == -1) && (_Grid.HTI.Row == -1))
				RefreshView();
			
			// Double Click na Row
			if ((_Grid.HTI.Type == DataGrid.HitTestType.Cell) ||
				(_Grid.HTI.Type == DataGrid.HitTestType.RowHeader))
				_OK();		
		}
		//***********************************************
		/// <summary>
		/// Zápis změn z TextBoxu do sloupce do DataSource DataGridu
		/// </summary>
		private void _ZapisZmenyDoDataSource()
		{
			// Writing back from the text box only happens on Windows CE; other platforms edit in
			// the grid itself.
			if (Environment.OSVersion.Platform != PlatformID.WinCE)
				return;

			// Set only by Enter in the edit box; Down or moving to another cell drops the typed
			// text.
			if (!_ZapsatZmeny)
				return;

			DataGridCell currCell = _Grid.CurrentCell;
			DataView dw = (DataView)_Grid.DataSource;
			// DataTable column is ColumnNumber + 1, so the table is assumed to have one leading
			// column (row ID, read by _OK as index 0) not shown in the grid.
			dw.Table.Columns[_EditCell.ColumnNumber + 1].ReadOnly = false;
			// řádek editované buňky
			DataRow row = dw.Table.Rows[_EditCell.RowNumber];
			// An empty box stores DBNull instead of an empty string or zero.
			if (string.IsNullOrEmpty(_TbEdit.Text))
			{
				row[_EditCell.ColumnNumber + 1] = System.DBNull.Value;
			}
			else
				try
				{
					if (dw.Table.Columns[_EditCell.ColumnNumber + 1].DataType.Name == "Decimal")
					{
						row[_EditCell.ColumnNumber + 1] = Others.ConvertToDecimal(_TbEdit.Text);
					}
					else
						row[_EditCell.ColumnNumber + 1] = _TbEdit.Text;
				}
				catch (Exception e)
				{
					// A value that fails conversion is reported and the cell keeps its old
					// content; the grid is still refreshed and the event still fires.
					Globals.CatchEx(e, null, Message.GetMessage("Nesprávný formát vstupní hodnoty: {0}", new object[] { _TbEdit.Text }));
				}
			_Grid.DataSource = dw;
			_Grid.Refresh();
			_Grid.DView.AllowEdit = true;
			// Reassigning DataSource moves the current cell, so the saved cell is restored
			// afterwards.
			_Grid.CurrentCell = currCell;
			// Událost pro oznámení přehledu o nastaví hodnot
			if (EditValueEvent != null)
			{
				EditValueEvent(this, _Grid);
			}
		}
		//*****************************************************
		/// <summary>
		/// Pokud aktuální sloupec/řádek může editovat zobrazí Editor, jinak skryje
		/// </summary>
		private void _EditCellWinCE()
		{
			// Guards against re-entry: writing back and refreshing the grid raises
			// CurrentCellChanged again.
			if (_InUpdateMode)
				return;
			// zapíší data do dataview
			if (_InEditMode)
			{
				// Leaving the edited cell commits it (subject to _ZapsatZmeny) before the next
				// editable cell opens.
				if (!_Grid.CurrentCell.Equals(_EditCell))
				{
					_InUpdateMode = true;
					//---------------------------------------------
					_Grid.Visible = false;
					_ZapisZmenyDoDataSource();
					_Grid.Visible = true;
					//---------------------------------------------
					_InUpdateMode = false;
					// Schová TextBox
					_TbEdit.Visible = false;
					_InEditMode = false;
				}
			}

			// Calls _TbEdit members without a null check, so AddEdit must have been called before
			// editable columns are set on Windows CE.
			if (_IsEditCurrColumn())
			{
				_EditCell = _Grid.CurrentCell;
				// Naplnění TbEdit aktuální hodnotou
				_TbEdit.Text = _Grid[_EditCell.RowNumber, _EditCell.ColumnNumber].ToString();
				// Poindicí, kde bude TbEdit zobrazen
				Rectangle r =_Grid.GetCellBounds(_EditCell.RowNumber, _EditCell.ColumnNumber);
				_TbEdit.Left = r.Left;
				_TbEdit.Top = r.Top;
				// One extra pixel in width and height covers the cell's grid lines.
				_TbEdit.Width= r.Width+1;
				_TbEdit.Height = r.Height+1;
				// Zobrazí Tbedit
				_TbEdit.Visible = true;
				_TbEdit.BringToFront();
				_TbEdit.Focus();
				_InEditMode = true;
				_TbEdit.SelectionStart = _TbEdit.Text.Length;
				_TbEdit.SelectAll();
				// Vypne scrollbar aby se daly v textboxu používat šipky :(
				foreach (Control c in _Grid.Controls)
				{
					if ((c.GetType() == typeof(VScrollBar) || (c.GetType() == typeof(HScrollBar))))
					{
						((ScrollBar)c).Enabled = false;
					}
				}
			}
		}
		//*****************************************************
		/// <summary>
		/// Pokud aktuální sloupec/řádek může editovat změní focus, jinak ne
		/// </summary>
		private void _EditCellWinNT()
		{
			if (_IsEditCurrColumn())
			{
				_EditCell = _Grid.CurrentCell;
				//---------------------------------------
				// Na PC a PDA po kliknutí na název sloupce (vybrání) sloupce, se změní grid v 
				// ReadOnly režim. Nevím proč, protože v CurrentCellChanged se nacyklim, až je grid v ReadOnly
				DataView dw = (DataView)_Grid.DataSource;
				// Same +1 offset between grid column and table column as on write-back.
				dw.Table.Columns[_EditCell.ColumnNumber + 1].ReadOnly = false;
				_Grid.DView.AllowEdit = true;
				// Pomoc pro upozornění, který blok lze měnit
				_Grid.SelectionBackColor = Color.Red;
				//---------------------------------------
				// Událost pro oznámení přehledu o nastaví hodnot
				if (EditValueEvent != null)
				{
					EditValueEvent(this, _Grid);
				}
			}
			else
				_Grid.DView.AllowEdit = false;
		}
		//***********************************************************
		/// <summary>
		/// Event handler pro změnu aktiního řádku a sloupce
		/// </summary>		
		private void _Grid_CurrentCellChanged(object sender, System.EventArgs e)
		{
			if (Environment.OSVersion.Platform == PlatformID.WinCE)
				_EditCellWinCE();
			else
				_EditCellWinNT();
		}

		/// <summary>
		/// Refreshes data in the <code>GridPanel</code>`s Grid using in the <code>GridPanel.SelectArgs{get; set;}</code>. If <code>GridPanel.SelectArgs == null</code>, the Grid is empty and nothing is refreshed.
		/// </summary>
		public void RefreshView()
		{
            using (Trace.TraceScope traceScope = Others.Trace.CreateScope("RefreshView", this, Text))
			{
				try
				{
					if (SelectArgs != null)
					{
						XmlResult result;
						XML.RunFunction(SelectArgs, out result);
						if (result.OutputParams == null)
							Message.Error("Chyba datového zdroje přehledu.");
						else
						{
							// The old view is disposed only after the new data arrived; if the
							// result has no output table, the current data stay shown.
							if (_Grid.DView != null) _Grid.DView.Dispose();
							_Grid.DView = result.OutputParams.DefaultView;
							_Grid.Focus();
						}
					}
					// Runs even when SelectArgs is null, so the grid is reinitialized with its
					// current or empty view.
					_Grid.Reinitialize(false);
				}
				catch (Exception ex)
				{
					Globals.CatchEx(ex, traceScope);
					// Any failure during the load empties the grid instead of leaving partial
					// data.
					ClearView();
				}
			}			
		}

		//--------------------------------------
		/// <summary>
		/// Clears the <code>GridPanel</code>`s Grid.
		/// </summary>
		public void ClearView()
		{
			AdvancedDataGrid.SmazDataGrid(ref _Grid);
		}

		//--------------------------------------
		/// <summary>
		/// Předání focusu do gridu
		/// </summary>
		public void FocusToFirst()
		{
			_Grid.Focus();
		}

		//--------------------------------------
		/// <summary>
		/// Definice editovatelných sloupců dle nazvu.
		/// Názvy sloupců lez načíst z <code>FJTableInfo</code> nebo <code>FMTableInfo</code>.
		/// Pomocí <code>editColumns = vfmtInfo.EdiatbleFieldsNames;</code>
		/// </summary>
		/// <param name="editColumns">Pole názvu sloupců</param>
		public void EditedColumns(string[] editColumns)
		{
			_EditColumnsS = editColumns;
		}

		//--------------------------------------
		/// <summary>
		/// Definice editovatelných sloupců dle pozice vytvoření.		
		/// </summary>
		/// <param name="editColumns">Pole pozic sloupců</param>
		public void EditedColumns(int[] editColumns)
		{
			_EditColumnsI = editColumns;
		}

		#region Properties
		//------------------------------
		/// <summary>
		/// Argumenty pro spuštění funkce na výběr (spuštění metpody <code>RefreshView</code>)
		/// </summary>
		public XMLRunArgs SelectArgs
		{
			set
			{
				_SelectArgs = value;
			}
			get
			{
				return _SelectArgs;
			}
		}
		#endregion

		/// <summary>
		/// Kontroluje zda je <code>currCell</code> sloupec editovaný.
		/// </summary>
		/// <param name="currCell"></param>
		/// <returns></returns>
		private bool _IsEditCurrColumn(DataGridCell currCell)
		{
			DataView dw = (DataView)_Grid.DataSource;
			// Cells beyond the grid's displayed columns are never editable.
			if (currCell.ColumnNumber < _Grid.DataGridColumnsCount)
			{
				string ColName;
				int ColIndex;
				// *** Na některých platformách nelze používat Ordinal k detekci sloupce !
				ColIndex = currCell.ColumnNumber;
				ColName = _Grid.DataGridColumns[currCell.ColumnNumber].MappingName;
				if (_EditColumnsS != null &&
					(Array.IndexOf(_EditColumnsS, ColName) > -1))
					return true;

				if (_EditColumnsI != null &&
					(Array.IndexOf(_EditColumnsI, ColIndex) > -1))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Kontroluje zda je aktuální <code>currCell</code> sloupec editovaný.
		/// </summary>
		/// <returns></returns>
		private bool _IsEditCurrColumn()
		{
			return this._IsEditCurrColumn(_Grid.CurrentCell);
		}
		//*************************************************************
		/// <summary>
		/// Obsluha stisklých kláves pro editovaný TextBox
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _TbEdit_KeyDown(object sender, KeyEventArgs e)
		{
			// Up moves without saving; only Enter saves; all keys are marked handled so the grid
			// does not also act on them.
			_ZapsatZmeny = false;
			//---------------------------
			if (e.KeyCode == Keys.Up)
			{
				_PrevEditCell();
			}
			//---------------------------
			if ((e.KeyCode == Keys.Enter) || (e.KeyCode == Keys.Down))
			{
				_ZapsatZmeny = (e.KeyCode == Keys.Enter);
				this._ZapisZmenyDoDataSource();
				this._NextEditCell();
			}
			//---------------------------
			e.Handled = true;
		}
		//*****************************************************
		/// <summary>
		/// Převede focus na předchozí editovatelný řádek
		/// </summary>		
		private void _PrevEditCell()
		{
			DataGridCell currCell = _Grid.CurrentCell;
			DataView dw = (DataView)_Grid.DataSource;
			int item = currCell.RowNumber;
			int sub_item = currCell.ColumnNumber - 1;
			// From the first row the search wraps to the last row, from its last column.
			if (item <= 0)
			{// na první položku razi poslední
				item = dw.Table.Rows.Count - 1;
				sub_item = dw.Table.Columns.Count - 1;
			}
			//***************** nasledující editovatelný řádek
			for (int i = item; i >= 0; i--)
			{
				for (int j = sub_item; j >= 0; j--)
				{
					DataGridCell newCell = new DataGridCell(i, j);
					if (_IsEditCurrColumn(newCell))
					{
						_Grid.UnSelect(currCell.RowNumber);
						_Grid.CurrentRowIndex = newCell.RowNumber;
						_Grid.Select(newCell.RowNumber);
						_Grid.CurrentCell = newCell;
						return;
					}
				}
				//**** nasledující položka z předchozího řádku od poslední row
				sub_item = dw.Table.Columns.Count - 1;
			}
		}
		//*****************************************************
		/// <summary>
		/// Převede focus na další editovatelný řádek
		/// </summary>		
		private void _NextEditCell()
		{
			DataGridCell currCell = _Grid.CurrentCell;
			DataView dw = (DataView)_Grid.DataSource;
			//***************** nasledující editovatelný řádek
			int item = currCell.RowNumber;
			int sub_item = currCell.ColumnNumber + 1;
			// From the last row the search wraps to the first row, from its first column.
			if (item >=dw.Table.Rows.Count-1)
			{// na poslední položce razi první
				item = 0;
				sub_item = 0;
			}

			for (int i = item; i < dw.Table.Rows.Count; i++)
			{
				for (int j = sub_item; j < dw.Table.Columns.Count; j++)
				{
					DataGridCell newCell = new DataGridCell(i, j);
					if (_IsEditCurrColumn(newCell))
					{
						_Grid.UnSelect(currCell.RowNumber);
						_Grid.CurrentRowIndex = newCell.RowNumber;
						_Grid.Select(newCell.RowNumber);
						_Grid.CurrentCell = newCell;
						return;
					}
				}
				//**** nasledující položka z dalšího řádku od prvního sloupce
				sub_item = 0;
			}
		}

		/// <summary>
		/// Vytvoření tTextboxu pro editaci
		/// </summary>
		public void AddEdit()
		{
			_TbEdit = new GTextBox();
			_Grid.Controls.Add(_TbEdit);
			_TbEdit.KeyDown += new KeyEventHandler(_TbEdit_KeyDown);
			_TbEdit.LostFocus += new EventHandler(_TbEdit_LostFocus);
			_TbEdit.Font = Base.Others.ApplyFontScale(_TbEdit.Font);
		}

		private void _TbEdit_LostFocus(object sender, EventArgs e)
		{
			HideEditBox();
		}

		/// <summary>
		/// Skryje EditBox, v WinCE až lost focus.
		/// </summary>
		public void HideEditBox()
		{
			// Always resets both flags, so a lost focus while saving cannot leave the panel stuck
			// in update mode.
			_InUpdateMode = false;
			_InEditMode = false;
			if (_TbEdit != null)
			{
				_TbEdit.Visible = false;
				// Zapne zpět scrollbar
				foreach (Control c in _Grid.Controls)
				{
					if ((c.GetType() == typeof(VScrollBar) || (c.GetType() == typeof(HScrollBar))))
					{
						((ScrollBar)c).Enabled = true;
					}
				}
			}
		}
		/// <summary>
		/// Zobrazí ve spodní části panelu sadu tlačítek
		/// </summary>
		/// <param name="tlacitka">Tlačítka které chceme zobrazit</param>
		public void AddButtons(WmsButton[] tlacitka)
		{
			// Panel pro tlačítka pod přehledem
			ControlPanel panelButtons = new ControlPanel();
			panelButtons.SuspendLayout();
			// The button panel is added after the grid, so the docking order lets the buttons take
			// the bottom of the panel.
			this.Controls.Add(panelButtons);
			// zobrazí tlačítka dle jejich šířek a horní nebo dolni pozice
			panelButtons.AddControls(tlacitka);
			panelButtons.ResumeLayout(false);
		}
		#endregion
	}
}
