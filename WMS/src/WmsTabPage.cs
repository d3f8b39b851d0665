using System;
using System.Windows.Forms;
using XmlCommunicator;

namespace WMS
{
	/// <summary>
	/// Záložka formulářů WMS: pořadí, podle kterého ji funkce obnovuje, a dotaz, který ji plní.
	/// Obnovení, vyčištění a zaměření dělají odvozené záložky, základ nedělá nic.
	/// </summary>
	[System.ComponentModel.DesignerCategory("Code")]
	public class WmsTabPage : TabPage
	{
		public int TabSelectIndex;
		public XMLRunArgs SelectArgs;

		public virtual void RefreshView() { }
		public virtual void ClearView() { }
		public virtual void FocusToFirst() { }
	}
}
