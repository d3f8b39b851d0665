using System;
using System.Windows.Forms;
using Base;

namespace WMS
{
	/// <summary>
	/// Výběr masky pro generování výrobních čísel podle vzoru.
	/// </summary>
	public class FMaskSelectVC : FBase
	{
		public FMaskSelectVC(string vzor) { throw new NotImplementedException(); }
		public string Mask { get { throw new NotImplementedException(); } }
	}
}
