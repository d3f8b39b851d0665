/*
 * Holds one record as DataTables and converts it to and from XML made of RECORD, RELATION, SLAVES
 * and SLAVE elements. The tables are a single-row Master of record attributes, an Entries table of
 * child rows, and two relation tables. FillInstance parses the XML through FillMaster and
 * FillEntries, which create the tables on demand, add a column for each new attribute name and
 * store relation rows tagged with subject and entry numbers. CreateXml walks the same tables back
 * out, escapes every value through _escapeAttr and groups adjacent relation rows into RELATION
 * elements. The typed properties and AddAttribute all use row 0 of Master, so Master must exist
 * and hold a row first.
 */
using System;
using System.Data;
using System.Security;
using System.Xml;

public class NInstance
{
    #region VLASTNOSTI

    /// <summary>
    /// Kept to one row: _FillXMLAttributes clears this table, matched by its name "Master", before
    /// adding the parsed row.
    /// </summary>
    public DataTableMst Master;
    /// <summary>
    /// Declared as DataTable but filled with a DataTableEnt by FillEntries, one row per SLAVE
    /// element.
    /// </summary>
    public DataTable Entries;
    /// <summary>
    /// Each relation row is tagged with cislo_subjektu and cislo_objektu; CreateXml filters
    /// EntriesRelations by cislo_objektu to find each entry's relations.
    /// </summary>
    public DataTableRel MasterRelations;
    public DataTableRel EntriesRelations;

    #endregion

    #region DATATABLES

    /// <summary>
    /// Starts with eight fixed columns; AddAttribute and parsing can append more, and GetAtString
    /// writes all of them.
    /// </summary>
    public class DataTableMst : DataTable
    {
        public DataTableMst(string tableName)
        {
            this.TableName = tableName;
            this.Columns.Add("CLASSID", typeof(int));
            this.Columns.Add("CLASSNAME", typeof(string));
            this.Columns.Add("FOLDERID", typeof(int));
            this.Columns.Add("FOLDERNAME", typeof(string));
            this.Columns.Add("SUBJECTID", typeof(int));
            this.Columns.Add("GUNID", typeof(string));
            this.Columns.Add("REFERENCE", typeof(string));
            this.Columns.Add("NAME", typeof(string));
        }

        /// <summary>
        /// Reads row 0 only and throws if Master has no rows. It writes one name="value" pair per
        /// column in column order, each followed by a space, so a NAME of a&amp;b becomes
        /// NAME="a&amp;amp;b".
        /// </summary>
        public string GetAtString()
        {
            string s = "";
            for (int i = 0; i < Columns.Count; i++)
                s = string.Concat(s, Columns[i].ColumnName, "=\"", _escapeAttr(Rows[0][i]), "\" ");

            return s;
        }

    }

    /// <summary>
    /// ENTRYID is the key that links an entry to its relation rows through their cislo_objektu
    /// column.
    /// </summary>
    public class DataTableEnt : DataTable
    {
        public DataTableEnt(string tableName)
        {
            this.TableName = tableName;
            this.Columns.Add("ROW", typeof(int));
            this.Columns.Add("ENTRYID", typeof(int));
        }

        /// <summary>
        /// Same attribute format as the master version, but for the given row, which must exist.
        /// </summary>
        public string GetAtString(int row)
        {
            string s = "";
            for (int i = 0; i < Columns.Count; i++)
                s = string.Concat(s, Columns[i].ColumnName, "=\"", _escapeAttr(Rows[row][i]), "\" ");

            return s;
        }
    }

    /// <summary>
    /// Each row merges one RELATION element's attributes with one nested RECORD's attributes, plus
    /// the two numbers set by _FillXMLRelation. Parsed attribute names must match these columns,
    /// because rows are filled by column name.
    /// </summary>
    public class DataTableRel : DataTable
    {
        public DataTableRel(string tableName)
        {
            this.TableName = tableName;
            this.Columns.Add("RELID", typeof(int));
            this.Columns.Add("ORIENTATION", typeof(string));
            this.Columns.Add("RELNAME", typeof(string));
            this.Columns.Add("TRANSFORMATION", typeof(string));
            this.Columns.Add("cislo_subjektu", typeof(int));
            this.Columns.Add("cislo_objektu", typeof(int));
            this.Columns.Add("CLASSID", typeof(int));
            this.Columns.Add("CLASSNAME", typeof(string));
            this.Columns.Add("SUBJECTID", typeof(int));
            this.Columns.Add("GUNID", typeof(string));
            this.Columns.Add("NAME", typeof(string));
            this.Columns.Add("REFERENCE", typeof(string));
            this.Columns.Add("FOLDERID", typeof(int));
            this.Columns.Add("FOLDERNAME", typeof(string));
            this.Columns.Add("TIMESTAMP", typeof(string));
            this.Columns.Add("datum_vzniku", typeof(string));
            this.Columns.Add("last_update", typeof(string));
        }

        public string GetRelationAtString(int row)
        {
            return GetRelationAtString(this.Rows[row]);
        }

        /// <summary>
        /// Writes only the four relation columns, so every row of one group produces the same text.
        /// </summary>
        public string GetRelationAtString(DataRow dr)
        {
            return "RELID=\"" + _escapeAttr(dr["RELID"]) + "\" ORIENTATION=\"" + _escapeAttr(dr["ORIENTATION"]) + "\" RELNAME=\"" + _escapeAttr(dr["RELNAME"]) + "\" TRANSFORMATION=\"" + _escapeAttr(dr["TRANSFORMATION"]) + "\"";
        }

        public string GetRecordAtString(int row)
        {
            return GetRecordAtString(this.Rows[row]);
        }

        /// <summary>
        /// Writes the record columns in a fixed order and leaves out the relation columns and the
        /// two number columns.
        /// </summary>
        public string GetRecordAtString(DataRow dr)
        {
            return "CLASSID=\"" + _escapeAttr(dr["CLASSID"]) + "\" CLASSNAME=\"" + _escapeAttr(dr["CLASSNAME"]) + "\" SUBJECTID=\"" + _escapeAttr(dr["SUBJECTID"]) + "\" GUNID=\"" + _escapeAttr(dr["GUNID"]) + "\" NAME=\"" + _escapeAttr(dr["NAME"]) + "\" REFERENCE=\"" + _escapeAttr(dr["REFERENCE"]) + "\" FOLDERID=\"" + _escapeAttr(dr["FOLDERID"]) + "\" FOLDERNAME=\"" + _escapeAttr(dr["FOLDERNAME"]) + "\" TIMESTAMP=\"" + _escapeAttr(dr["TIMESTAMP"]) + "\" datum_vzniku=\"" + _escapeAttr(dr["datum_vzniku"]) + "\" last_update=\"" + _escapeAttr(dr["last_update"]) + "\"";
        }
    }

    /// <summary>
    /// Convert.ToString turns values, DBNull included, into text. SecurityElement.Escape then
    /// replaces &lt;, &gt;, &amp;, " and ' with entities so a value cannot break out of its quoted
    /// attribute. A null result becomes "".
    /// </summary>
    private static string _escapeAttr(object value)
    {
        return SecurityElement.Escape(Convert.ToString(value)) ?? "";
    }

    #endregion

    #region KONSTRUKTORY

    /// <summary>
    /// Leaves all four tables null; FillInstance or FillMaster creates them, and CreateXml and the
    /// properties need Master filled.
    /// </summary>
    public NInstance()
    {
    }

    /// <summary>
    /// Builds Master with a single row and leaves the relation and entry tables null. CLASSNAME,
    /// FOLDERNAME and GUNID stay DBNull, so their properties return "".
    /// </summary>
    public NInstance(int classID, int folderID, int subjectID, string name, string reference)
    {
        Master = new DataTableMst("Master");
        DataRow dr = Master.NewRow();
        dr["CLASSID"] = classID;
        dr["FOLDERID"] = folderID;
        dr["SUBJECTID"] = subjectID;
        dr["NAME"] = name;
        dr["REFERENCE"] = reference;

        Master.Rows.Add(dr);
    }

    #endregion

    /// <summary>
    /// Each property reads row 0. The int properties unbox directly and throw when the cell is
    /// DBNull; the string ones turn DBNull into "".
    /// </summary>
    public int ClassID { get { return (int)Master.Rows[0]["CLASSID"]; } }
    public string ClassName { get { return Master.Rows[0]["CLASSNAME"].ToString(); } }
    public int FolderID { get { return (int)Master.Rows[0]["FOLDERID"]; } }
    public string FolderName { get { return Master.Rows[0]["FOLDERNAME"].ToString(); } }
    public int SubjectID { get { return (int)Master.Rows[0]["SUBJECTID"]; } }
    public string Reference { get { return Master.Rows[0]["REFERENCE"].ToString(); } }
    public string Name { get { return Master.Rows[0]["NAME"].ToString(); } }
    public string GUNID { get { return Master.Rows[0]["GUNID"].ToString(); } }

    /// <summary>
    /// A missing column is added with the default string type. An existing column keeps its type,
    /// so the value must fit it.
    /// </summary>
    public void AddAttribute(string name, object value)
    {
        if (!Master.Columns.Contains(name))
            Master.Columns.Add(name);
        Master.Rows[0][name] = value;
    }

    #region METODY

    /// <summary>
    /// Emits a RECORD element with the Master attributes, then the master relations. A SLAVES block
    /// follows only when generateEntries is set and at least one entry exists. No XML declaration
    /// is added.
    /// </summary>
    public string CreateXml(bool generateEntries)
    {
        string sNewMaster = "<RECORD " + Master.GetAtString() + ">";
        string sNewRelations = "";
        string sNewEntries = "";

        if (MasterRelations != null)
        {
            for (int i = 0; i < MasterRelations.Rows.Count; i++)
            {
                // A row with an empty SUBJECTID carries no record, so it becomes a self-closing
                // RELATION.
                if (MasterRelations.Rows[i]["SUBJECTID"].ToString() == "")
                {
                    sNewRelations += "<RELATION " + MasterRelations.GetRelationAtString(i) + "/>";
                }
                else
                {
                    // Consecutive rows sharing RELID and ORIENTATION share one RELATION element.
                    // It opens when either value differs from the previous row and closes when
                    // either differs from the next; a missing neighbour yields "", which counts as
                    // different. Rows (1,A), (1,A), (2,A) give RELATION 1 holding two RECORDs,
                    // then RELATION 2 holding one. The same pair in non-adjacent rows gets
                    // separate elements.
                    if ((MasterRelations.Rows[i]["RELID"].ToString() != _previousValue(MasterRelations, i, "RELID")) ||
                       (MasterRelations.Rows[i]["ORIENTATION"].ToString() != _previousValue(MasterRelations, i, "ORIENTATION")))
                        sNewRelations += "<RELATION " + MasterRelations.GetRelationAtString(i) + ">";
                    sNewRelations += "<RECORD " + MasterRelations.GetRecordAtString(i) + "/>";
                    if ((MasterRelations.Rows[i]["RELID"].ToString() != _nextValue(MasterRelations, i, "RELID")) ||
                        (MasterRelations.Rows[i]["ORIENTATION"].ToString() != _nextValue(MasterRelations, i, "ORIENTATION")))
                        sNewRelations += "</RELATION>";
                }
            }
        }

        if (Entries != null)
        {
            if (Entries.Rows.Count > 0 && generateEntries)
            {
                sNewEntries += "<SLAVES>";
                for (int i = 0; i < Entries.Rows.Count; i++)
                {
                    sNewEntries += "<SLAVE ";
                    // Writes every Entries column, including those added from SLAVE attributes.
                    for (int y = 0; y < Entries.Columns.Count; y++)
                        sNewEntries += Entries.Columns[y].ColumnName + "=\"" + _escapeAttr(Entries.Rows[i][y]) + "\" ";
                    sNewEntries += ">";

                    // Selects the relation rows whose cislo_objektu equals this entry's ENTRYID,
                    // as stored by FillEntries. Grouping then uses positions in this filtered
                    // array, not in the whole table.
                    DataRow[] eRels = EntriesRelations.Select("cislo_objektu=" + Entries.Rows[i]["ENTRYID"]);
                    for (int j = 0; j < eRels.Length; j++)
                    {
                        if (eRels[j]["SUBJECTID"].ToString() == "")
                        {
                            sNewEntries += "<RELATION " + EntriesRelations.GetRelationAtString(eRels[j]) + "/>";
                        }
                        else
                        {
                            if ((eRels[j]["RELID"].ToString() != _previousValue(eRels, j, "RELID")) ||
                               (eRels[j]["ORIENTATION"].ToString() != _previousValue(eRels, j, "ORIENTATION")))
                                sNewEntries += "<RELATION " + EntriesRelations.GetRelationAtString(eRels[j]) + ">";
                            sNewEntries += "<RECORD " + EntriesRelations.GetRecordAtString(eRels[j]) + "/>";
                            if ((eRels[j]["RELID"].ToString() != _nextValue(eRels, j, "RELID")) ||
                                (eRels[j]["ORIENTATION"].ToString() != _nextValue(eRels, j, "ORIENTATION")))
                                sNewEntries += "</RELATION>";
                        }
                    }
                    sNewEntries += "</SLAVE>";
                }
                sNewEntries += "</SLAVES>";
            }
        }

        string sNew = sNewMaster;
        sNew += sNewRelations;
        sNew += sNewEntries;

        sNew += "</RECORD>";
        return sNew;
    }

    /// <summary>
    /// Select("1=1") returns all rows as an array, so whole tables and filtered row arrays share
    /// the array overload.
    /// </summary>
    private string _previousValue(DataTable table, int idx, string name)
    {
        return _previousValue(table.Select("1=1"), idx, name);

    }

    /// <summary>
    /// An index before the first row throws, and the catch returns "" to mean there is no
    /// neighbour; _nextValue does the same after the last row.
    /// </summary>
    private string _previousValue(DataRow[] drs, int idx, string name)
    {
        try
        {
            return drs[idx - 1][name].ToString();
        }
        catch
        {
            return "";
        }

    }

    private string _nextValue(DataTable table, int idx, string name)
    {
        return _nextValue(table.Select("1=1"), idx, name);

    }

    private string _nextValue(DataRow[] drs, int idx, string name)
    {
        try
        {
            return drs[idx + 1][name].ToString();
        }
        catch
        {
            return "";
        }
    }

    /// <summary>
    /// LoadXml throws on malformed text. GetElementsByTagName searches only below the root, so the
    /// root must wrap a RECORD element; the first one found is used.
    /// </summary>
    public void FillInstance(string xmlString)
    {
        XmlDocument xRecord = new XmlDocument();
        xRecord.LoadXml(xmlString);
        XmlElement xeRecord = (XmlElement)xRecord.DocumentElement.GetElementsByTagName("RECORD")[0];
        FillInstance(xeRecord);
    }

    /// <summary>
    /// vstupem musi byt prilusny node proc ziskanny z xml
    /// </summary>
    public void FillInstance(XmlElement xeRecord)
    {
        // Fills Master and its relations first, then the entries from the first SLAVES descendant,
        // if there is one.
        FillMaster(xeRecord);
        if (xeRecord.GetElementsByTagName("SLAVES").Count > 0)
            FillEntries((XmlElement)xeRecord.GetElementsByTagName("SLAVES")[0]);
    }

    public void FillMaster(XmlElement xeRecord)
    {
        if (Master == null)
            Master = new DataTableMst("Master");
        _FillXMLAttributes(Master, xeRecord);

        if (MasterRelations == null)
            MasterRelations = new DataTableRel("MasterRelations");
        // Uses the SUBJECTID attribute, or 0 if it is absent, as cislo_subjektu on every master
        // relation row. Rows are appended without clearing, so filling twice accumulates them.
        _FillXMLRelation(MasterRelations, xeRecord.ChildNodes, xeRecord.HasAttribute("SUBJECTID") ? int.Parse(xeRecord.GetAttribute("SUBJECTID")) : 0, 0);
    }

    public void FillEntries(XmlElement xeSlaves)
    {
        if (Entries == null)
            Entries = new DataTableEnt("Entries");
        // Each SLAVE descendant adds one Entries row, then its relations, tagged with the
        // SUBJECTID of the parent of SLAVES and with the SLAVE's ENTRYID. Both attributes are
        // required; a missing one throws.
        foreach (XmlNode xnSlave in xeSlaves.GetElementsByTagName("SLAVE"))
        {
            _FillXMLAttributes(Entries, (XmlElement)xnSlave);
            if (EntriesRelations == null)
                EntriesRelations = new DataTableRel("EntriesRelations");
            _FillXMLRelation(EntriesRelations, xnSlave.ChildNodes, int.Parse(xeSlaves.ParentNode.Attributes["SUBJECTID"].Value), int.Parse(xnSlave.Attributes["ENTRYID"].Value));
        }
    }

    private void _FillXMLAttributes(DataTable dt, XmlElement xeRecord)
    {
        foreach (XmlAttribute xaRecord in xeRecord.Attributes)
        {
            if (!dt.Columns.Contains(xaRecord.Name))
                dt.Columns.Add(xaRecord.Name);
        }

        // Only the table named "Master" is cleared, which keeps it single-row; Entries gains a new
        // row on every call.
        if (dt.Rows.Count > 0 && dt.TableName == "Master")
            dt.Rows.Clear();

        DataRow dr = dt.NewRow();

        foreach (XmlAttribute xaRecord in xeRecord.Attributes)
        {
            dr[xaRecord.Name] = xaRecord.Value;
        }

        dt.Rows.Add(dr);
    }

    private void _FillXMLRelation(DataTableRel dtr, XmlNodeList xnRelations, int cisloSubj, int cisloObj)
    {
        foreach (XmlNode xnRelation in xnRelations)
        {
            // Only direct children named RELATION are read. Each RECORD inside one, at any depth,
            // yields one row, so a RELATION without a RECORD adds no row.
            if (xnRelation.Name == "RELATION")
            {
                foreach (XmlNode xn in ((XmlElement)xnRelation).GetElementsByTagName("RECORD"))
                {
                    DataRow dr = dtr.NewRow();
                    dr["cislo_subjektu"] = cisloSubj;
                    dr["cislo_objektu"] = cisloObj;
                    // The RELATION attributes are set first and then the RECORD's, so a RECORD
                    // attribute with the same name overwrites. A name with no matching column
                    // makes the assignment throw.
                    foreach (XmlAttribute xaRelation in xnRelation.Attributes)
                        dr[xaRelation.Name] = xaRelation.Value;
                    foreach (XmlAttribute xaRecord in xn.Attributes)
                        dr[xaRecord.Name] = xaRecord.Value;

                    dtr.Rows.Add(dr);
                }
            }
        }
    }
    #endregion
}
