/*
 * A WmsTabPage that hosts one AdvancedDataGrid filling the page and exposes the grid's current
 * value, selected values, record numbers and row count. RefreshView runs SelectArgs through
 * XML.RunFunction and binds the returned table's DefaultView. Without SelectArgs, it only
 * reinitializes the grid, and on error it clears the grid. Pressing Enter, or double-clicking a
 * cell or row header, raises DoubleClickEnterKeyDownEvent with the first-column value of the
 * current row when that value is positive. Ctrl+R, or a double-click on an empty area, reloads the
 * view. Each AddButtons call adds another button panel.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using Base;
using Message = Base.Message;
using Trace = Base.Trace;
using XmlCommunicator;

#endregion

namespace WMS
{
    /// <summary>
    /// záložka hlavního okna funkcí typu F pro zobrazování přehledů z xml funkcí
    /// </summary>
    [System.ComponentModel.DesignerCategory("Code")]
    public class GridTabPage : WmsTabPage
    {
        AdvancedDataGrid _Grid;

        ///<summary>aktuální hodnota</summary>
        public int CurrentValue { get { return (_Grid.GetCurrentValue); } }

        /// <summary>
        /// Switches the grid between single-row and multi-row selection.
        /// </summary>
        internal bool SelectMoreRows { get { return _Grid.MultiSelect; } set { _Grid.MultiSelect = value; } }

        public List<int> SelectedValues { get { return (_Grid.RecordNumbersSelected); } }

        public ArrayList GetValues() { return (_Grid.RecordNumbers()); }

        ///<summary>počet záznamů v datagridu</summary>
        public int PocetRadku
        {
            get
            {
                int ret = 0;
                // A grid without a bound view reports 0 rows.
                if (_Grid.DView != null) ret = _Grid.DView.Count;
                return (ret);
            }
        }

        public GridTabPage() : base()
        {
            _Grid = new AdvancedDataGrid();
            _Grid.Dock = DockStyle.Fill;
            this.Controls.Add(_Grid);
            _Grid.DoubleClick += new EventHandler(_Grid_DoubleClick);
            _Grid.KeyDown += new KeyEventHandler(_Grid_KeyDown);
            _Grid.AlternativeRowBackColor = Color.LemonChiffon;
        }

        public GridTabPage(string nazev, int tabSelectIndex) : this()
        {
            this.Text = nazev;
            this.TabSelectIndex = tabSelectIndex;
        }

        /// <summary>
        /// vytvoří záložku, do datového zdroje uloží zadanou tabulku
        /// </summary>
        public GridTabPage(string nazev, DataTable table)
            : this()
        {
            this.Text = nazev;
            // The previous view is disposed before the given table's DefaultView is bound. A later
            // RefreshView with SelectArgs set replaces it.
            if (_Grid.DView != null) _Grid.DView.Dispose();
            _Grid.DView = table.DefaultView;
        }

        public delegate void DoubleClickEnterKeyDownEventHandler(GridTabPage sender, int value);
        /// <summary>
        /// Private backing event; the public event below only forwards subscriptions to it, so only
        /// _OK raises it.
        /// </summary>
        event DoubleClickEnterKeyDownEventHandler DCEKDEvent;
        /// <summary>
        /// event vhozený na ENTER a DOUBLECLICK
        /// </summary>
        public event DoubleClickEnterKeyDownEventHandler DoubleClickEnterKeyDownEvent
        {
            add
            {
                this.DCEKDEvent += value;
            }
            remove
            {
                this.DCEKDEvent -= value;
            }
        }

        /// <summary>
        /// Event generovaný ENTEREM a dvojklikem - standardní akce na datagridu
        /// </summary>
        void _OK()
        {
            //Magic MonkeyHelp (1) dost pochybný, ale funguje
            if (_Grid.CurrentRowIndex >= 0)
            {
                // The first column of the current row is taken as the record value, with 0 as the
                // fallback. For example, "15" raises the event with 15, while an empty or
                // non-numeric cell gives 0 and raises nothing.
                int val = Others.ConvertToInt(_Grid.DView[_Grid.CurrentRowIndex][0], 0);//pozice datafieldu eval.hodnota [a .TableMapping]
                if (val > 0 && DCEKDEvent != null)
                {
                    DCEKDEvent(this, val);
                }
            }
        }

        /// <summary>
        /// Ctrl+R a ENTER na datagridu
        /// </summary>
        void _Grid_KeyDown(object sender, KeyEventArgs e)
        {
            // The two checks are independent, so Ctrl+Enter also fires the Enter action.
            if (e.Control && e.KeyCode == Keys.R) RefreshView();
            if (e.KeyCode == Keys.Enter) _OK();
        }

        /// <summary>
        /// reakce na double click na datagrid
        /// DOUBLECLICK
        /// </summary>
        void _Grid_DoubleClick(object sender, EventArgs e)
        {
            // A double-click that hits no cell, column or row reloads the view instead of
            // selecting.
            if (_Grid.HTI.Type == DataGrid.HitTestType.None && _Grid.HTI.Column == -1 && _Grid.HTI.Row == -1) RefreshView();
            if (_Grid.HTI.Type == DataGrid.HitTestType.Cell || _Grid.HTI.Type == DataGrid.HitTestType.RowHeader) _OK();
        }

        public override void RefreshView()
        {
            using (Trace.TraceScope trcScope = Others.Trace.CreateScope("RefreshView", this, this.Text))
            {
                try
                {
                    // Without SelectArgs there is nothing to run, so the grid is only
                    // reinitialized.
                    if (SelectArgs != null)
                    {
                        XmlResult _result;
                        XML.RunFunction(SelectArgs, out _result);
                        // A call that returns no output table keeps the old view and shows an
                        // error.
                        if (_result.OutputParams == null)
                            Message.Error("Chyba datového zdroje přehledu.");
                        else
                        {
                            if (_Grid.DView != null) _Grid.DView.Dispose();
                            _Grid.DView = _result.OutputParams.DefaultView;
                            _Grid.Focus();
                        }
                    }
                    else _Grid.Reinitialize(false);
                }
                catch (Exception exc)
                {
                    // Any failure is logged with the trace scope and leaves the grid empty instead
                    // of showing stale data.
                    Globals.CatchEx(exc, trcScope);
                    ClearView();
                }
            }
        }

        /// <summary>
        /// vyčistí aktuální pohled
        /// </summary>
        public override void ClearView()
        {
            // The grid is passed by reference, so the helper may replace the _Grid field itself.
            AdvancedDataGrid.SmazDataGrid(ref _Grid);
        }

        /// <summary>
        /// zaměří se na tabulku
        /// </summary>
        public override void FocusToFirst()
        {
            _Grid.Focus();
        }

        public void AddButtons(params WmsButton[] tlacitka)
        {
            // Each call creates and adds a new panel, so repeated calls stack separate button
            // panels.
            ControlPanel panelButtons = new ControlPanel();
            panelButtons.SuspendLayout();
            Controls.Add(panelButtons);
            panelButtons.AddControls(tlacitka);
            panelButtons.ResumeLayout(false);
        }
    }
}
