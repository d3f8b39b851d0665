/*
 * Models records to send to the application and writes them as nested XML. Record.WriteRecord
 * emits a RECORD element with its header attributes, then each Attribute as ATTRIBUTE, each
 * Relation as RELATION, and finally the SLAVES block. A Relation holds further Records and writes
 * them inside itself, and a Slave holds its own Attributes and Relations, so the tree can recurse
 * from Record to Relation to Record to any depth. Children are written in list order, and numeric
 * IDs that are zero or negative and empty strings are left out.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Data.SqlTypes;

namespace XmlCommunicator
{
    /// <summary>
    /// Trida predstavuje zaznam (radek, polozku), ktery muze byt poslan do 
    /// aplikace aplikace
    /// </summary>
    public class Record
    {
        /// <summary>
        /// Unikatni identifikator v ramci neceho neceho
        /// </summary>
        private int _SubjectID;

        /// <summary>
        /// Unikatni identifikator v ramci tridy
        /// </summary>
        private int _ClassID;

        /// <summary>
        /// jmeno tridy
        /// </summary>
        private string _ClassName;

        /// <summary>
        /// Nazev zaznamu
        /// </summary>
        private string _Name;

        /// <summary>
        /// Ciselna identifikace zaznamu
        /// </summary>
        private string _Reference;

        /// <summary>
        /// Starts as an empty string, so keyAttributes is left out unless a caller sets it.
        /// </summary>
        private string _keyAttributes = string.Empty;

        /// <summary>
        /// Folder ID
        /// </summary>
        private int _FolderID;

        /// <summary>
        /// Folder Name
        /// </summary>
        private string _FolderName;

        public int SubjectID
        {
            get { return _SubjectID; }
            set { _SubjectID = value; }
        }

        public int ClassID
        {
            get { return _ClassID; }
            set { _ClassID = value; }
        }

        public string ClassName
        {
            get { return _ClassName; }
            set { _ClassName = value; }
        }

        public string NAME
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string REFERENCE
        {
            get { return _Reference; }
            set { _Reference = value; }
        }

        public string KeyAttributes
        {
            get { return _keyAttributes; }
            set { _keyAttributes = value; }
        }


        public int FolderID
        {
            get { return _FolderID; }
            set { _FolderID = value; }
        }

        public string FolderName
        {
            get { return _FolderName; }
            set { _FolderName = value; }
        }

        /// <summary>
        /// Written as ATTRIBUTE children, before any relations.
        /// </summary>
        private List<Attribute> _Attributes = new List<Attribute>();
        public List<Attribute> Attributes
        {
            get { return _Attributes; }
            set { _Attributes = value; }
        }

        /// <summary>
        /// Written after the attributes; each relation may contain further Records.
        /// </summary>
        private List<Relation> _Relations = new List<Relation>();
        public List<Relation> Relations
        {
            get { return _Relations; }
            set { _Relations = value; }
        }

        /// <summary>
        /// Written last inside RECORD. By default it is an empty Slaves with action Replace, which
        /// writes nothing. XmlInsertUpdate.AddSlavesToRecord assigns it through Entries.
        /// </summary>
        internal Slaves _Polozky = new Slaves();
        internal Slaves Entries
        {
            get { return _Polozky; }
            set { _Polozky = value; }
        }

        public Record()
        {
        }

        /// <summary>
        /// The argument order is class first, then subject, which is how XmlPrintArgs.AddRecords
        /// and XmlRun call it.
        /// </summary>
        public Record(int classnumber, int subjectID)
        {
            _SubjectID = subjectID;
            _ClassID = classnumber;
        }

        /// <summary>
        /// XML attributes must be written before any child element, so the header attributes come
        /// first and the child loops follow. The attribute names and their letter case form the XML
        /// contract. For example, ClassID 5, SubjectID 0 and Name "A" give RECORD with CLASSID="5"
        /// and NAME="A" and no SUBJECTID.
        /// </summary>
        internal virtual void WriteRecord(XmlWriter wr)
        {
            wr.WriteStartElement("RECORD");
            if (_ClassID > 0)
                wr.WriteAttributeString("CLASSID", _ClassID.ToString());
            if (!string.IsNullOrEmpty(_ClassName))
                wr.WriteAttributeString("CLASSNAME", _ClassName);
            if (_SubjectID > 0)
                wr.WriteAttributeString("SUBJECTID", _SubjectID.ToString());
            if (_FolderID > 0)
                wr.WriteAttributeString("FOLDERID", _FolderID.ToString());
            if (!string.IsNullOrEmpty(_Name))
                wr.WriteAttributeString("NAME", _Name);
            if (!string.IsNullOrEmpty(_Reference))
                wr.WriteAttributeString("REFERENCE", _Reference);
            if (!string.IsNullOrEmpty(_keyAttributes))
                wr.WriteAttributeString("keyAttributes", _keyAttributes);

            foreach (Attribute at in _Attributes)
            {
                at.WriteAttribute(wr);
            }
            foreach (Relation r in _Relations)
            {
                r.WriteRelation(wr);
            }
            _Polozky.WriteSlave(wr);
            wr.WriteEndElement();
        }
    }

    /// <summary>
    /// Trida reprezentuje jeden atribut, ktery je v ramci Uniqe Subject Tablů nahrazen proměnnými.
    /// </summary>
    public class Attribute
    {
        public string Name;
        public string Value;
        /// <summary>
        /// Defaults to false, in which case the triggerItemChangeEvents attribute is left out.
        /// </summary>
        public bool TriggerItemChangeEvents = false;

        public Attribute(string name, string value, bool triggerItemChangeEvents)
        {
            Name = name;
            Value = value;
            TriggerItemChangeEvents = triggerItemChangeEvents;
        }

        /// <summary>
        /// Metoda, ktera zapisuje atribut do xml.
        /// </summary>
        internal void WriteAttribute(XmlWriter wr)
        {
            wr.WriteStartElement("ATTRIBUTE");
            wr.WriteAttributeString("name", this.Name);
            if (TriggerItemChangeEvents)
                wr.WriteAttributeString("triggerItemChangeEvents", "true");
            // The value is passed through XmlRequest.CleanInvalidXmlChars before it is written as
            // element text.
            wr.WriteString(XmlRequest.CleanInvalidXmlChars(Value));
            // The full end tag is written even for an empty value, giving an opening and a closing
            // tag rather than a self-closed element.
            wr.WriteFullEndElement();
        }
    }

    /// <summary>
    /// Trida obsahuje v sobe informace a vztazich mezi tridami - tzn. mezi tzv. feature tables
    /// </summary>
    public class Relation
    {
        /// <summary>
        /// Set only by the constructors. A positive value takes precedence over RelName when
        /// writing.
        /// </summary>
        private int RelId;
        public int RelationID
        {
            get { return RelId; }
        }
        /// <summary>
        /// Used only when RelId is zero or negative; it can be set after construction.
        /// </summary>
        private string _RelName = string.Empty;

        /// <summary>
        /// Seznam subjektu, ktere jsou vztaheny k predevsim hlavnim zaznamum 
        /// </summary>
        private List<Record> _Records = new List<Record>();
        /// <summary>
        /// The list itself cannot be replaced, only filled. The constructors that take subject IDs
        /// fill it.
        /// </summary>
        public List<Record> Records
        {
            get
            {
                return _Records;
            }
        }
        /// <summary>
        /// Fixed at construction; the three-argument constructor makes it replace.
        /// </summary>
        private RelationAction _Action;
        public RelationAction Action
        {
            get { return _Action; }
        }

        public string RelName
        {
            get { return _RelName; }
            set { _RelName = value; }
        }

        /// <summary>
        /// Orientace vztahu - na jakou stranu je vztazen.
        /// </summary>
        private RelationSide _Orientation;
        public RelationSide Orientation
        {
            get { return _Orientation; }
        }

        /// <summary>
        /// Pokud true pak se po zpracovani vztahu spusti akce ON_CHANGE (deprecated for msSQL)
        /// A pri tom jsou do akce nahrazeny tzv. "zmenené zaznamy" ktere obsazaji id subjektu 
        /// na druhe strane vztahu
        /// </summary>
        private bool _TriggerItemChangeEvents;
        public bool TriggerItemChangeEvents
        {
            get { return _TriggerItemChangeEvents; }
            set { _TriggerItemChangeEvents = value; }
        }

        /// <summary>
        /// Adds one Record per non-null SqlInt32, each carrying only the subject, class and folder
        /// IDs. For example, ids 5, Null and 7 give two records with subjects 5 and 7, and an empty
        /// sequence gives none.
        /// </summary>
        public Relation(int relId, RelationSide orientation, bool triggerItemChangeEvents, int classId, int folderId, IEnumerable<SqlInt32> subjectIds)
            : this(relId, orientation, triggerItemChangeEvents)
        {
            foreach (var id in subjectIds)
            {
                if (!id.IsNull)
                {
                    Record item = new Record();
                    item.SubjectID = id.Value;
                    item.ClassID = classId;
                    item.FolderID = folderId;
                    _Records.Add(item);
                }
            }
        }

        /// <summary>
        /// Adds exactly one Record, with no check on subjectId.
        /// </summary>
        public Relation(int relId, RelationSide orientation, bool triggerItemChangeEvents, int classId, int folderId, int subjectId)
            : this(relId, orientation, triggerItemChangeEvents)
        {
            Record item = new Record();
            item.SubjectID = subjectId;
            item.ClassID = classId;
            item.FolderID = folderId;
            _Records.Add(item);
        }

        /// <summary>
        /// Sets the action to RelationAction.replace.
        /// </summary>
        public Relation(int relId, RelationSide orientation, bool triggerItemChangeEvents)
            : this(relId, orientation, triggerItemChangeEvents, RelationAction.replace)
        {
        }

        public Relation(int relId, RelationSide orientation, bool triggerItemChangeEvents, RelationAction action)
        {
            RelId = relId;
            _Orientation = orientation;
            _TriggerItemChangeEvents = triggerItemChangeEvents;
            _Action = action;
        }

        /// <summary>
        /// Identifies the relation by RELID when it is positive, else by RELNAME. With neither, it
        /// throws ArgumentException after RELATION has already been opened, leaving the writer
        /// inside that element.
        /// </summary>
        internal void WriteRelation(XmlWriter wr)
        {
            wr.WriteStartElement("RELATION");
            if (RelId > 0)
                wr.WriteAttributeString("RELID", RelId.ToString());
            else if (!string.IsNullOrEmpty(_RelName))
                wr.WriteAttributeString("RELNAME", _RelName);
            else
                throw new ArgumentException("Číslo vztahu nebo nazev musí být zadán");
            // Right becomes R and any other orientation becomes L.
            wr.WriteAttributeString("ORIENTATION", _Orientation == RelationSide.Right ? "R" : "L");
            if (_TriggerItemChangeEvents)
                wr.WriteAttributeString("triggerItemChangeEvents", "true");
            // The action's enum name is written as is, so renaming a RelationAction member changes
            // the XML.
            wr.WriteAttributeString("action", this._Action.ToString());
            // Each nested Record writes its full subtree, including its own relations.
            foreach (Record zaznam in _Records)
            {
                zaznam.WriteRecord(wr);
            }
            wr.WriteFullEndElement();
        }
    }

    /// <summary>
    /// Slave rows sharing one action. WriteSlave writes nothing when the list is empty, whatever
    /// the action.
    /// </summary>
    public class Slaves
    {
        private SlavesAction _action;

        public SlavesAction Action
        {
            get { return _action; }
            set { _action = value; }
        }

        private List<Slave> _Slaves = new List<Slave>();
        public List<Slave> Entries
        {
            get { return _Slaves; }
            set { _Slaves = value; }
        }

        public Slaves(SlavesAction action)
        {
            _action = action;
        }

        public Slaves()
            : this(SlavesAction.Replace)
        {
        }

        internal void WriteSlave(XmlWriter wr)
        {
            if (_Slaves.Count > 0)
            {
                wr.WriteStartElement("SLAVES");
                // Replace is not written; any other action is written as the lower-cased enum
                // name.
                if (_action != SlavesAction.Replace)
                    wr.WriteAttributeString("action", _action.ToString().ToLower());
                foreach (Slave slv in _Slaves)
                {
                    slv.WriteSlave(wr);
                }
                wr.WriteFullEndElement();
            }
        }
    }

    /// <summary>
    /// One slave row. EntryID and ROW are written only when positive, followed by attributes and
    /// then relations.
    /// </summary>
    public class Slave
    {
        public Slave()
        {
        }

        private int _EntryID;
        public int EntryID
        {
            get { return _EntryID; }
            set { _EntryID = value; }
        }

        private int _row;
        public int ROW
        {
            get { return _row; }
            set { _row = value; }
        }

        private List<Attribute> _Attributes = new List<Attribute>();
        /// <summary>
        /// Has only a getter, so callers add to this list rather than replacing it.
        /// </summary>
        public List<Attribute> Attributes
        {
            get { return _Attributes; }
        }

        private List<Relation> _Relations = new List<Relation>();
        public List<Relation> Relations
        {
            get { return _Relations; }
        }

        internal void WriteSlave(XmlWriter wr)
        {
            wr.WriteStartElement("SLAVE");
            if (_EntryID > 0)
                wr.WriteAttributeString("ENTRYID", _EntryID.ToString());
            if (_row > 0)
                wr.WriteAttributeString("ROW", _row.ToString());
            foreach (Attribute at in _Attributes)
            {
                at.WriteAttribute(wr);
            }
            foreach (Relation r in _Relations)
            {
                r.WriteRelation(wr);
            }
            wr.WriteFullEndElement();
        }
    }
}
