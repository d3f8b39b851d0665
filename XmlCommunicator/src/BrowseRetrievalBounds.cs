/*
 * Each class here writes one part of the BROWSE request XML: the record range, which browse to
 * use, a stored filter reference, column filters applied after retrieval, and the sort order.
 * BrowseRequest.WriteMessageAttributes calls their internal write methods in that order on one
 * shared XmlWriter, and each method writes only its own element. RowFilter and SortOrder write
 * wrapper elements around the items and columns they hold. FilterCondition provides the shared
 * writing code, and its subclasses provide the element names and the operator text.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace XmlCommunicator
{
    public class BrowseRetrievalBounds
    {
        /// <summary>
        /// Record numbering starts at 1, and paging backwards never moves the lower bound below
        /// this value.
        /// </summary>
        public static readonly int LowerDefault = 1;
        public static readonly int UpperUserDefault = 0;
        public static readonly int UpperUnbounded = -1;

        public int LowerBound
        {
            get { return _LowerBound; }
            set { _LowerBound = value; }
        }
        private int _LowerBound = LowerDefault;

        public int UpperBound
        {
            get { return _UpperBound; }
            set { _UpperBound = value; }
        }
        /// <summary>
        /// With the defaults the window is lower 1 and upper 0. Paging then computes a width of 0
        /// and leaves the bounds as they are until UpperBound is set.
        /// </summary>
        private int _UpperBound = UpperUserDefault;

        internal const string ClassElementName = "bounds";
        /// <summary>
        /// Writes an empty element such as &lt;bounds lower="1" upper="50"/&gt;, using the numbers
        /// exactly as stored.
        /// </summary>
        internal void Write(XmlWriter writer)
        {
            writer.WriteStartElement(ClassElementName);
            writer.WriteAttributeString("lower", LowerBound.ToString());
            writer.WriteAttributeString("upper", UpperBound.ToString());
            writer.WriteEndElement();
        }

        public void MoveToNext()
        {
            _PreviousNext(true);
        }

        public void MoveToPrevious()
        {
            _PreviousNext(false);
        }

        /// <summary>
        /// Moves the window by its own width and keeps that width. Example: bounds 11..20 have
        /// width 10, so next gives 21..30 and previous gives 1..10.
        /// </summary>
        private void _PreviousNext( bool next)
        {
            int newLowerBound = this.LowerBound;
            int newUpperBound = this.UpperBound;

            int Range = newUpperBound - newLowerBound + 1;

            if (next)
            {
                newLowerBound += Range;
                newUpperBound += Range;
            }
            else
            {
                // A step back that would start before record 1 is clamped to 1..Range, so the
                // width stays the same. Example: 5..14 (width 10) moves back to 1..10, not -5..4.
                if (newLowerBound - Range < 1)
                {
                    newLowerBound = 1;
                    newUpperBound = Range;
                }
                else
                {
                    newLowerBound -= Range;
                    newUpperBound -= Range;
                }
            }
            // Both bounds are computed in locals first, so the width calculation never sees a
            // half-updated pair.
            this.LowerBound = newLowerBound;
            this.UpperBound = newUpperBound;
        }
    }

    /// <summary>
    /// Identifies the requested browse by type and number, and writes it as a single browseId
    /// element.
    /// </summary>
    public class BrowseID
    {
        private BrowseType _BrowseType;
        public int BrowseNumber
        {
            get { return _BrowseNumber; }
            set { _BrowseNumber = value; }
        }
        private int _BrowseNumber;

        public BrowseType BrowseType
        {
            get { return _BrowseType; }
            set { _BrowseType = value; }
        }


        /// <summary>
        /// This is a settable instance field, unlike the const in BrowseRetrievalBounds, so each
        /// object can change its element name before Write.
        /// </summary>
        internal string ClassElementName = "browseId";

        /// <summary>
        /// Leaves the type at its enum zero value and the number at 0.
        /// </summary>
        public BrowseID() { }

        public BrowseID(BrowseType type, int browsenumber)
        {
            _BrowseType = type;
            _BrowseNumber = browsenumber;
        }


        internal void Write(XmlWriter writer)
        {
            writer.WriteStartElement(ClassElementName);
            // Any type other than template is written as "view".
            writer.WriteAttributeString("type", _BrowseType == BrowseType.template ? "template" : "view");
            // XmlConvert.ToString writes the number in culture-invariant form.
            writer.WriteAttributeString("number", XmlConvert.ToString(this.BrowseNumber));
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Holds column filters that travel in the request. An empty list writes nothing.
    /// </summary>
    public class RowFilter
    {
        public List<RowFilterItem> RowFilterItems
        {
            get { return _RowFilterItems; }
            set { _RowFilterItems = value; }
        }
        private List<RowFilterItem> _RowFilterItems= new List<RowFilterItem>();

        /// <summary>
        /// WriteFullEndElement forces explicit closing tags. If every item is skipped for lacking a
        /// condition or value, the output is still
        /// &lt;rowFilter&gt;&lt;items&gt;&lt;/items&gt;&lt;/rowFilter&gt;.
        /// </summary>
        internal void WriteRowFilterItems(XmlWriter w)
        {
            if (RowFilterItems.Count > 0)
            {
                w.WriteStartElement("rowFilter");
                w.WriteStartElement("items");
                foreach (RowFilterItem item in RowFilterItems)
                {
                    item.WriteRowFilterItem(w);
                }
                w.WriteFullEndElement();
                w.WriteFullEndElement();
            }
        }
    }

    /// <summary>
    /// Položka filtru nastavující filtrovací kritérium podle jména sloupce.
    /// </summary>
    public class RowFilterItem
    {
        private string _ColumnName;
        private FilterCondition _condition;
        public string ColumnName
        {
            get { return _ColumnName; }
            set { _ColumnName = value; }
        }
        public FilterCondition Condition
        {
            get { return _condition; }
            set { _condition = value; }
        }

        public RowFilterItem() { }
        public RowFilterItem(string ColumnName, FilterCondition condition)
        {
            _ColumnName = ColumnName;
            _condition = condition;
        }

        /// <summary>
        /// An item with no condition, or with a condition whose value is null, is skipped without
        /// error. Otherwise it writes item, then column, then the condition element, in that order.
        /// </summary>
        internal void WriteRowFilterItem(XmlWriter wr)
        {
            if (_condition != null && _condition.FilterValue != null)
            {
                wr.WriteStartElement("item");
                wr.WriteStartElement("column");
                wr.WriteAttributeString("name", this._ColumnName);

                // The column element has only an attribute, so WriteEndElement closes it as an
                // empty tag.
                wr.WriteEndElement();// </column>

                _condition.WriteRowFilterItem(wr);

                wr.WriteFullEndElement();//</item>
            }
        }
    }

    /// <summary>
    /// Refers to a stored filter by filter ID and folder ID. It writes uppercase element and
    /// attribute names, unlike the other elements in this file.
    /// </summary>
    public class BigFilter
    {
        private int _FilterID;
        public int FilterID
        {
            get { return _FilterID; }
            set { _FilterID = value; }
        }

        public int FolderID
        {
            get { return _FolderID; }
            set { _FolderID = value; }
        }

        /// <summary>
        /// An unset folder is written as FOLDERID="0".
        /// </summary>
        private int _FolderID = 0;


        public BigFilter()
        { }

        public BigFilter(int filterID)
        {
            _FilterID = filterID;
        }

        internal void writeFilter(XmlWriter w)
        {
            w.WriteStartElement("FILTER");
            w.WriteAttributeString("FILTERID", this._FilterID.ToString());
            w.WriteAttributeString("FOLDERID", this._FolderID.ToString());
            w.WriteEndElement();//</FILTER>
        }
    }

    /// <summary>
    /// Defines sort order of the rows
    /// </summary>
    public class SortOrder
    {
        public List<SortColumn> BrowseSortColumns
        {
            get { return _SortColumns; }
            set { _SortColumns = value; }
        }
        private List<SortColumn> _SortColumns= new List<SortColumn>();

        /// <summary>
        /// BrowseRequest checks only for null, so this emptiness check is what keeps an empty
        /// sortOrder element out of the message.
        /// </summary>
        internal void writeXML(XmlWriter w)
        {
            if (_SortColumns.Count > 0)
            {
                w.WriteStartElement("sortOrder");
                w.WriteStartElement("sortColumns");
                foreach (SortColumn item in _SortColumns)
                {
                    item.WriteXML(w);
                }
                w.WriteFullEndElement();
                w.WriteFullEndElement();
            }
        }
    }
    
    public class SortColumn
    {
        public SortColumn()
        {
        }
        public SortColumn(string columnName, SortDirection sort)
        {
            _ColName = columnName;
            _sort = sort;
        }

        private string _ColName;
        public string ColumnName
        {
            get { return _ColName; }
            set { _ColName = value; }
        }

        internal SortDirection _sort;

        public int ColumnIndex
        {
            get { return _ColumnIndex; }
            set { _ColumnIndex = value; }
        }
        /// <summary>
        /// Defaults to -1. WriteXML writes only the column name and direction, so this index never
        /// reaches the XML.
        /// </summary>
        internal int _ColumnIndex = -1;


        public SortDirection Sort
        {
            get { return _sort; }
            set { _sort = value; }
        }

        internal void WriteXML(XmlWriter w)
        {
            w.WriteStartElement("sortColumn");
            w.WriteAttributeString("columnName", this._ColName);
            // Any direction other than Ascending is written as "desc".
            w.WriteAttributeString("direction", _sort == SortDirection.Ascending ? "asc" : "desc");
            w.WriteEndElement();//</sortColumn>
        }
    }

    /// <summary>
    /// Base for conditions on one column. Subclasses set _value in their constructors and provide
    /// the condition element name, the value element name and the operator text that
    /// WriteRowFilterItem puts together.
    /// </summary>
    public abstract class FilterCondition
    {
        internal abstract string ConditionElementName { get; }
        internal abstract string ValueElementName { get; }
        public abstract string GetCondition();

        protected object _value;
        public object FilterValue
        {
            get { return _value; }
        }

        /// <summary>
        /// Writes, for example, &lt;likeCondition
        /// operator="StartsWith"&gt;&lt;value&gt;abc&lt;/value&gt;&lt;/likeCondition&gt;. The value
        /// is written with its own ToString, so numbers and dates follow the current culture.
        /// </summary>
        internal void WriteRowFilterItem(XmlWriter wr)
        {
            wr.WriteStartElement(this.ConditionElementName);
            wr.WriteAttributeString("operator", this.GetCondition());
            wr.WriteElementString(this.ValueElementName, _value.ToString());
            wr.WriteFullEndElement();
        }
    }

    public sealed class LikeFilterCondition: FilterCondition
    {
        /// <summary>
        /// The chained parameterless constructor first sets StartsWith, and the given operator then
        /// replaces it.
        /// </summary>
        public LikeFilterCondition(LikeOperator likeoperator, object value) : this()
        {
            _op = likeoperator;
            _value = value;
        }

        public LikeFilterCondition()
        {
            _op = LikeOperator.StartsWith;
        }

        internal override string ConditionElementName
        {
            get { return "likeCondition"; }
        }
        internal override string ValueElementName
        {
            get { return "value"; }
        }

        private LikeOperator _op;
        public LikeOperator Operator
        {
            get { return _op; }
            set { _op = value; }
        }

        public override string GetCondition()
        {
            // The operator attribute is the enum member's name, such as "StartsWith".
            return _op.ToString();
        }
    }

    public sealed class CompareFilterCondition : FilterCondition
    {
        public CompareFilterCondition(CompareOperator compareOperator, object value) : this()
        {
            _op = compareOperator;
            _value = value;
        }
        public CompareFilterCondition()
        {
            _op = CompareOperator.Equal;
        }
        internal override string ConditionElementName
        {
            get { return "compareCondition"; }
        }
        internal override string ValueElementName
        {
            get { return "valueToCompare"; }
        }

        private CompareOperator _op;
        public CompareOperator Operator
        {
            get { return _op; }
            set { _op = value; }
        }
        public override string GetCondition()
        {
            // None produces an empty attribute, operator="".
            if (_op == CompareOperator.None)
                return string.Empty;
            else
                return _op.ToString();
        }
    }

}
