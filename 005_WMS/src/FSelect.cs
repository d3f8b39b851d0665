using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Base;

namespace WMS
{
	/// <summary>
	/// Výběr jednoho záznamu ze seznamu serveru (pojmenovaný dotaz).
	/// </summary>
	public class FSelect : FBase
	{
		public enum ButtonsEnum { OkStorno }

		public class ConfigXmlRunArgs
		{
			public UserDataParams UserDataParams;
		}

		public class Config
		{
			public string Name;
			public bool AlwaysShowDialog;
			public string Nadpis;
			public ButtonsEnum Buttons;
			public string Reference;
			public ConfigXmlRunArgs ConfigXmlRun = new ConfigXmlRunArgs();

			public Config(string name) { throw new NotImplementedException(); }
			public Config(string name, ButtonsEnum buttons, bool alwaysShowDialog, bool b) { throw new NotImplementedException(); }
			public Config(string name, ButtonsEnum buttons, bool alwaysShowDialog, bool b, string nadpis) { throw new NotImplementedException(); }
			public Config(string name, ButtonsEnum buttons, UserDataParams userData, bool alwaysShowDialog, bool b, string nadpis) { throw new NotImplementedException(); }
		}

		public static Dictionary<int, object> ParametryFunkci = new Dictionary<int, object>();

		public FSelect(Config config) { throw new NotImplementedException(); }
		public int GetIntValue { get { throw new NotImplementedException(); } }
		public DataRow SelectedRow { get { throw new NotImplementedException(); } }
	}
}
