using System;
using System.Data;

namespace WMS
{
	/// <summary>
	/// Uživatelská data dotazu (USERDATA): jeden řádek, sloupec za každý parametr.
	/// </summary>
	public class UserDataParams : DataTable
	{
		public UserDataParams(string tableName) { throw new NotImplementedException(); }
		public UserDataParams(int funkce) { throw new NotImplementedException(); }
		public UserDataParams(int funkce, int trida) { throw new NotImplementedException(); }
		public void AddParameter(string name, object value) { throw new NotImplementedException(); }
	}
}
