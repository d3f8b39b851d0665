/*
 * Turns the XML reply to a browse request into a DataTable plus metadata about the browse, its
 * rows and its columns. ReadXml does all the work: it loads the text, reads the audit result from
 * the root, then takes the first browse element and fills BrowseInfo from its attributes, RowsInfo
 * from rowsInfo, a caption and visibility map from columnsInfo, and finally the table from
 * data/Datastore. Column captions depend on that map, so columnsInfo is read before the table's
 * columns are built. Until ReadXml runs, Table is an empty table and AuditLog and rowsInfo are
 * null. Parts missing from a later reply keep the values from an earlier call.
 */
using System;
using System.Xml;
using System.Data;
using System.Collections.Generic;
using System.Globalization;

namespace XmlCommunicator
{
    /// <summary>
    /// Odpověď systému na browse.
    /// </summary>
    public sealed class BrowseResponse
    {
        /// <summary>
        /// Stays null until a reply with a Datastore element is read; each such reply replaces it
        /// with a new table.
        /// </summary>
        private DataTable _datatable;
        /// <summary>
        /// Výsledek browse
        /// </summary>
        public DataTable Table
        {
            get
            {
                // Without a data element in the reply this returns a new empty table on every
                // call, not a shared one.
                if (_datatable == null)
                    return new DataTable();
                else
                    return _datatable;
            }
        }


        /// <summary>
        /// Set on every successful ReadXml call, from the document's root element.
        /// </summary>
        private XmlResult _AUDITLOG;
        public XmlResult AuditLog
        {
            get { return _AUDITLOG; }
        }

        /// <summary>
        /// Created once and updated in place, so an attribute missing from a reply keeps the value
        /// from an earlier call or the default.
        /// </summary>
        private BrowseInfo _Browse = new BrowseInfo();
        /// <summary>
        /// Informace o browsi
        /// </summary>
        public BrowseInfo Browse
        {
            get { return _Browse; }
        }

        /// <summary>
        /// Null unless the reply has a rowsInfo element, so callers of rowsInfo must allow for
        /// null.
        /// </summary>
        internal RowsInfo _rowsInfo;
        /// <summary>
        /// Informace o DataTable, kterou jsme dostali jako odpověď
        /// </summary>
        public RowsInfo rowsInfo
        {
            get { return _rowsInfo; }
        }


        /// <summary>
        /// Fills the fields from one reply in a single pass, in document order. Malformed XML makes
        /// LoadXml throw before any field is touched.
        /// </summary>
        public void ReadXml(string xmlIn)
        {
            XmlDocument doc = new XmlDocument();
            // A null resolver stops DTDs and external entities from being fetched while loading.
            doc.XmlResolver = null;
            doc.LoadXml(xmlIn);

            // The audit result is read from the root before any browse data, so it is set even
            // when the reply has no browse element.
            _AUDITLOG = new XmlResult(doc.DocumentElement);

            // GetElementsByTagName searches all descendants, not only direct children, so a browse
            // element nested deeper under the root also matches.
            XmlNodeList BrowseNodeList = doc.DocumentElement.GetElementsByTagName("browse");
            if (BrowseNodeList.Count > 0)
            {
                // Only the first browse element is read.
                XmlElement Browse = (XmlElement)BrowseNodeList[0];
                if (Browse.HasAttribute("id"))
                {
                    // Empty numeric attributes leave the default 0; values that are not numbers
                    // throw.
                    if (!string.IsNullOrEmpty(Browse.Attributes["id"].Value))
                        _Browse._ID = Convert.ToInt32(Browse.Attributes["id"].Value);
                }
                // Same rule as id: an empty value leaves the previous value, and a value that is
                // not a number throws.
                if (Browse.HasAttribute("folderId"))
                {
                    if (!string.IsNullOrEmpty(Browse.Attributes["folderId"].Value))
                        _Browse._Folder = Convert.ToInt32(Browse.Attributes["folderId"].Value);
                }
                // Same rule as id and folderId.
                if (Browse.HasAttribute("classId"))
                {
                    if (!string.IsNullOrEmpty(Browse.Attributes["classId"].Value))
                        _Browse._ClassNumber = Convert.ToInt32(Browse.Attributes["classId"].Value);
                }
                // Stored as given, even when empty.
                if (Browse.HasAttribute("name"))
                {
                    _Browse._Name = Browse.Attributes["name"].Value;
                }


                // Only the first rowsInfo below the browse element is read.
                XmlNodeList rowsInfo = Browse.GetElementsByTagName("rowsInfo");
                if (rowsInfo.Count > 0)
                {
                    // A fresh RowsInfo replaces any earlier one, so ranges from a previous reply
                    // are not carried over.
                    _rowsInfo = new RowsInfo();
                    XmlElement ri = (XmlElement)rowsInfo[0];
                    // Without totalIndexCount the row count stays 0.
                    if (ri.HasAttribute("totalIndexCount"))
                        _rowsInfo._totalCount = Convert.ToInt32(ri.Attributes["totalIndexCount"].Value);

                    XmlNodeList rowInfoIncidence = ri.GetElementsByTagName("rowInfoIncidence");
                    if (rowInfoIncidence.Count > 0)
                    {
                        XmlNodeList ranges = ((XmlElement)rowInfoIncidence[0]).GetElementsByTagName("ranges");
                        if (ranges.Count > 0)
                        {
                            // Ranges are added in document order; a range with lowerBound 1 and
                            // upperBound 50 becomes bounds 1 to 50.
                            XmlNodeList rangeList = ((XmlElement)ranges[0]).GetElementsByTagName("range");
                            foreach (XmlElement range in rangeList)
                            {
                                BrowseRetrievalBounds r = new BrowseRetrievalBounds();
                                // Each range needs both bounds; a missing attribute throws a
                                // NullReferenceException.
                                r.LowerBound = Convert.ToInt32(range.Attributes["lowerBound"].Value);
                                r.UpperBound = Convert.ToInt32(range.Attributes["upperBound"].Value);
                                _rowsInfo._Ranges.Add(r);
                            }
                        }
                    }
                }


                // Stays null when the reply has no columnsInfo element, and then every table
                // column gets a null caption.
                Dictionary<string, ColumnInfo> columns = null;
                XmlNodeList columnsInfo = Browse.GetElementsByTagName("columnsInfo");
                if (columnsInfo.Count > 0)
                {
                    columns = new Dictionary<string, ColumnInfo>();
                    XmlNodeList columnInfoList = ((XmlElement)columnsInfo[0]).GetElementsByTagName("column");
                    int i=0;
                    foreach (XmlElement column in columnInfoList)
                    {
                        // A column without a name, headerText or visible attribute throws a
                        // NullReferenceException here or two lines below.
                        string colName = column.Attributes["name"].Value;
                        ColumnInfo c = new ColumnInfo();
                        // Underscores become spaces, so a header text of Order_Date becomes Order
                        // Date.
                        c.HeaderText = column.Attributes["headerText"].Value.Replace('_', ' ');
                        // The first column is always treated as visible, whatever its visible
                        // attribute says.
                        c.Visible = (i == 0) || (column.Attributes["visible"].Value == "true"); 
                        // A duplicate column name throws from Dictionary.Add.
                        columns.Add(colName, c);
                        // Counts columns in document order; it is used only for the first-column
                        // rule.
                        i += 1;
                    }

                }


                // Reuses the browse list variable for the data element search, which is scoped to
                // the browse element.
                BrowseNodeList = Browse.GetElementsByTagName("data");
                if (BrowseNodeList.Count > 0)
                {
                    XmlNodeList dataStore = ((XmlElement)BrowseNodeList[0]).GetElementsByTagName("Datastore");
                    if (dataStore.Count > 0)
                    {
                        string Name = ((XmlElement)dataStore[0]).GetAttribute("TableName");

                        // The table is created before its definition is read, so a Datastore
                        // without a Definition still yields a table, one that has no columns.
                        _datatable = new DataTable(Name);

                        XmlNodeList Definition = ((XmlElement)dataStore[0]).GetElementsByTagName("Definition");
                        if (Definition.Count > 0)
                        {
                            XmlNodeList Columns = ((XmlElement)Definition[0]).GetElementsByTagName("Columns");
                            if (Columns.Count > 0)
                            {
                                XmlNodeList ColumnList = ((XmlElement)Columns[0]).GetElementsByTagName("Column");
                                foreach (XmlElement Column in ColumnList)
                                {
                                    // The name is matched against columnsInfo as written in the
                                    // reply, before any decoding.
                                    string colName = Column.GetAttribute("Name");
                                    string dataType = Column.GetAttribute("DataType");

                                    if (!string.IsNullOrEmpty(colName) && !string.IsNullOrEmpty(dataType))
                                    {
                                        // Column types come from the data type names in the
                                        // reply's definition.
                                        DataColumn c = new DataColumn(colName, XmlCommunicator.XmlDataTypeNameInverse(dataType));
                                        // Hidden or unlisted columns get a null caption, which
                                        // DataColumn reports as the column name.
                                        if (columns != null && columns.ContainsKey(colName) && columns[colName].Visible)
                                            c.Caption = columns[colName].HeaderText;
                                        else
                                            c.Caption = null;
                                        // A repeated column name makes DataColumnCollection.Add
                                        // throw a DuplicateNameException.
                                        _datatable.Columns.Add(c);
                                    }
                                    else
                                        throw new XmlCommunicator.UnsuccessfulXmlDataException("Chyba při zpracování výstupních parametrů XML zprávy.", "Definice columnu neobsahuje název nebo datový typ.", null);
                                }
                            }
                        }
                        

                        // Rows are read even when no columns were defined; each such row is then
                        // added with no values.
                        XmlNodeList DataRows = ((XmlElement)dataStore[0]).GetElementsByTagName("DataRows");
                        if (DataRows.Count > 0)
                        {
                            XmlNodeList Rows = ((XmlElement)DataRows[0]).GetElementsByTagName("DataRow");
                            foreach (XmlElement row in Rows)
                            {
                                // A DataRow with no attributes is still added, as a row of default
                                // values.
                                DataRow dr = _datatable.NewRow();
                                if (row.HasAttributes)
                                {
                                    foreach (DataColumn column in _datatable.Columns)
                                    {
                                        // A missing or empty attribute leaves the cell at its
                                        // default, DBNull unless the column says otherwise.
                                        if (row.HasAttribute(column.ColumnName))
                                        {
                                            // Row attributes are looked up by the still-encoded
                                            // column name, which is why decoding waits until after
                                            // this loop.
                                            string val = row.Attributes[column.ColumnName].Value;
                                            if (!string.IsNullOrEmpty(val))
                                                dr[column.ColumnName] = Convert.ChangeType(val, column.DataType, System.Globalization.CultureInfo.InvariantCulture);
                                        }
                                    }
                                }
                                // Rows keep the order they have in the reply.
                                _datatable.Rows.Add(dr);
                            }
                        }
                        // Names are decoded only after the rows are filled, because row attributes
                        // carry the encoded names.
                        foreach (DataColumn column in _datatable.Columns)
                        {
                            // XmlConvert.DecodeName turns escapes back into characters, so
                            // Order_x0020_Date becomes Order Date.
                            column.ColumnName = System.Xml.XmlConvert.DecodeName(column.ColumnName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Read-only to callers outside the assembly; only ReadXml writes its fields.
        /// </summary>
        public class BrowseInfo
        {
            internal int _ID;
            public int ID
            {
                get { return _ID; }
            }

            internal string _Name;
            public string Name
            {
                get { return _Name; }
            }

            internal int _Folder;
            public int Folder
            {
                get { return _Folder; }
            }

            internal int _ClassNumber;
            public int ClassNumber
            {
                get { return _ClassNumber; }
            }

        }

        /// <summary>
        /// RowCount comes from totalIndexCount, and Ranges from the range elements of
        /// rowInfoIncidence.
        /// </summary>
        public class RowsInfo
        {
            internal int _totalCount;
            public int RowCount
            {
                get { return _totalCount; }
            }


            /// <summary>
            /// The getter returns this same list, so callers can change the ranges that were read.
            /// </summary>
            internal List<BrowseRetrievalBounds> _Ranges = new List<BrowseRetrievalBounds>();
            public List<BrowseRetrievalBounds> Ranges
            {
                get { return _Ranges; }
            }
        }

        /// <summary>
        /// Holds one columnsInfo entry, keyed in the map by its name as written in the reply, and
        /// supplies the caption for the matching table column.
        /// </summary>
        private class ColumnInfo
        {
            public string HeaderText;
            public bool Visible;
        }
    }
}
