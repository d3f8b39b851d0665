/*
 * Extends DataTable with helpers that append a row and return its index, add typed columns, and
 * read or write single cells either from a DataRow or from a row index. Each index overload looks
 * up base.Rows[row] and forwards to the static DataRow version, so an index out of range throws
 * there. The static getters return the caller's default when the row is null, the column is absent
 * or the cell is DBNull, and they hand number and date conversion to Others.
 */
using System;
using System.Data;

namespace Base
{
	public class Datastore : DataTable
	{
		public Datastore() :base()
		{}

		/// <summary>
		/// Initializes a new instance of the System.Data.DataTable class with the specified
		/// table name.
		/// </summary>
		/// <param name="tableName">
		/// The name to give the table. If null is passed, the DataTable will be added to the
		/// DataSet and assigned a TableName of the form TableN, where N is an incremental number.
		/// </param>
		public Datastore(string tableName) : base(tableName)
		{}

		/// <summary>
		/// Add appends the row at the end, so on a table that already holds 3 rows this returns 3.
		/// </summary>
		public int NewRowGetIndex()
		{
			DataRow r = base.NewRow();
			base.Rows.Add(r);

            return base.Rows.IndexOf(r);
		}

		public DataColumn AddColumn(string colName, Type datatype)
		{
			DataColumn c = new DataColumn(colName, datatype);
			base.Columns.Add(c);
			return c;
		}

		#region Set

		/// <summary>
		/// A null row is skipped without error, but a column name the table lacks makes the DataRow
		/// indexer throw.
		/// </summary>
		public static void SetItem(DataRow row, string columnName, object value)
		{
			if (row != null)
			{ 
				row[columnName] = value;
			}
		}

		public void SetItem(int row, string columnName,object value)
		{
			SetItem(base.Rows[row], columnName,value);
		}

		#endregion

		#region Get

		public static DateTime GetItemDateTime(DataRow row, string columnName, DateTime defaultValue)
		{
			if (row != null && row.Table.Columns.Contains(columnName) && !row.IsNull(columnName))
			{
				// The cell is passed as its ToString text, so a typed DateTime cell is turned into
				// text and then parsed back.
				string v = GetItemString(row, columnName, string.Empty);
				try
				{
					return Others.ConvertToDateTime(v).Value;
				}
				catch
				{
					// Any exception raised while converting gives defaultValue instead.
					return defaultValue;
				}
			}
			return defaultValue;
		}


		public static string GetItemString(DataRow row, string columnName, string defaultValue)
		{ 
			if (row != null && row.Table.Columns.Contains(columnName) && !row.IsNull(columnName))
				return row[columnName].ToString();
			return defaultValue;
		}

		public static int GetItemInt32(DataRow row, string columnName, int defaultValue)
		{
			if (row != null && row.Table.Columns.Contains(columnName) && !row.IsNull(columnName))
				return Others.ConvertToInt(row[columnName], defaultValue);
			return defaultValue;
		}

		public static decimal GetItemDecimal(DataRow row, string columnName, decimal defaultValue)
		{
			if (row != null && row.Table.Columns.Contains(columnName) && !row.IsNull(columnName))
				return Others.ConvertToDecimal(row[columnName], defaultValue);
			return defaultValue;
		}

		public string GetItemString(int row, string columnName, string defaultValue)
		{
			return GetItemString(base.Rows[row], columnName, defaultValue);
		}

		public int GetItemInt32(int row, string columnName, int defaultValue)
		{
			return GetItemInt32(base.Rows[row], columnName, defaultValue);
		}

		public decimal GetItemDecimal(int row, string columnName, decimal defaultValue)
		{
			return GetItemDecimal(base.Rows[row], columnName, defaultValue);
		}

		#endregion
	}


}
