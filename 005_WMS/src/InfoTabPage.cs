using System;
using System.Windows.Forms;

namespace WMS
{
	/// <summary>
	/// Informační záložka funkce s panelem tlačítek.
	/// </summary>
	[System.ComponentModel.DesignerCategory("Code")]
	public class InfoTabPage : WmsTabPage
	{
		public InfoTabPage(string name, int tabSelectIndex) { throw new NotImplementedException(); }
		public void AddButtons(params WmsButton[] buttons) { throw new NotImplementedException(); }
	}
}
