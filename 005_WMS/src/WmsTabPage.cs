using System;
using System.Windows.Forms;
using XmlCommunicator;

namespace WMS
{
	/// <summary>
	/// Záložka formulářů WMS: pořadí, podle kterého ji funkce obnovuje, a dotaz, který ji plní.
	/// </summary>
	[System.ComponentModel.DesignerCategory("Code")]
	public class WmsTabPage : TabPage
	{
		public int TabSelectIndex;
		public XMLRunArgs SelectArgs;

		public virtual void RefreshView() { throw new NotImplementedException(); }
		public virtual void ClearView() { throw new NotImplementedException(); }
		public virtual void FocusToFirst() { throw new NotImplementedException(); }
	}
}
