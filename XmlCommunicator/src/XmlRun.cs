/*
 * Builds a RUN request for a function on a class, with the constructor filled from XMLRunArgs.
 * WriteMessageAttributes writes the identifying attributes, one attribute per entry in Params, a
 * USERDATA block that serializes each non-empty DataTable with its column definitions and rows,
 * and a storedParams block of Records. The writer accepts attributes only before the first child
 * element, so any new attribute must be written above the USERDATA block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;

namespace XmlCommunicator
{
    public sealed class XmlRun : XmlRequest
    {
        public XmlRun()
        {
            _Userdata = new List<DataTable>();
        }

        /// <summary>
        /// args.UserData, args.SubjectID and args.Records are read without null checks. Records
        /// built from SubjectID come first, each with args.ClassID, followed by args.Records in
        /// their given order.
        /// </summary>
        public XmlRun(XMLRunArgs args):this()
        {
            _ClassID = args.ClassID;
            _FolderID = args.FolderID;
            _FunctionID = args.FunctionID;
            _FunctionName = args.FunctionName;
            _Params = args.Parametry;
            _StoredParams = args.StoredParams;
            if (args.UserData.Count > 0)
                _Userdata.AddRange(args.UserData);
            foreach (int id in args.SubjectID)
	        {
                this.Records.Add(new Record(args.ClassID, id));
	        }            
            if (args.Records.Count > 0)
                Records.AddRange(args.Records);
        }

        private int _ClassID;

        private List<DataTable> _Userdata;
        public List<DataTable> USERDATA
        {
            get { return _Userdata; }
            set { _Userdata = value; }
        }

        private string _FunctionName;
        private int _FunctionID;
        public string FunctionName
        {
            get { return _FunctionName; }
            set { _FunctionName = value; }
        }

        private List<Record> _StoredParams = new List<Record>();
        public List<Record> StoredParams
        {
            get { return _StoredParams; }
            set { _StoredParams = value; }
        }

        private Dictionary<string, object> _Params = new Dictionary<string, object>();
        public Dictionary<string, object> Params
        {
            get { return _Params; }
            set { _Params = value; }
        }
                
        private int _FolderID;
        public int FolderID
        {
            get { return _FolderID; }
            set { _FolderID = value; }
        }

        public int FunctionID { get => _FunctionID; set => _FunctionID = value; }

        public int ClassID { get => _ClassID; set => _ClassID = value; }

        /// <summary>
        /// CLASSID is always written, even as 0. Folder and function IDs are written only when
        /// positive, and the function name only when non-empty.
        /// </summary>
        internal override void WriteMessageAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("CLASSID", _ClassID.ToString());

            if (_FolderID > 0)
                writer.WriteAttributeString("FOLDERID", _FolderID.ToString());
            if (_FunctionID > 0)
                writer.WriteAttributeString("FUNCTIONID", _FunctionID.ToString());
            if (!string.IsNullOrEmpty(_FunctionName))
                writer.WriteAttributeString("FUNCTIONNAME", _FunctionName);
            string val;

            // Each key becomes an attribute name, so it must be a valid XML name, and each value
            // must be non-null for ToString. Only decimal values get commas swapped for dots, so
            // 1,5 under a comma-decimal culture becomes 1.5; other numeric types keep the
            // culture's formatting.
            if (_Params.Count > 0)
            {
                foreach (string key in this.Params.Keys)
                {
                    val = _Params[key].ToString();
                    if (_Params[key].GetType() == typeof(decimal))
                        val = val.Replace(",", ".");
                    writer.WriteAttributeString(key, val);
                }
            }

            // The USERDATA and Datastores wrappers are written whenever the list is non-empty.
            // That holds even if every table is null or has no rows and so produces no Datastore.
            if (_Userdata.Count > 0)
            {
                writer.WriteStartElement("USERDATA");
                writer.WriteStartElement("Datastores");
                foreach (var dt in _Userdata)
                {
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        writer.WriteStartElement("Datastore");
                        writer.WriteAttributeString("TableName", dt.TableName);
                        writer.WriteStartElement("Definition");
                        writer.WriteStartElement("Columns");

                        // Writes one Column per DataColumn, with its name and a type name from
                        // XmlCommunicator.XmlDataTypeName.
                        foreach (DataColumn col in dt.Columns)
                        {
                            writer.WriteStartElement("Column");
                            writer.WriteAttributeString("Name", col.ColumnName);
                            writer.WriteAttributeString("DataType", XmlCommunicator.XmlDataTypeName(col.DataType));
                            writer.WriteEndElement();
                        }

                        // These two calls close Columns and then Definition before DataRows opens.
                        writer.WriteFullEndElement();
                        writer.WriteFullEndElement();
                        writer.WriteStartElement("DataRows");
                        foreach (DataRow dr in dt.Rows)
                        {
                            writer.WriteStartElement("DataRow");
                            foreach (DataColumn c in dr.Table.Columns)
                            {
                                // Null cells produce no element, so a missing column element
                                // inside a DataRow stands for null.
                                if (dr.IsNull(c.ColumnName)) continue;
                                // Columns typed object are checked by the runtime type of each
                                // value, so cells in one such column can be formatted differently.
                                if (c.DataType == typeof(DateTime) || (c.DataType == typeof(object) && dr[c.ColumnName].GetType() == typeof(DateTime)))
                                {
                                    // Dates use the fixed pattern yyyy-MM-dd HH:mm:ss, which drops
                                    // fractions of a second.
                                    val = ((DateTime)dr[c.ColumnName]).ToString("yyyy-MM-dd HH:mm:ss");
                                }
                                else if (c.DataType == typeof(decimal) || (c.DataType == typeof(object) && dr[c.ColumnName].GetType() == typeof(decimal)))
                                {
                                    // The decimal separator is normalized to a dot, so 12,75
                                    // becomes 12.75.
                                    val = ((decimal)dr[c.ColumnName]).ToString().Replace(",", ".");
                                }
                                else if (c.DataType == typeof(System.Data.SqlTypes.SqlDateTime))
                                {
                                    val = ((System.Data.SqlTypes.SqlDateTime)dr[c.ColumnName]).Value.ToString("yyyy-MM-dd HH:mm:ss");
                                }
                                else if (c.DataType == typeof(System.Data.SqlTypes.SqlDecimal))
                                {
                                    val = ((System.Data.SqlTypes.SqlDecimal)dr[c.ColumnName]).Value.ToString().Replace(",", ".");
                                }
                                else if (c.DataType == typeof(byte[]))
                                {
                                    // Binary values become Base64 text.
                                    val = Convert.ToBase64String((byte[])dr[c.ColumnName]);
                                }
                                else
                                {
                                    val = dr[c.ColumnName].ToString();
                                }
                                // The column name is used as the element name, so it must be a
                                // valid XML name.
                                writer.WriteStartElement(c.ColumnName);
                                writer.WriteString(CleanInvalidXmlChars(val));
                                writer.WriteFullEndElement();
                            }
                            writer.WriteFullEndElement();
                        }
                        // Closes DataRows, then Datastore.
                        writer.WriteFullEndElement();
                        writer.WriteFullEndElement();
                    }
                }
                writer.WriteFullEndElement();
                writer.WriteFullEndElement();

            }
            // Each stored parameter is a full Record inside storedParams. The block is left out
            // when the list is null or empty.
            if(_StoredParams != null && _StoredParams.Count > 0)
            {
                writer.WriteStartElement("storedParams");
                foreach (Record r in this._StoredParams)
	                {
                        r.WriteRecord(writer);
	                }
                writer.WriteFullEndElement();
            }

        }

        internal override string MessageName()
        {
            return "RUN";
        }
    }
}
