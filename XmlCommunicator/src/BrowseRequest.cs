using System;
using System.Xml;

namespace XmlCommunicator
{
    /// <summary>
    /// Xml zpráva, kterou lze poslat do systému a získat od něj data v dataset
    /// </summary>
    public sealed class BrowseRequest : XmlRequest
    {

        /// <summary>
        /// Sent as a lowercase boolean; column captions in the reply depend on it.
        /// </summary>
        private bool _IncludeColumnInfo = false;
        /// <summary>
        /// Říká, zda mají být odeslány informace o sloupcích
        /// </summary>
        public bool IncludeColumnInfo
        {
            get { return _IncludeColumnInfo; }
            set { _IncludeColumnInfo = value; }
        }


        /// <summary>
        /// Defaults to true so the reply carries a total count for paging.
        /// </summary>
        private bool _includeTotalRowCount = true;
        /// <summary>
        /// Defines whether a info about total count of records (upper bound) should included in resulting XML message
        /// </summary>
        public bool includeTotalRowCount
        {
            get { return _includeTotalRowCount; }
            set { _includeTotalRowCount = value; }
        }


        private int _FolderID;
        /// <summary>
        /// Repozitář, ve kterém hledat přehled.
        /// </summary>
        public int FolderID
        {
            get { return _FolderID; }
            set { _FolderID = value; }
        }

        /// <summary>
        /// Replaced by the constructor argument, so it can be null when null is passed.
        /// </summary>
        private BrowseID _BrowseID = new BrowseID();
         /// <summary>
         /// Defaults to lower 1, upper 0, the user default range.
         /// </summary>
         private BrowseRetrievalBounds _Bounds = new BrowseRetrievalBounds();
        /// <summary>
        /// Definuje,o jaký rozsah záznamů bylo zažádáno (UpperBound = 0 znamená požadavek na všechny)
        /// </summary>
        public BrowseRetrievalBounds Bounds 
        {
            get { return _Bounds; }
            set { _Bounds = value; }
        }

        /// <summary>
        /// Způsob určení přehledu (výchozí uživatelský nebo podle ID)
        /// </summary>
        public BrowseLookUp BrowseLookUp
        {
            get { return _look_up; }
            set { _look_up = value; }
        }

        /// <summary>
        /// userDefault unless the three-argument constructor sets another lookup.
        /// </summary>
        private BrowseLookUp _look_up = BrowseLookUp.userDefault;

        private BigFilter _Filter;
        /// <summary>
        /// Okamžitá filtrace. V průběhu vyhledání se vybírají pouze záznamy vyhovující filtrační podmínce v okně Filter
        /// </summary>
        public BigFilter Filter
        {
            get { return _Filter; }
            set { _Filter = value; }
        }

        /// <summary>
        /// Filting on the client-side once all the data is retrieved
        /// </summary>
        public RowFilter RowFilter
        {
            get { return _Rowfilter; }
            set { _Rowfilter = value; }
        }
        /// <summary>
        /// Starts as an empty list, so it is written only after items are added.
        /// </summary>
        private RowFilter _Rowfilter = new RowFilter();

		private SortOrder _SortOrder;
		/// <summary>
		/// Records can be sorted according to given order.
		/// </summary>
		public SortOrder SortOrder
		{
			get { return _SortOrder; }
			set { _SortOrder = value; }
		}

        /// <summary>
        /// Unikátní identifikátor vyhledání.
        /// </summary>
        public BrowseID ID
        {
            get { return _BrowseID; }
        }


        /// <summary>
        /// Konstruktor zprávy pro načtení celého browse.
        /// </summary>
        /// <param name="folderID">Repozitář, ve kterém browse leží</param>
        /// <param name="browseID">Informace o tom, jaký browse požadujeme a unikátní identifikátor vyhledání</param>
        public BrowseRequest(int folderID, BrowseID browseID)
        {
            _FolderID = folderID;
            _BrowseID = browseID;
        }
        public BrowseRequest(int folder, BrowseLookUp lookUp, BrowseID browseID) : this(folder, browseID) 
        {
            _look_up = lookUp;
        }


        /// <summary>
        /// Element name of the request message.
        /// </summary>
        internal override string MessageName()
        {
            return  "BROWSE";
        }

        internal override void WriteMessageAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("includeColumnInfo", _IncludeColumnInfo.ToString().ToLower());
            writer.WriteAttributeString("includeTotalRowCount", _includeTotalRowCount.ToString().ToLower());
            writer.WriteAttributeString("folderId", _FolderID.ToString());
            // Every lookup other than IdDefined is written as userDefault.
            writer.WriteAttributeString("browseLookup", _look_up == BrowseLookUp.IdDefined ? "idDefined" : "userDefault");

            // An ID-defined lookup needs a browse ID; the attributes written so far stay in the
            // writer when this throws.
            if (_look_up == BrowseLookUp.IdDefined && _BrowseID == null)
                throw new XmlCommunicator.UnsuccessfulXmlDataException("Není definován typ a číslo přehledu pro XML zprávu BROWSE.", "", null);

            // Child elements are written in a fixed order: browse ID, bounds, filter, row filter,
            // sort order.
            if (_BrowseID != null)
            {
                _BrowseID.Write(writer);
            }
            if (_Bounds != null)
            {
                _Bounds.Write(writer);
            }
            if (_Filter != null)
            {
                _Filter.writeFilter(writer);
            }
            // An empty row filter writes nothing, so no empty rowFilter element is sent.
            if (_Rowfilter != null && _Rowfilter.RowFilterItems.Count > 0)
            {
                _Rowfilter.WriteRowFilterItems(writer);
            }
			if (_SortOrder!=null)
			{
				_SortOrder.writeXML(writer);
			}
        }

        /// <summary>
        /// A browse request carries no records.
        /// </summary>
        protected override void WriteRecords(XmlWriter writer)
        {
        }

        internal static string ClassName = "BROWSE";
    }
}
