/*
 * Static helpers that build request messages as XML text and send them to an XmlConnector through
 * ProcessXml. The reply comes back as a string, a DataTable, an NInstance or an XmlResult. Each
 * query, retrieve or insert/update builds its own XmlDocument, so calls share no state.
 * XmlInsertUpdate turns failure texts in the reply into UnsuccessfulXmlDataException. The other
 * methods map CLR types to XML Schema type names and back and parse decimal and six-digit date
 * text.
 */
using System;
using System.Xml;
using System.Web;
using System.Data;
using System.Globalization;
using System.Data.SqlTypes;

namespace XmlCommunicator
{
    public class XmlCommunicator
    {
        public enum XmlQuerySelectTypes
        {
            /// <summary>
            /// RECORDS takes the implicit value 3. XmlQuerySelect sends the member name through
            /// ToString rather than the number, so renaming a member changes the request text.
            /// </summary>
            ADORECORDSET = 0,
            DATASET = 1,
            RECORDIDS = 2,
            RECORDS
        }

        private const string _XMLHeader = @"<?xml version=""1.0"" encoding=""UTF-8""?>";

        /// <summary>
        /// The clone is needed because InvariantCulture itself is read-only. Commas become dots, so
        /// "12,5" gives 12.5, but "1,234.5" becomes "1.234.5", fails and returns def. A null source
        /// also returns def through the catch.
        /// </summary>
        public static decimal ConvertToDecimal(object source, decimal def)
        {
            try
            {
                CultureInfo invC = (CultureInfo)CultureInfo.InvariantCulture.Clone();
                invC.NumberFormat.NumberDecimalSeparator = ".";
                return (Convert.ToDecimal(source.ToString().Replace(",", "."), invC));
            }
            catch
            {
                return def;
            }
        }

        /// <summary>
        /// Expects six digits: year, month, day. The year gets a "20" prefix, so "99" means 2099.
        /// Shorter input or an invalid month or day throws, since nothing is caught.
        /// </summary>
        public static DateTime ConvertToDateTime(string rrmmdd)
        {
            int r = Convert.ToInt32("20" + rrmmdd.Substring(0, 2));
            int m = Convert.ToInt32(rrmmdd.Substring(2, 2));
            int d = Convert.ToInt32(rrmmdd.Substring(4, 2));

            return new DateTime(r, m, d);
        }

        /// <summary>
        /// Maps XML Schema names back to CLR types; "_" matches the Char mapping in
        /// XmlDataTypeName. Any other name throws ArgumentException. SqlTypes come back only for
        /// hexBinary, which gives SqlBinary.
        /// </summary>
        public static Type XmlDataTypeNameInverse(string type)
        {
            switch (type)
            {
                case "_":
                    return typeof(System.Char);
                case "base64Binary":
                    return typeof(System.Byte[]);
                case "dateTime":
                    return typeof(System.DateTime);
                case "duration":
                    return typeof(System.TimeSpan);
                case "decimal":
                    return typeof(decimal);
                case "boolean":
                    return typeof(bool);
                case "float":
                    return typeof(float);
                case "double":
                    return typeof(double);
                case "byte":
                    return typeof(System.SByte);
                case "unsignedByte":
                    return typeof(System.Byte);
                case "short":
                    return typeof(short);
                case "int":
                    return typeof(int);
                case "long":
                    return typeof(long);
                case "unsignedShort":
                    return typeof(System.UInt16);
                case "unsignedInt":
                    return typeof(System.UInt32);
                case "unsignedLong":
                    return typeof(System.UInt64);
                case "anyURI":
                    return typeof(System.Uri);
                case "hexBinary":
                    return typeof(SqlBinary);
                case "string":
                    return typeof(string);
                case "anyType":
                    return typeof(object);
                default:
                    throw new ArgumentException(string.Format("Invalid type '{0}'", type), "type");
            }
        }

        /// <summary>
        /// The first matching branch wins. Several SqlTypes collapse to a base schema name; for
        /// example, SqlMoney gives "decimal", which the inverse turns into decimal. Types not
        /// listed, such as Guid, give string.Empty, which the inverse rejects.
        /// </summary>
        public static string XmlDataTypeName(Type type)
        {
            if (type == typeof(System.Char))
                return "_";
            else if (type == typeof(System.Byte[]) || type == typeof(System.Data.SqlTypes.SqlBytes))
                return "base64Binary";
            else if (type == typeof(System.DateTime) || type == typeof(System.Data.SqlTypes.SqlDateTime))
                return "dateTime";
            else if (type == typeof(System.TimeSpan))
                return "duration";
            else if (type == typeof(decimal) || type == typeof(System.Data.SqlTypes.SqlDecimal) || type == typeof(System.Data.SqlTypes.SqlMoney))
                return "decimal";
            else if (type == typeof(int))
                return "int";
            else if (type == typeof(bool) || type == typeof(System.Data.SqlTypes.SqlBoolean))
                return "boolean";
            else if (type == typeof(float) || type == typeof(System.Data.SqlTypes.SqlSingle))
                return "float";
            else if (type == typeof(double) || type == typeof(System.Data.SqlTypes.SqlDouble))
                return "double";
            else if (type == typeof(System.SByte) || type == typeof(System.Data.SqlTypes.SqlByte))
                return "byte";
            else if (type == typeof(System.Byte))
                return "unsignedByte";
            else if (type == typeof(short) || type == typeof(System.Data.SqlTypes.SqlInt16))
                return "short";
            else if (type == typeof(int) || type == typeof(System.Data.SqlTypes.SqlInt32))
                return "int";
            else if (type == typeof(long) || type == typeof(System.Data.SqlTypes.SqlInt64))
                return "long";
            else if (type == typeof(System.UInt16))
                return "unsignedShort";
            else if (type == typeof(System.UInt32))
                return "unsignedInt";
            else if (type == typeof(System.UInt64))
                return "unsignedLong";
            else if (type == typeof(System.Uri))
                return "anyURI";
            else if (type == typeof(System.Data.SqlTypes.SqlBinary))
                return "hexBinary";
            else if (type == typeof(string) || type == typeof(System.Data.SqlTypes.SqlGuid) || type == typeof(System.Data.SqlTypes.SqlString) || type == typeof(System.Data.SqlTypes.SqlChars))
                return "string";
            else if (type == typeof(object) || type == typeof(System.Data.SqlTypes.SqlXml))
                return "anyType";

            return string.Empty;
        }

        public static string XmlQuerySelect(XmlConnector c, int classId, XmlQuerySelectTypes type, string select)
        {
            XmlDocument xmlOut = new XmlDocument();
            // The element is never appended to the document, but OuterXml still serializes it.
            // SetAttribute escapes the select text. The reply is returned unparsed.
            XmlElement message = xmlOut.CreateElement("QUERYSELECT");
            message.SetAttribute("RESULTTYPE", type.ToString());
            message.SetAttribute("CLASSID", classId.ToString());
            message.SetAttribute("SELECT", select);

            return c.ProcessXml(message.OuterXml);
        }

        public static DataTable XmlQuerySelectDT(XmlConnector c, int classId, XmlQuerySelectTypes type, string select)
        {
            string xmlInStr = XmlQuerySelect(c, classId, type, select);
            // Reads the reply into a DataTable named Table1.
            var dtOut = MyXmlReader.ReadToDataTable(xmlInStr, "Table1");

            // Column names arrive XML-encoded; DecodeName restores them, so "A_x0020_B" becomes "A
            // B".
            foreach (DataColumn dc in dtOut.Columns)
                dc.ColumnName = XmlConvert.DecodeName(dc.ColumnName);

            return dtOut;
        }

        public static string XmlRetrieveXml(XmlConnector c, int classId, int folderId, int subjectId)
        {
            XmlDocument xmlOut = new XmlDocument();
            // A nonzero subjectId sends RETRIEVE wrapping a RECORD with CLASSID and SUBJECTID and
            // ignores folderId. Zero sends NEW with CLASSID and FOLDERID instead.
            if (subjectId != 0)
            {
                XmlElement message = xmlOut.CreateElement("RETRIEVE");
                xmlOut.AppendChild(message);

                XmlElement record = xmlOut.CreateElement("RECORD");
                record.SetAttribute("CLASSID", classId.ToString());
                record.SetAttribute("SUBJECTID", subjectId.ToString());
                xmlOut.DocumentElement.PrependChild(record);
            }
            else
            {
                XmlElement message = xmlOut.CreateElement("NEW");
                message.SetAttribute("CLASSID", classId.ToString());
                message.SetAttribute("FOLDERID", folderId.ToString());
                xmlOut.AppendChild(message);
            }

            return c.ProcessXml(xmlOut.OuterXml);
        }

        public static XmlResult XmlInsertUpdate(XmlConnector c, string xmlIn)
        {
            XmlDocument xmlOut = new XmlDocument();
            XmlElement message = xmlOut.CreateElement("INSERTUPDATE");
            // Parses xmlIn as a fragment, so malformed input throws XmlException before anything
            // is sent.
            message.InnerXml = xmlIn;
            xmlOut.AppendChild(message);
            string transactionOut = c.ProcessXml(xmlOut.OuterXml);
            XmlResult rs = new XmlResult(transactionOut);
            // pokud se nepovedl zapis
            if (rs.IsNotEmpty(rs.FailTextApp) || rs.IsNotEmpty(rs.FailTextAppDetail))
                throw new UnsuccessfulXmlDataException(rs.FailTextApp, rs.FailTextAppDetail, null);
            // pokud se nepovedl zapis
            if (rs.IsNotEmpty(rs.FailTextSys) || rs.IsNotEmpty(rs.FailTextSysDetail))
                throw new UnsuccessfulXmlDataException(rs.FailTextSys, rs.FailTextSysDetail, null);

            return rs;
        }

        public static NInstance XmlRetrieve(XmlConnector c, int classId, int folderId, int subjectId)
        {
            string xmlInStr = XmlCommunicator.XmlRetrieveXml(c, classId, folderId, subjectId);
            NInstance newObject = new NInstance();
            // FillInstance needs a RECORD element below the reply's root; when subjectId is 0, the
            // NEW reply is parsed the same way.
            newObject.FillInstance(xmlInStr);

            return newObject;
        }

        public class UnsuccessfulXmlDataException : System.ApplicationException
        {
            public string Text;
            public string Detail;

            /// <summary>
            /// The exception message puts the text into a fixed Czech template. Detail is kept only
            /// in its field, not in the message.
            /// </summary>
            public UnsuccessfulXmlDataException(string text, string detail, Exception innerException)
                : base(string.Format("Chyba zpracování XML zprávy: {0}", text), innerException)
            {
                Text = text;
                Detail = detail;
            }
        }

    }
}
