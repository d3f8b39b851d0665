using System;
using System.Windows.Forms;

namespace WMS
{
	/// <summary>
	/// Vstupní pole formuláře WMS.
	/// </summary>
	public class RichBox : Panel
	{
	}
}
