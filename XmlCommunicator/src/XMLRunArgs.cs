/*
 * Carries the inputs of one run call: function and class identifiers, subject ids, named
 * parameters, records and user tables, and two flags for suppressing messages. The parameterless
 * constructor creates every collection empty, suppresses success messages and leaves warnings
 * shown. The two-argument constructor runs it first, then sets FunctionID and ClassID.
 */
using System.Data;
using System.Collections.Generic;

namespace XmlCommunicator
{
    public class XMLRunArgs
    {
        public List<DataTable> UserData;
        public List<Record> Records { get { return _records; } set { _records = value; } }
        public string SelectName;
        public int FunctionID;
        public string FunctionName;
        public int ClassID;
        public int FolderID;
        public bool SuppressSuccessMsg;
        public bool SuppressWarningMsg;
        public List<int> SubjectID;
        public Dictionary<string, object> Parametry;
        public List<Record> StoredParams;

        private List<Record> _records = new List<Record>();

        public XMLRunArgs()
        {
            SuppressSuccessMsg = true;
            SuppressWarningMsg = false;
            Parametry = new Dictionary<string, object>();
            SubjectID = new List<int>();
            StoredParams = new List<Record>();
            UserData = new List<DataTable>();
        }

        public XMLRunArgs(int functionID, int classnumber) : this()
        {
            FunctionID = functionID;
            ClassID = classnumber;
        }
    }
}
