/*
 * Builds a PRINT request from XmlPrintArgs. The constructor copies the print settings and records
 * from the arguments. WriteMessageAttributes then writes the class, report, printer, target and
 * copy count as message attributes, and WriteRecords wraps the base class's WriteRecords output in
 * a RECORDS element.
 */
using System.Collections.Generic;
using System.Xml;

namespace XmlCommunicator
{
    public class XmlPrint : XmlRequest
    {
        private string _PrinterName = string.Empty;
        public string PrinterName
        {
            get { return _PrinterName; }
            set { _PrinterName = value; }
        }

        private Print _PrintTo = Print.Printer;
        public Print PrintTo
        {
            get { return _PrintTo; }
            set { _PrintTo = value; }
        }

        private int _Copies = 1;
        public int Copies
        {
            get { return _Copies; }
            set { _Copies = value; }
        }

        private int _Sablona;
        public int Sablona
        {
            get { return _Sablona; }
            set { _Sablona = value; }
        }

        private int _ClassID;
        public int ClassID
        {
            get { return _ClassID; }
            set { _ClassID = value; }
        }

        internal override string MessageName()
        {
            return "PRINT";
        }

        /// <summary>
        /// All five attributes are always written. A zero ClassID or Sablona appears as "0", and an
        /// empty printer name appears as an empty attribute. Any PrintTo other than Printer is
        /// written as file.
        /// </summary>
        internal override void WriteMessageAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("CLASSID", _ClassID.ToString());
            writer.WriteAttributeString("reportId", _Sablona.ToString());
            writer.WriteAttributeString("printerName", _PrinterName);
            writer.WriteAttributeString("target", _PrintTo == Print.Printer ? "printer" : "file");
            writer.WriteAttributeString("copies", _Copies.ToString());
        }

        /// <summary>
        /// Wraps the base output in RECORDS, with a full end tag even when nothing is inside.
        /// </summary>
        protected override void WriteRecords(XmlWriter writer)
        {
            writer.WriteStartElement("RECORDS");
            base.WriteRecords(writer);
            writer.WriteFullEndElement();
        }

        /// <summary>
        /// Records is taken from arg.Records at construction, so arg must be filled before this
        /// constructor runs.
        /// </summary>
        public XmlPrint(XmlPrintArgs arg) : base ()
        {
            _Sablona = arg.Sablona;
            _ClassID = arg.ClassID;
            _PrinterName = arg.PrinterName;
            _PrintTo = arg.PrintTo;
            _Copies = arg.Copies;
            Records = arg.Records;
        }
    }

    public class XmlPrintArgs
    {
        /// <summary>
        /// Records starts as an empty list so AddRecords can append without a null check.
        /// </summary>
        public XmlPrintArgs()
        {
            this.Records = new List<Record>();
            this.PrintTo = Print.Printer;
        }

        private List<Record> _Records;
        public List<Record> Records
        {
            get { return _Records; }
            set { _Records = value; }
        }

        protected int _ClassID;
        public int ClassID
        {
            get { return _ClassID; }
            set { _ClassID = value; }
        }

        private string _PrinterName = string.Empty;
        public string PrinterName
        {
            get { return _PrinterName; }
            set { _PrinterName = value; }
        }

        private Print _PrintTo;
        public Print PrintTo
        {
            get { return _PrintTo; }
            set { _PrintTo = value; }
        }

        private int _Copies = 1;
        public int Copies
        {
            get { return _Copies; }
            set { _Copies = value; }
        }

        private int _Sablona;
        public int Sablona
        {
            get { return _Sablona; }
            set { _Sablona = value; }
        }

        /// <summary>
        /// Sets ClassID to classNumber and appends one Record per ID. A second call with another
        /// class keeps the earlier records but overwrites ClassID. For example, AddRecords(12, {1,
        /// 2}) gives ClassID 12 and the records (12, 1) and (12, 2).
        /// </summary>
        public void AddRecords(int classNumber, IEnumerable<int> records)
        {
            _ClassID = classNumber;
            foreach (int id in records)
            {
                Records.Add(new Record(classNumber, id));
            }
        }
    }
}
