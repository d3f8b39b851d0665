using System;
using System.Data;

namespace WMS
{
	/// <summary>
	/// Uživatelská data dotazu (USERDATA): jeden řádek, sloupec za každý parametr.
	/// </summary>
	public class UserDataParams : DataTable
	{
		public UserDataParams(string tableName) : base(tableName)
		{
			Rows.Add(NewRow());
		}

		/// <summary>
		/// S číslem funkce WMS (funkceWMS)
		/// </summary>
		public UserDataParams(int funkce) : this("userdata")
		{
			AddParameter("funkceWMS", funkce);
		}

		/// <summary>
		/// S číslem funkce WMS a třídou dokladu (trida)
		/// </summary>
		public UserDataParams(int funkce, int trida) : this(funkce)
		{
			AddParameter(FFunction.PAR_TRIDA, trida);
		}

		/// <summary>
		/// Nastaví parametr; nový přidá jako sloupec s typem hodnoty.
		/// </summary>
		public void AddParameter(string name, object value)
		{
			if (!Columns.Contains(name))
				Columns.Add(name, value == null ? typeof(string) : value.GetType());
			Rows[0][name] = value ?? DBNull.Value;
		}
	}
}
