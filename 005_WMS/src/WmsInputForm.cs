using System;
using System.Windows.Forms;
using Base;

namespace WMS
{
	/// <summary>
	/// Zadání jedné hodnoty.
	/// </summary>
	public class WmsInputForm : FBase
	{
		public WmsInputForm(string label, bool a, bool b) { throw new NotImplementedException(); }
		public string Value { get { throw new NotImplementedException(); } }
	}
}
