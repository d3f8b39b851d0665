using System;
using System.Windows.Forms;
using Base;

namespace WMS
{
	/// <summary>
	/// Tlačítko formulářů WMS.
	/// </summary>
	public class WmsButton : FastButton
	{
		public WmsButton(string text) : base(text) { }
	}
}
