/*
 * Builds BROWSE, RUN, INSERTUPDATE, DELETE and PRINT requests and reads each one back through Root
 * as XML to check its element names and attributes. Fixed answer strings are then given to
 * XmlResult, MyXmlReader.ReadToDataTable and BrowseResponse to check states, messages, resulted
 * records, typed tables and column captions. Each test builds its own objects, and no state is
 * shared between tests.
 */
using System;
using System.Data.SqlTypes;
using System.Xml;
using Xunit;
using XmlCommunicator;
using Record = XmlCommunicator.Record;
using Attribute = XmlCommunicator.Attribute;

namespace Tests
{
    /// <summary>
    /// Zprávy, které XmlCommunicator píše serveru, a čtení jeho odpovědí; bez serveru.
    /// </summary>
    public class XmlCommunicatorTests
    {
        /// <summary>
        /// GetXML gives the message as a string; LoadXml also checks that the string is well-formed
        /// XML before its root element is returned for the asserts.
        /// </summary>
        private static XmlElement Root(XmlRequest request)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(request.GetXML());
            return doc.DocumentElement;
        }

        [Fact]
        public void BrowseRequestAsWmsBuildsIt()
        {
            // FModul: BrowseLookUp.All is sent as userDefault, BrowseType.Browse as view.
            BrowseRequest request = new BrowseRequest(22264, BrowseLookUp.All, new BrowseID(BrowseType.Browse, 7));
            // One filter item becomes a compareCondition with operator "Equal" and the value as
            // its text, which the check compares after Trim.
            request.RowFilter.RowFilterItems.Add(new RowFilterItem("stav", new CompareFilterCondition(CompareOperator.Equal, "D")));
            request.SortOrder = new SortOrder();
            // SortDirection.Descending is written as direction "desc".
            request.SortOrder.BrowseSortColumns.Add(new SortColumn("datum", SortDirection.Descending));

            XmlElement root = Root(request);
            Assert.Equal("BROWSE", root.Name);
            Assert.Equal("22264", root.GetAttribute("folderId"));
            Assert.Equal("userDefault", root.GetAttribute("browseLookup"));
            XmlElement browseId = (XmlElement)root.GetElementsByTagName("browseId")[0];
            Assert.Equal("view", browseId.GetAttribute("type"));
            XmlElement condition = (XmlElement)root.GetElementsByTagName("compareCondition")[0];
            Assert.Equal("Equal", condition.GetAttribute("operator"));
            Assert.Equal("D", condition.InnerText.Trim());
            XmlElement sort = (XmlElement)root.GetElementsByTagName("sortColumn")[0];
            Assert.Equal("desc", sort.GetAttribute("direction"));
        }

        [Fact]
        public void BrowseRequestByIdWithoutBrowseIdIsRefused()
        {
            // IdDefined with no BrowseID makes GetXML throw UnsuccessfulXmlDataException instead
            // of writing a message.
            BrowseRequest request = new BrowseRequest(1, BrowseLookUp.IdDefined, null);
            Assert.Throws<XmlCommunicator.XmlCommunicator.UnsuccessfulXmlDataException>(() => request.GetXML());
        }

        [Fact]
        public void RunWritesFunctionParametersAndSubjects()
        {
            // Each parameter becomes an attribute of RUN, e.g. code="create_menu", and each
            // SubjectID becomes a RECORD with SUBJECTID.
            XMLRunArgs args = new XMLRunArgs(22680, 22264);
            args.Parametry.Add("code", "create_menu");
            args.SubjectID.Add(42);

            XmlElement root = Root(new XmlRun(args));
            Assert.Equal("RUN", root.Name);
            Assert.Equal("22680", root.GetAttribute("FUNCTIONID"));
            Assert.Equal("22264", root.GetAttribute("CLASSID"));
            Assert.Equal("create_menu", root.GetAttribute("code"));
            XmlElement record = (XmlElement)root.GetElementsByTagName("RECORD")[0];
            Assert.Equal("42", record.GetAttribute("SUBJECTID"));
        }

        [Fact]
        public void InsertUpdateWritesAttributesAndRelations()
        {
            Record record = new Record(22264, 5);
            record.Attributes.Add(new Attribute("poznamka", "text", false));
            // The value is a surrogate pair followed by U+0001; XML 1.0 forbids U+0001, so if it
            // were kept, LoadXml in Root would fail.
            record.Attributes.Add(new Attribute("nazev", "\U00020B9F\u0001", false));
            // RelationSide.Right is written as ORIENTATION "R", and this relation gets action
            // "replace"; of the ids 7 and Null, only 7 is written.
            record.Relations.Add(new Relation(12, RelationSide.Right, false, 100, 0, new SqlInt32[] { 7, SqlInt32.Null }));
            XmlInsertUpdate request = new XmlInsertUpdate();
            request.Records.Add(record);

            XmlElement root = Root(request);
            Assert.Equal("INSERTUPDATE", root.Name);
            XmlElement attribute = (XmlElement)root.GetElementsByTagName("ATTRIBUTE")[0];
            Assert.Equal("poznamka", attribute.GetAttribute("name"));
            Assert.Equal("text", attribute.InnerText);
            // A character above the basic plane stays, a control character goes.
            Assert.Equal("\U00020B9F", root.GetElementsByTagName("ATTRIBUTE")[1].InnerText);
            XmlElement relation = (XmlElement)root.GetElementsByTagName("RELATION")[0];
            Assert.Equal("R", relation.GetAttribute("ORIENTATION"));
            Assert.Equal("replace", relation.GetAttribute("action"));
            // The null id is skipped.
            Assert.Equal(1, relation.GetElementsByTagName("RECORD").Count);
        }

        [Fact]
        public void DeleteAndPrintMessages()
        {
            XmlDelete delete = new XmlDelete();
            // Class 22264, subject 9, written as a RECORD with SUBJECTID "9".
            delete.Records.Add(new Record(22264, 9));
            XmlElement root = Root(delete);
            Assert.Equal("DELETE", root.Name);
            Assert.Equal("9", ((XmlElement)root.GetElementsByTagName("RECORD")[0]).GetAttribute("SUBJECTID"));

            XmlPrintArgs args = new XmlPrintArgs();
            args.Sablona = 3;
            args.AddRecords(22264, new int[] { 9 });
            // With PrintTo not set the target is "printer"; Print.File gives "file", and Sablona
            // is written as reportId.
            Assert.Equal("printer", Root(new XmlPrint(args)).GetAttribute("target"));
            args.PrintTo = Print.File;
            root = Root(new XmlPrint(args));
            Assert.Equal("PRINT", root.Name);
            Assert.Equal("file", root.GetAttribute("target"));
            Assert.Equal("RECORDS", ((XmlElement)root.GetElementsByTagName("RECORD")[0]).ParentNode.Name);
            Assert.Equal("3", root.GetAttribute("reportId"));
        }

        [Fact]
        public void RunResultGivesRecordsAndOutputParams()
        {
            // One resulted record, 123, and an output Datastore with one row, whose second value
            // is marked IsNull.
            XmlResult result = new XmlResult(
                "<RUNRESULT STATE=\"SUCCESS\"><RESULTEDRECORDS><RECORD SUBJECTID=\"123\"/></RESULTEDRECORDS>" +
                "<OUTPUTPARAMS><Datastore TableName=\"T#1\"><Definition><Columns>" +
                "<Column Name=\"pocet_x0020_kusu\" DataType=\"int\"/><Column Name=\"nazev\" DataType=\"string\"/></Columns></Definition>" +
                "<DataRows><DataRow><pocet_x0020_kusu>5</pocet_x0020_kusu><nazev IsNull=\"True\"/></DataRow></DataRows>" +
                "</Datastore></OUTPUTPARAMS></RUNRESULT>");

            Assert.Equal(XmlResult.ResultState.SUCCESS, result.STATE);
            Assert.Equal("123", result.ResultedRecords[0]);
            // The row count is given as the string "1".
            Assert.Equal("1", result.OutputParamsRowCount);
            // The column name "pocet_x0020_kusu" is decoded to "pocet kusu", and the IsNull value
            // becomes DBNull.
            Assert.Equal(5, result.OutputParams.Rows[0]["pocet kusu"]);
            Assert.Equal(DBNull.Value, result.OutputParams.Rows[0]["nazev"]);
        }

        [Fact]
        public void FailedResultMessages()
        {
            // Without STATE the result counts as failed, and the DETAIL text becomes the message.
            XmlResult detail = new XmlResult("<RESULT><DETAIL LEVEL=\"APPLICATION\" errorMessage=\"Doklad neexistuje\"><TEXT>podrobnosti</TEXT></DETAIL></RESULT>");
            Assert.Equal(XmlResult.ResultState.FAIL, detail.STATE);
            // The errorMessage ends in "\r\n", and the TEXT element goes to Detail.
            Assert.Equal("Doklad neexistuje\r\n", detail.Messages.message);
            Assert.Contains("podrobnosti", detail.Messages.Detail);

            // An audit log that is not a success turns its error and warning entries into the message, errors first.
            XmlResult audit = new XmlResult("<RUNRESULT STATE=\"SUCCESS\"><auditlog state=\"successWithWarning\" id=\"8\">" +
                "<entry level=\"application\" severity=\"warning\"><text>pozor</text></entry>" +
                "<entry level=\"application\" severity=\"error\"><text>chyba</text></entry></auditlog></RUNRESULT>");
            // State "successWithWarning" maps to SuccessWithWarning, and the id attribute is read
            // as 8.
            Assert.Equal(XmlResult.AuditlogState.SuccessWithWarning, audit.State);
            Assert.Equal(8, audit.AuditlogID);
            // Each entry becomes a line that starts with a space and ends in "\r\n"; the error
            // comes first although it is written second.
            Assert.Equal(" chyba\r\n pozor\r\n", audit.Messages.message);
        }

        [Fact]
        public void DataSetAnswerReadsColumnsOfRestrictedTypes()
        {
            // A restriction without maxLength (decimal) ends with its type; the next column keeps its own length.
            var dt = MyXmlReader.ReadToDataTable("<NewDataSet><xs:schema id=\"NewDataSet\" xmlns=\"\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">" +
                "<xs:element name=\"Table1\"><xs:complexType><xs:sequence>" +
                "<xs:element name=\"cena\"><xs:simpleType><xs:restriction base=\"xs:decimal\"><xs:totalDigits value=\"18\"/></xs:restriction></xs:simpleType></xs:element>" +
                "<xs:element name=\"nazev\"><xs:simpleType><xs:restriction base=\"xs:string\"><xs:maxLength value=\"20\"/></xs:restriction></xs:simpleType></xs:element>" +
                "</xs:sequence></xs:complexType></xs:element></xs:schema>" +
                "<Table1><cena>12.5</cena><nazev>Krabice</nazev></Table1></NewDataSet>", "Table1");
            // The decimal restriction gives cena a decimal type (12.5m), and nazev takes MaxLength
            // 20 from its own maxLength.
            Assert.Equal(12.5m, dt.Rows[0]["cena"]);
            Assert.Equal("Krabice", dt.Rows[0]["nazev"]);
            Assert.Equal(20, dt.Columns["nazev"].MaxLength);
        }

        [Fact]
        public void BrowseResponseReadsTableAndCaptions()
        {
            BrowseResponse response = new BrowseResponse();
            // Rows are given as DataRow attributes; the first row has skryty="" and the second
            // leaves it out.
            response.ReadXml("<BROWSERESULT STATE=\"SUCCESS\"><browse id=\"7\" folderId=\"22264\" classId=\"3\" name=\"Zpravy\">" +
                "<rowsInfo totalIndexCount=\"2\"><rowInfoIncidence><ranges><range lowerBound=\"1\" upperBound=\"2\"/></ranges></rowInfoIncidence></rowsInfo>" +
                "<columnsInfo><column name=\"id\" headerText=\"ID\" visible=\"false\"/><column name=\"text_zpravy\" headerText=\"Text_zpravy\" visible=\"true\"/>" +
                "<column name=\"skryty\" headerText=\"Skryty\" visible=\"false\"/></columnsInfo>" +
                "<data><Datastore TableName=\"Zpravy\"><Definition><Columns><Column Name=\"id\" DataType=\"int\"/>" +
                "<Column Name=\"text_zpravy\" DataType=\"string\"/><Column Name=\"skryty\" DataType=\"string\"/></Columns></Definition>" +
                "<DataRows><DataRow id=\"1\" text_zpravy=\"Ahoj\" skryty=\"\"/><DataRow id=\"2\" text_zpravy=\"Nazdar\"/></DataRows></Datastore></data>" +
                "</browse></BROWSERESULT>");

            Assert.Equal(XmlResult.ResultState.SUCCESS, response.AuditLog.STATE);
            Assert.Equal(22264, response.Browse.Folder);
            // totalIndexCount 2 is read as RowCount, and folderId as Browse.Folder.
            Assert.Equal(2, response.rowsInfo.RowCount);
            Assert.Equal(2, response.Table.Rows.Count);
            Assert.Equal("Nazdar", response.Table.Rows[1]["text_zpravy"]);
            // The empty skryty attribute is read as DBNull, not as an empty string.
            Assert.Equal(DBNull.Value, response.Table.Rows[0]["skryty"]);
            // The first column is always visible; '_' in a header becomes a space; hidden columns get no header text.
            Assert.Equal("ID", response.Table.Columns["id"].Caption);
            Assert.Equal("Text zpravy", response.Table.Columns["text_zpravy"].Caption);
            Assert.NotEqual("Skryty", response.Table.Columns["skryty"].Caption);
        }
    }
}
