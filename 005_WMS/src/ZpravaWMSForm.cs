using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Base;

namespace WMS
{
	/// <summary>
	/// Zobrazení doručených zpráv WMS.
	/// </summary>
	public class ZpravaWMSForm : FBase
	{
		public ZpravaWMSForm(List<StavZpravy> zpravy) { throw new NotImplementedException(); }
	}
}
