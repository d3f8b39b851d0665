/*
 * Builds an ad hoc filter definition in memory and serializes it to XML. Callers set the folder
 * and class, then register entities with NewRelation or NewChildRelation and add conditions with
 * AddFilterAttribute or AddFilterRelation. Each of these calls appends to the Entities or Items
 * list. WriteFilter then walks both lists in insertion order and emits a FILTER element that holds
 * a definition element with entities and items children, leaving out any ID that is zero or
 * negative. AHItem, AHEntity, AHAttribute and AHRelation are plain holders whose values reach the
 * XML only through WriteFilter.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace XmlCommunicator
{
    /// <summary>
    /// Holds the filter's target class and folder plus two ordered lists. The lists start empty,
    /// and their setters accept a replacement list that WriteFilter will then read.
    /// </summary>
    public class AdHocFilter
    {
        /// <summary>
        /// Zero, the default, means no classId attribute is written on the definition element.
        /// </summary>
        private int _ClassID = 0;
        public int ClassID
        {
            get { return _ClassID; }
            set { _ClassID = value; }
        }

        /// <summary>
        /// Zero means no FOLDERID attribute on FILTER, because only positive values are written.
        /// </summary>
        private int _FolderID = 0;
        public int FolderID
        {
            get { return _FolderID; }
            set { _FolderID = value; }
        }

        /// <summary>
        /// Each entity is written as one entity element, in the order it was added.
        /// </summary>
        private List<AHEntity> _Entities = new List<AHEntity>();
        public List<AHEntity> Entities
        {
            get { return _Entities; }
            set { _Entities = value; }
        }

        /// <summary>
        /// Each item becomes one item element holding at most one attribute or relation element,
        /// plus a condition element chosen by its Operator.
        /// </summary>
        private List<AHItem> _Items = new List<AHItem>();
        public List<AHItem> Items
        {
            get { return _Items; }
            set { _Items = value; }
        }

        /// <summary>
        /// Registers a top-level entity. ParentID stays 0, so WriteFilter writes no parentId for
        /// it. The relation built here is non-null, so a relation element is always emitted for
        /// this entity, with its id left out when RelationID is not positive.
        /// </summary>
        public void NewRelation(int EntityID, int ClassID, int RelationID, RelationSide RelSide)
        {
            AHRelation rel = new AHRelation(RelationID, RelSide);
            AHEntity ent = new AHEntity(EntityID, ClassID, rel);
            _Entities.Add(ent);
        }

        /// <summary>
        /// Works like NewRelation but also records parentID, which is written as parentId only when
        /// positive. Passing 0 produces the same XML as NewRelation.
        /// </summary>
        public void NewChildRelation(int EntityID, int ClassID, int RelationID, RelationSide RelSide, int parentID)
        {
            AHRelation rel = new AHRelation(RelationID, RelSide);
            AHEntity ent = new AHEntity(EntityID, ClassID, rel, parentID);
            _Entities.Add(ent);
        }
 
        /// <summary>
        /// Adds a condition on a relation rather than a column. Attribute stays null, which is what
        /// lets WriteFilter reach the relation branch for this item.
        /// </summary>
        public void AddFilterRelation(int entityID, int RelationID, RelationSide RelSide, AHOperator filterOperator, object value1, object value2)
        {
            AHItem it = new AHItem();
            it.EntityID = entityID;
            it.Operator = filterOperator;
            // Values are stored as strings through their own ToString, so numbers and dates take
            // the formatting of their type and the current culture. A null value stays null.
            it.Value1 = value1 == null ? null : value1.ToString();
            it.Value2 = value2 == null ? null : value2.ToString();
            AHRelation rel = new AHRelation(RelationID, RelSide);
            it.Relation = rel;
            _Items.Add(it);
        }

        /// <summary>
        /// Adds a condition on a named column of classID. Because Attribute is set, WriteFilter
        /// writes only the attribute element for this item. If colName is null or empty, the item
        /// is written with no attribute element at all.
        /// </summary>
        public void AddFilterAttribute(int entityID, int classID, AHRowType rowType, string colName, AHOperator filterOperator, object value1, object value2)
        {
            AHItem it = new AHItem();
            it.EntityID = entityID;
            it.Operator = filterOperator;
            it.Value1 = value1 == null ? null: value1.ToString();
            it.Value2 = value2 == null ? null : value2.ToString();
            AHAttribute at = new AHAttribute();
            at.Name = colName;
            at.RowType = rowType;
            at.ClassID = classID;
            it.Attribute = at;
            _Items.Add(it);
        }

        /// <summary>
        /// Leaves FolderID and ClassID at 0, so neither FOLDERID nor classId is written unless they
        /// are set later.
        /// </summary>
        public AdHocFilter()
        {
        }

        /// <summary>
        /// The parameter order is folder first, then class.
        /// </summary>
        public AdHocFilter(int folderID, int classID)
        {
            _FolderID = folderID;
            _ClassID = classID;
        }

        /// <summary>
        /// Writes the whole filter; the caller owns the writer. The nesting is FILTER, then
        /// definition, then the entities and items wrappers. The two end calls at the bottom close
        /// definition and then FILTER, so any new child must be written before them.
        /// </summary>
        internal virtual void WriteFilter(XmlWriter wr)
        {
            wr.WriteStartElement("FILTER");
            if (_FolderID > 0)
                wr.WriteAttributeString("FOLDERID", _FolderID.ToString());
            wr.WriteStartElement("definition");
            if (_ClassID > 0)
                wr.WriteAttributeString("classId", _ClassID.ToString());
            
            // The entities and items wrappers are written only when their list has elements. An
            // empty filter is therefore just FILTER around an empty definition.
            if (this.Entities.Count > 0)
            {
                wr.WriteStartElement("entities");
                foreach (AHEntity ent in this.Entities)
                {
                    wr.WriteStartElement("entity");
                    if (ent.EntityID > 0)
                        wr.WriteAttributeString("id", ent.EntityID.ToString());
                    if (ent.ClassID > 0)
                        wr.WriteAttributeString("classId", ent.ClassID.ToString());
                    if (ent.ParentID > 0)
                        wr.WriteAttributeString("parentId",ent.ParentID.ToString());
                    if (ent.Relation != null)
                    {
                        wr.WriteStartElement("relation");
                        if (ent.Relation.RelationID > 0)
                            wr.WriteAttributeString("id", ent.Relation.RelationID.ToString());
                        // Any side other than Left is written as "right".
                        wr.WriteAttributeString("side", ent.Relation.RelationSide == RelationSide.Left ? "left" : "right");
                        wr.WriteEndElement();
                    }
                    wr.WriteEndElement();
                }
                wr.WriteEndElement();
            }
            if (this.Items.Count > 0)
            {
                wr.WriteStartElement("items");
                foreach (AHItem it in this.Items)
                {
                    wr.WriteStartElement("item");
                    if (it.EntityID > 0)
                        wr.WriteAttributeString("entityId", it.EntityID.ToString());
                    // When Attribute is set, Relation is not written even if it is also set. When
                    // Attribute is set but its Name is null or empty, neither element is written
                    // for this item.
                    if (it.Attribute != null)
                    {
                        if (!string.IsNullOrEmpty(it.Attribute.Name))
                        {
                            wr.WriteStartElement("attribute");
                            wr.WriteAttributeString("name", it.Attribute.Name);
                            // Any row type other than master is written as "slave".
                            wr.WriteAttributeString("rowType", it.Attribute.RowType == AHRowType.master ? "master" : "slave");
                            if (it.Attribute.ClassID > 0)
                                wr.WriteAttributeString("classId", it.Attribute.ClassID.ToString());
                            wr.WriteEndElement();
                        }
                    }
                    else if (it.Relation != null)
                    {
                        wr.WriteStartElement("relation");
                        if (it.Relation.RelationID > 0)
                            wr.WriteAttributeString("id", it.Relation.RelationID.ToString());
                        wr.WriteAttributeString("side", it.Relation.RelationSide == RelationSide.Left ? "left" : "right");
                        wr.WriteEndElement();
                    }

                    // The operator's enum name is written verbatim as the operator attribute, so
                    // renaming an AHOperator member changes the XML. An operator value not listed
                    // in any case below writes no condition element.
                    switch (it.Operator)
                    {
                        case AHOperator.equal:
                        case AHOperator.greaterThan:
                        case AHOperator.greaterThanOrEqual:
                        case AHOperator.lessThan:
                        case AHOperator.lessThanOrEqual:
                        case AHOperator.notEqual:
                        case AHOperator.contains:
                        case AHOperator.doesNotContain:
                        case AHOperator.doesNotStartWith:
                        case AHOperator.startsWith:
                            // Single-value comparisons use only Value1; Value2 is ignored here.
                            wr.WriteStartElement("compareCondition");
                            wr.WriteAttributeString("operator", it.Operator.ToString());
                            wr.WriteStartElement("valueToCompare");
                            wr.WriteValue(it.Value1);
                            wr.WriteEndElement();
                            wr.WriteEndElement();
                            break;
                        // A range uses both values, Value1 as minValue and Value2 as maxValue. For
                        // example, Value1 "10" and Value2 "20" give minValue 10 and maxValue 20.
                        case AHOperator.between:
                            wr.WriteStartElement("rangeCondition");
                            wr.WriteAttributeString("operator", it.Operator.ToString());
                            wr.WriteStartElement("minValue");
                            wr.WriteValue(it.Value1);
                            wr.WriteEndElement();
                            wr.WriteStartElement("maxValue");
                            wr.WriteValue(it.Value2);
                            wr.WriteEndElement();
                            wr.WriteEndElement();
                            break;
                        // Presence checks carry no value, so neither Value1 nor Value2 is written.
                        case AHOperator.notNull:
                        case AHOperator.Null:
                            wr.WriteStartElement("requiredFieldCondition");                            
                            wr.WriteAttributeString("operator", it.Operator.ToString());
                            wr.WriteEndElement();
                            break;

                    }
                    // Closes item after its optional target element and its condition element.
                    wr.WriteEndElement();
                }
                wr.WriteEndElement();

            }
            wr.WriteEndElement();
            wr.WriteEndElement();
        }
    }

    /// <summary>
    /// Target column of an attribute condition: the column name, a master or slave row type and the
    /// owning class. A ClassID of 0 leaves out classId.
    /// </summary>
    public class AHAttribute
    {
        private string _Name;
        private AHRowType _RowType;
        private int _ClassID;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public AHRowType RowType
        {
            get { return _RowType; }
            set { _RowType = value; }
        }

        public int ClassID
        {
            get { return _ClassID; }
            set { _ClassID = value; }
        }

        public AHAttribute()
        {
        }
    }

    /// <summary>
    /// One filter condition. EntityID ties it to an entity in Entities by the same number, and only
    /// positive values are written as entityId.
    /// </summary>
    public class AHItem
    {
        public AHItem()
        {
        }
        private int _EntityID;
        private AHLogicalOperator _LogicalOperator;
        private AHAttribute _Attribute;
        private AHRelation _Relation;
        private AHOperator _Operator;
        private string _ValueToCompare1;
        private string _ValueToCompare2;

        public int EntityID
        {
            get { return _EntityID; }
            set { _EntityID = value; }
        }        

        public AHLogicalOperator LogicalOperator
        {
            get { return _LogicalOperator; }
            set { _LogicalOperator = value; }
        }

        public AHAttribute Attribute
        {
            get { return _Attribute; }
            set { _Attribute = value; }
        }

        public AHRelation Relation
        {
            get { return _Relation; }
            set { _Relation = value; }
        }

        public AHOperator Operator
        {
            get { return _Operator; }
            set { _Operator = value; }
        }
        public string Value1
        {
            get { return _ValueToCompare1; }
            set { _ValueToCompare1 = value; }
        }

        public string Value2
        {
            get { return _ValueToCompare2; }
            set { _ValueToCompare2 = value; }
        }
    }

    /// <summary>
    /// Entity node in the filter. ParentID links it to another entity by that entity's EntityID,
    /// with 0 meaning no parent.
    /// </summary>
    public class AHEntity
    {
        public AHEntity(int entityID, int classID, AHRelation relation)
        {
            _EntityID = entityID;
            _ClassID = classID;
            _Relation = relation;
        }

        /// <summary>
        /// Chains to the three-argument constructor first, then sets the parent.
        /// </summary>
        public AHEntity(int entityID, int classID, AHRelation relation, int parentID)
            : this(entityID, classID, relation)
        {
            _ParentID = parentID;
        }
        
        private int _EntityID;
        private int _ClassID;
        private int _ParentID;
        private AHRelation _Relation;

        public int EntityID
        {
            get { return _EntityID; }
            set { _EntityID = value; }
        }

        public int ClassID
        {
            get { return _ClassID; }
            set { _ClassID = value; }
        }
        public int ParentID
        {
            get { return _ParentID; }
            set { _ParentID = value; }
        }
        public AHRelation Relation
        {
            get { return _Relation; }
            set { _Relation = value; }
        }
    }

    /// <summary>
    /// Identifies a relation by numeric ID and side. The parameterless constructor leaves the ID at
    /// 0, which WriteFilter leaves out, and the side at the RelationSide default.
    /// </summary>
    public class AHRelation
    {
        public AHRelation()
        {
        }

        public AHRelation(int relationID, RelationSide relationSide)
        {
            _RelationID = relationID;
            _RelationSide = relationSide;
        }

        private int _RelationID;
        private RelationSide _RelationSide;

        public int RelationID
        {
            get { return _RelationID; }
            set { _RelationID = value; }
        }

        public RelationSide RelationSide
        {
            get { return _RelationSide; }
            set { _RelationSide = value; }
        }
    }
}
