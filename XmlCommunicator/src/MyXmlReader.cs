/*
 * Loads tabular data from XML that has an inline XSD schema followed by row elements. A
 * constructor first reads through the schema and builds a typed, empty DataTable from the child
 * elements of the xs:element named after the table. Read then continues from the same reader
 * position and fills Row from each following row element, so construction must come before Read.
 * ReadToDataTable runs this on an in-memory string and copies each row into a new table. Close
 * releases the reader and deletes the source file if one was given by url.
 */
using System;
using System.Data;
using System.Xml;
using System.IO;

namespace XmlCommunicator
{
	public class MyXmlReader 
	{
		
		private XmlTextReader _Xtr;
        private DataTable _DtStructure;
		/// <summary>
		/// The table name must match both the schema element name and the row element names. It is
		/// changed only by the constructor that takes a table name.
		/// </summary>
		private string _TableName = "Table1";
        private string _Url;
		/// <summary>
		/// Replaced by a new, detached row on each successful Read. It belongs to _DtStructure but
		/// is never added to it.
		/// </summary>
		public DataRow Row;


        public static DataTable ReadToDataTable(string xml, string TableName)
        {
            try
            {
                MyXmlReader xmlReader = new MyXmlReader(new XmlTextReader(new StringReader(xml)), TableName);
                // Because rows are never added to _DtStructure, Copy gives an empty table with the
                // same columns. ItemArray is used because Row belongs to a different table.
                DataTable dt = xmlReader._DtStructure.Copy();
                while (xmlReader.Read())
                {
                    dt.Rows.Add(xmlReader.Row.ItemArray); 
                }
                return dt;
            }
            catch (Exception ex) 
            {
                // Every failure, whether in parsing the schema or the rows, is rethrown as
                // UnsuccessfulXmlDataException with the inner exception attached.
                throw new XmlCommunicator.UnsuccessfulXmlDataException("Chyba při parsování výstupního XML.", ex.Message, ex);
            }
        }



        public MyXmlReader(string url) 
        {
            _Url = url;
            // This reader owns the file at url: Close deletes it, also when its schema cannot be read.
            try
            {
                _MyXmlReader(new XmlTextReader(url));
            }
            catch
            {
                Close();
                throw;
            }
        }

		/// <summary>
		/// Without a url, Close closes the reader but deletes no file.
		/// </summary>
		public MyXmlReader(XmlTextReader xtr)  
        {
            _MyXmlReader(xtr);
        }

        public MyXmlReader(XmlTextReader xtr, string tableName)
        {
            _TableName = tableName;
            _MyXmlReader(xtr);
        }

		/// <summary>
		/// A column's type comes from its type attribute or, failing that, from the base of a
		/// nested xs:restriction, which may also give a maxLength. Returning at &lt;/xs:schema&gt;
		/// leaves the reader just after the schema, where Read starts.
		/// </summary>
		public void _MyXmlReader(XmlTextReader xtr)
		{
            _Xtr = xtr;
            _Xtr.DtdProcessing = DtdProcessing.Ignore;
            _DtStructure = new DataTable(_TableName);

			while (_Xtr.Read())
				if (_Xtr.NodeType == XmlNodeType.Element && _Xtr.Name == "xs:element" ) 
				{
					_Xtr.MoveToAttribute("name");
					if (_Xtr.Value == _TableName)
					{
						while (_Xtr.Read()) 
						{	
						    // end tag of schema - end of schema
							if (_Xtr.NodeType == XmlNodeType.EndElement && _Xtr.Name == "xs:schema") 
								return;

							if (_Xtr.NodeType == XmlNodeType.Element && _Xtr.Name == "xs:element") 
							{
								string Name          = "";
								string TypeProperty  = "";
								string Length        = "";
								bool AllowDBNull     = false;

								_Xtr.MoveToAttribute("name");
								// XML names encode a space as _x0020_, so "Order_x0020_No" becomes
								// the column name "Order No".
								Name = _ConvertString(_Xtr.Value);
								
								// Nulls are allowed only when the attribute value is exactly
								// "True".
								_Xtr.MoveToAttribute("msprop:AllowDBNullFromDB");
								AllowDBNull = _Xtr.Value == "True";
																					
								if (_Xtr.MoveToAttribute("type")) 
								{
									TypeProperty = _Xtr.Value;
								} 
								else 
								{
									while (_Xtr.Read())
									{
										if (_Xtr.NodeType == XmlNodeType.Element && _Xtr.Name =="xs:restriction")	
										{
											_Xtr.MoveToAttribute("base");
											TypeProperty = _Xtr.Value;
											
											// Stops at the end of the simple type or at the first
											// maxLength, whichever comes first.
											while (_Xtr.Read())
												// read for max length of column, up to the end of its type
												if (_Xtr.NodeType == XmlNodeType.EndElement && _Xtr.Name == "xs:simpleType")
													break;
												else if (_Xtr.NodeType == XmlNodeType.Element && _Xtr.Name =="xs:maxLength") 
												{
													_Xtr.MoveToAttribute("value");
													Length = _Xtr.Value;
													break;
												}
											break;
										}
									}
								}
								switch (TypeProperty)
								{
									case "xs:string":
										_DtStructure.Columns.Add(Name, typeof(string));
										break;
									case "xs:decimal":
										_DtStructure.Columns.Add(Name, typeof(decimal));
										break;
									case "xs:int":
										_DtStructure.Columns.Add(Name, typeof(int));
										break;
									case "xs:dateTime":
										_DtStructure.Columns.Add(Name, typeof(DateTime));
										break;								
									// Any other XSD type, such as xs:boolean, falls back to a
									// string column.
									default :
										_DtStructure.Columns.Add(Name, typeof(string));
										break;								
								}
							
								if (Length.Length > 0)
									_DtStructure.Columns[Name].MaxLength = Convert.ToInt32(Length);
							
								_DtStructure.Columns[Name].AllowDBNull = AllowDBNull;
							}
						}
					}
				}
            // Reached only if the input ends without the early return at </xs:schema>.
            xtr.ResetState();
		}

		// evaluate value to the right column type (DateTime, ...)
		private object _GetValue(string name)
		{
			object value = _Xtr.Value;		
			if (_DtStructure.Columns[name].DataType == typeof(DateTime)) 
			{
				// DateTime.Parse uses the current culture.
				value = DateTime.Parse(value.ToString());
			} else 
			if (_DtStructure.Columns[name].DataType == typeof(string)) 
			{
				value = _ConvertString(value.ToString());
			} else 
			if (_DtStructure.Columns[name].DataType == typeof(decimal)) 
			{
				// Int columns receive the raw text, and the row does any conversion.
				value = _ConvertToDecimal(value, 0m);
			}
			return value;
		}

		private string _ConvertString(string s)
		{
			return s.Replace("_x0020_", " ");
		}

		// value is changed to decimal datatype otherwise returned default value
		private decimal _ConvertToDecimal(object source, decimal def)  
		{
			try 
			{
				// InvariantCulture is read-only, so it is cloned before the separator is changed.
				System.Globalization.CultureInfo cultureInfo = System.Globalization.CultureInfo.InvariantCulture.Clone() as System.Globalization.CultureInfo;
				cultureInfo.NumberFormat.NumberDecimalSeparator = ".";
				// Commas become dots before parsing. Example: "1,5" gives 1.5, while "1.234,5"
				// becomes "1.234.5", fails to parse and returns the default.
				return Convert.ToDecimal(source.ToString().Replace(",", "."), cultureInfo);
			} 
			catch 
			{
				return def;
			}
		}

		// read next row
		public bool Read()
		{
			while (_Xtr.Read())	
				if (_Xtr.NodeType == XmlNodeType.Element && _Xtr.Name == _TableName) 
				{
					string name = "";
					
					Row = _DtStructure.NewRow();								
						
					while (_Xtr.Read())
					{
						// read end tag of table
						if (_Xtr.Name == _TableName) 
						{
                            return true;
						}
						
						// name column
						if (_Xtr.NodeType == XmlNodeType.Element) 
						{
							name = _ConvertString(_Xtr.Name);
							
							// Each column element first gets DBNull or its type's zero value. An
							// empty element, which has no text node, keeps that value.
							if (_DtStructure.Columns[name].AllowDBNull) 
								Row[name] = DBNull.Value;
							else 
							{
								if (_DtStructure.Columns[name].DataType == typeof(string)) Row[name] = string.Empty;
								if (_DtStructure.Columns[name].DataType == typeof(int))    Row[name] = 0;
								if (_DtStructure.Columns[name].DataType == typeof(decimal)) Row[name] = 0m;
								if (_DtStructure.Columns[name].DataType == typeof(DateTime)) Row[name] = DateTime.MinValue;
							}
						}
						
						// value column
						if (_Xtr.NodeType == XmlNodeType.Text)		
						{	
							object Value = _GetValue(name);
							// Empty text leaves the value set when the element started.
							if (_Xtr.Value.Length > 0) Row[name] = Value;								
						}
					}
				}
            // Returns false at the end of input, leaving Row holding the last row read.
            return false;
		}

		/// <summary>
		/// The reader is closed before File.Delete, so the file is no longer held open when it is
		/// deleted.
		/// </summary>
		public void Close()
		{
			_Xtr.Close();
            _Xtr = null;

            if (!string.IsNullOrEmpty(_Url))
                File.Delete(_Url);


            _DtStructure.Dispose();
            _DtStructure = null;

            Row = null;
		}
	}
}
