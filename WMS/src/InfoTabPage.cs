/*
 * Shows the output table of a server function as read-only text filling the tab, one "caption:
 * value" line per column and a blank line after each row, with an optional button panel created on
 * first use.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Base;
using XmlCommunicator;

namespace WMS
{
	/// <summary>
	/// Informační záložka funkce s panelem tlačítek: ukazuje výsledek SelectArgs jako řádky
	/// "sloupec: hodnota".
	/// </summary>
	[System.ComponentModel.DesignerCategory("Code")]
	public class InfoTabPage : WmsTabPage
	{
		private TextBox _TextBox;
		private ControlPanel _PanelTlacitek;

		public InfoTabPage(string name, int tabSelectIndex)
		{
			Text = name;
			TabSelectIndex = tabSelectIndex;
			_TextBox = new TextBox();
			_TextBox.Multiline = true;
			_TextBox.ReadOnly = true;
			_TextBox.ScrollBars = ScrollBars.Both;
			_TextBox.BorderStyle = BorderStyle.None;
			_TextBox.BackColor = System.Drawing.SystemColors.Control;
			_TextBox.Dock = DockStyle.Fill;
			Controls.Add(_TextBox);
		}

		/// <summary>
		/// The panel is created only on the first call; later calls append their buttons to the
		/// same panel.
		/// </summary>
		public void AddButtons(params WmsButton[] buttons)
		{
			if (_PanelTlacitek == null)
			{
				_PanelTlacitek = new ControlPanel();
				Controls.Add(_PanelTlacitek);
			}
			_PanelTlacitek.AddControls(buttons);
		}

		public override void RefreshView()
		{
			using (Base.Trace.TraceScope ts = Others.Trace.CreateScope("RefreshView", this, this.Text))
			{
				try
				{
					// Without SelectArgs the view keeps whatever text it had.
					if (SelectArgs == null) return;
					XmlResult result;
					StringBuilder sb = new StringBuilder();
					// If RunFunction fails, it has already shown the error and the empty builder
					// clears the text.
					if (XML.RunFunction(SelectArgs, out result) && result.OutputParams != null)
					{
						foreach (DataRow dr in result.OutputParams.Rows)
						{
							foreach (DataColumn col in result.OutputParams.Columns)
								sb.Append(col.Caption + ":\t" + dr[col].ToString() + "\r\n");
							sb.Append("\r\n");
						}
					}
					_TextBox.Text = sb.ToString();
				}
				catch (Exception ex)
				{
					// A failure is reported and the text is emptied, so no stale output stays
					// visible.
					Globals.CatchEx(ex, ts);
					ClearView();
				}
			}
		}

		public override void ClearView()
		{
			_TextBox.Text = string.Empty;
		}

		public override void FocusToFirst()
		{
			// Focus goes to the first button when there is a panel, otherwise to the text.
			if (_PanelTlacitek != null) _PanelTlacitek.FocusToFirst();
			else _TextBox.Focus();
		}
	}
}
