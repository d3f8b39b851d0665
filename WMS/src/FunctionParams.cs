using System;
using System.Data;
using Base;

namespace WMS
{
	/// <summary>
	/// Parametry funkce WMS načtené ze serveru (dotaz parametry_funkce: funkce, nazev, poradi,
	/// hodnota). Načtené drží FSelect.ParametryFunkci, dokud funkce běží.
	/// </summary>
	public class FunctionParams
	{
		private DataTable _Parametry;

		public FunctionParams(int funkce)
		{
			if (!FSelect.ParametryFunkci.TryGetValue(funkce, out _Parametry))
			{
				Retrieve ret = new Retrieve("parametry_funkce");
				ret.AddParameter("funkce", funkce);
				_Parametry = ret.RetrieveDT();
				FSelect.ParametryFunkci[funkce] = _Parametry;
			}
		}

		/// <summary>
		/// Hodnota prvního parametru toho jména, jinak def
		/// </summary>
		public string GetStringValue(string name, string def)
		{
			return _Hodnota(name, -1, def);
		}

		/// <summary>
		/// Hodnota parametru toho jména s pořadím index, jinak def
		/// </summary>
		public string GetStringValue(string name, int index, string def)
		{
			return _Hodnota(name, index, def);
		}

		public int GetInt32Value(string name, int def)
		{
			string hodnota = _Hodnota(name, -1, null);
			return hodnota == null ? def : Others.ConvertToInt(hodnota, def);
		}

		private string _Hodnota(string name, int index, string def)
		{
			foreach (DataRow dr in _Parametry.Rows)
			{
				if (string.Equals(dr["nazev"].ToString(), name, StringComparison.OrdinalIgnoreCase) &&
					(index < 0 || Others.ConvertToInt(dr["poradi"], 0) == index) && !dr.IsNull("hodnota"))
					return dr["hodnota"].ToString();
			}
			return def;
		}
	}
}
