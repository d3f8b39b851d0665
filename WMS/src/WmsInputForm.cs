using System;
using System.Windows.Forms;
using Base;

namespace WMS
{
	/// <summary>
	/// Zadání jedné hodnoty: formulář InputForm knihovny Base bez výchozí hodnoty.
	/// </summary>
	public class WmsInputForm : InputForm
	{
		/// <param name="label">popis zadávané hodnoty</param>
		/// <param name="maskedText">skrýt zadávaný text (heslo)</param>
		/// <param name="multiline">víceřádkové pole (Enter pak hodnotu nepotvrzuje)</param>
		public WmsInputForm(string label, bool maskedText, bool multiline)
			: base(label, string.Empty)
		{
			MaskedText = maskedText;
			Multiline = multiline;
		}
	}
}
