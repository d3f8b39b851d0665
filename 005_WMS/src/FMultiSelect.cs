using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using Base;

namespace WMS
{
	/// <summary>
	/// Výběr více záznamů: nabídka vlevo, vybrané vpravo.
	/// </summary>
	public class FMultiSelect : FBase
	{
		public enum MoveDirection { Add, Remove }

		public class ConfigXmlRunArgs
		{
			public ArrayList Documents = new ArrayList();
			public UserDataParams UserDataParams;
		}

		public class FCreateConfig
		{
			public ConfigXmlRunArgs ConfigXmlRun = new ConfigXmlRunArgs();
			public FCreateConfig(FFunction.FunctionInfo fi, string paramName) { throw new NotImplementedException(); }
		}

		public struct ItemMovedArgs
		{
			public int Count;
			public bool MoveItem;
			public MoveDirection MoveDirection;
			public DataRow RowToMove;
			public FCreateConfig Config;
			public ICollection SourceItems;
		}

		public delegate void OnItemSelectedHandler(FMultiSelect sender, ref ItemMovedArgs e);
		public event OnItemSelectedHandler OnItemSelectBefore;
		public event OnItemSelectedHandler OnItemSelectAfter;

		public FMultiSelect(FCreateConfig config) { throw new NotImplementedException(); }
		public ArrayList GetDocuments() { throw new NotImplementedException(); }
		public void DeleteRowFilter() { throw new NotImplementedException(); }
		public void ProcessData(bool b) { throw new NotImplementedException(); }
		public int PocetRadku { get { throw new NotImplementedException(); } }
	}
}
