/*
 * Turns an XML result message into read-only properties: overall state, subject ID lists, failure
 * texts, audit log texts, an output-parameter table and a combined user message. Both constructors
 * lead to _XmlResult, which reads the root's STATE attribute, then RESULTEDRECORDS or RECORD
 * elements, OUTPUTPARAMS through _FillOutputParams, DETAIL elements and the first auditlog
 * element, appending to the string fields. Warning_Error_Message has to run last, because it
 * builds Messages from the texts gathered by the earlier steps. All state is set during
 * construction and is never changed afterwards.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;

namespace XmlCommunicator
{
	public class XmlResult
	{
      #region Evaluate members

      private int _AuditlogID;
      public string AuditlogTextApp { get { return _AuditlogTextApp; } }
      public string AuditlogTextSys { get { return _AuditlogTextSys; } }
      public int AuditlogID { get { return _AuditlogID; } }
      public AuditlogState State { get { return _State; } }
      public ResultState STATE { get { return _STATE; } }
      public ArrayList ResultedRecords { get { return _ResultedRecords; } }
      public ArrayList Records { get { return _Records; } }
      public string FailTextApp { get { return _FailTextApp; } }
      public string FailTextSys { get { return _FailTextSys; } }
      public string FailTextAppDetail { get { return _FailTextAppDetail; } }
      public string FailTextSysDetail { get { return _FailTextSysDetail; } }
      public DataTable OutputParams { get { return _OutputParams; } }
      public string OutputParamsRowCount { get { return _OutputParamsRowCount; } }
      public XmlResult.hlaseni Messages { get { return _Messages; } }

      private string _AuditlogTextApp = "";
      private string _AuditlogTextSys = "";
      private ArrayList _ResultedRecords = new ArrayList();
      private ArrayList _Records = new ArrayList();
      private string _FailTextApp = "";
      private string _FailTextSys = "";
      private string _FailTextAppDetail = "";
      private string _FailTextSysDetail = "";
      private DataTable _OutputParams;
      private string _OutputParamsRowCount = string.Empty;
      private XmlResult.hlaseni _Messages;

      public struct hlaseni
      {
         public string message;
         public string Detail;
      }
      
      public enum AuditlogState
      {
         Success,
         SuccessWithWarning,
         SuccessWithError,
         Fail
      }
      
      public enum ResultState
      {
         SUCCESS,
         FAIL
      }

      /// <summary>
      /// Without an auditlog element, or with an unrecognised state value, this keeps the enum
      /// default Success. That default stops Warning_Error_Message from reading the audit text.
      /// </summary>
      private AuditlogState _State;
      private ResultState _STATE;
      private string _RawXML;
      public string RawXML { get { return _RawXML; } }

      #endregion

      public XmlResult(XmlElement mainElement)
      {
         _XmlResult(mainElement);
      }

      /// <summary>
      /// For a null or empty string nothing is parsed: STATE stays SUCCESS, the lists stay empty,
      /// OutputParams stays null and Messages holds null strings.
      /// </summary>
      public XmlResult(string xml)
      {
         _RawXML = xml;

         if (!string.IsNullOrEmpty(_RawXML))
         {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(_RawXML);
            _XmlResult(doc.DocumentElement);
         }
      }

      #region Evaluate

      private void _XmlResult(XmlElement mainElement)
      {
         string level = "";
         string severity = "";
         XmlNodeList nl;
         XmlElement element;
         XmlElement auditLogElement;
         XmlNodeList nl2;

         // GetAttribute returns an empty string when STATE is missing, so a missing value or any
         // value other than the two listed counts as FAIL.
         switch (mainElement.GetAttribute("STATE"))
         {
            case "SUCCESS":
               _STATE = ResultState.SUCCESS;
               break;
            case "FAIL":
               _STATE = ResultState.FAIL;
               break;
            default:
               _STATE = ResultState.FAIL;
               break;
         }

         // GetElementsByTagName searches all descendants, not only direct children. Only the first
         // RESULTEDRECORDS element is used.
         nl = mainElement.GetElementsByTagName("RESULTEDRECORDS");
         if (nl.Count > 0)
         {
            element = (XmlElement)nl[0];
            nl2    = element.GetElementsByTagName("RECORD");
            foreach (XmlElement item in nl2)
            {
               _ResultedRecords.Add(item.GetAttribute("SUBJECTID"));
            }
         }
         else
         {
            if (mainElement.Name != "RUNRESULT")
            {
               nl2 = mainElement.GetElementsByTagName("RECORD");
               foreach (XmlElement item in nl2)
               {
                  _ResultedRecords.Add(item.GetAttribute("SUBJECTID"));
               }
            }
         }

         nl = mainElement.GetElementsByTagName("OUTPUTPARAMS");
         if (nl.Count > 0) _FillOutputParams(nl);

         nl = mainElement.GetElementsByTagName("DETAIL");
         if (nl.Count > 0)
         {
            foreach (XmlElement item in nl)
            {
               level = item.GetAttribute("LEVEL");

               // Any LEVEL other than APPLICATION, including a missing one, adds to the system
               // text. Each DETAIL element contributes one line, which is empty when errorMessage
               // is absent.
               if (level == "APPLICATION") _FailTextApp += (item.GetAttribute("errorMessage") + "\r\n"); else _FailTextSys += (item.GetAttribute("errorMessage") + "\r\n");

               foreach (XmlElement item2 in item.ChildNodes)
               {
                  // Detail TEXT is kept only for LEVEL exactly APPLICATION or SYSTEM, so a DETAIL
                  // with another level adds to FailTextSys but to neither detail text.
                  if (item2.Name == "TEXT" && level == "APPLICATION") _FailTextAppDetail += item2.InnerText + "\r\n";
                  else if (item2.Name == "TEXT" && level == "SYSTEM") _FailTextSysDetail += item2.InnerText + "\r\n";
               
                  // Only RECORD elements that are direct children of a DETAIL are added here.
                  if (item2.Name == "RECORD") _Records.Add(item2.GetAttribute("SUBJECTID"));
               }
            }
         }


         nl = mainElement.GetElementsByTagName("auditlog");
         if (nl.Count > 0)
         {
            auditLogElement = (XmlElement)nl[0];
            // Both "fail" and "failure" map to Fail. Any other value leaves _State unchanged.
            switch (auditLogElement.GetAttribute("state"))
            {
               case "success":
			          _State = AuditlogState.Success;
					break;
				   case "successWithWarning":
					   _State = AuditlogState.SuccessWithWarning;
					break;
				   case "successWithError":
					   _State = AuditlogState.SuccessWithError;
					break;
				   case "fail":
				   case "failure":
                  _State = AuditlogState.Fail;
					break;
            }

            // A missing id gives an empty string, and Convert.ToInt32 throws FormatException for
            // it, which ends construction.
            _AuditlogID = Convert.ToInt32(auditLogElement.GetAttribute("id"));

            foreach (XmlElement item in auditLogElement.GetElementsByTagName("entry"))
            {
               level = item.GetAttribute("level");
               severity = item.GetAttribute("severity");

               foreach (XmlNode item2 in item.ChildNodes)
               {
                  // Each line gets the form "(severity) text". For example, severity "error" with
                  // text "Disk full" gives "(error) Disk full\r\n". Warning_Error_Message relies
                  // on these bracketed markers.
                  if (item2.Name == "text" && level == "application") this._AuditlogTextApp += "(" + severity + ") " + item2.InnerText + "\r\n";
                  else if (item2.Name == "text" && level == "system") this._AuditlogTextSys += "(" + severity + ") " + item2.InnerText + "\r\n";
               }
            }


         }

         // Passes this instance so that the message is built from the fields filled in above.
         Warning_Error_Message(this, out _Messages);
      }


      /// <summary>
      /// Builds _OutputParams from the first Datastore under the first OUTPUTPARAMS element. Any
      /// exception, including the one for a bad column definition, is rethrown as
      /// UnsuccessfulXmlDataException with the original exception as its inner exception.
      /// </summary>
      private void _FillOutputParams(XmlNodeList xnl)
      {
         try
         {
            if (xnl.Count > 0)
            {
               XmlNodeList nl2;
               XmlElement element;

               XmlNodeList xnlDatastore = ((XmlElement)xnl[0]).GetElementsByTagName("Datastore");

               if (xnlDatastore.Count > 0)
               {
                  string tableName = ((XmlElement)xnlDatastore[0]).GetAttribute("TableName");
                  // A TableName of "Orders#25" gives the table name "Orders" and
                  // OutputParamsRowCount "25". Without a '#', the row count stays empty.
                  string[] tableNames = tableName.Split(new char[] { '#' });
                  _OutputParams = new DataTable(tableNames[0]);

                  if (tableNames.Length > 1) _OutputParamsRowCount = tableNames[1];

                  XmlNodeList xnlDefinition = ((XmlElement)xnlDatastore[0]).GetElementsByTagName("Definition");
                  if (xnlDefinition.Count > 0)
                  {
                     XmlNodeList xnlColumns = ((XmlElement)xnlDefinition[0]).GetElementsByTagName("Columns");

                     if (xnlColumns.Count > 0)
                     {
                        XmlNodeList xnlColumn = ((XmlElement)xnlColumns[0]).GetElementsByTagName("Column");

                        foreach (XmlElement item in xnlColumn)
                        {
                           string columnName = item.GetAttribute("Name");
                           string columnType = item.GetAttribute("DataType");

                           if (!string.IsNullOrEmpty(columnName) && !string.IsNullOrEmpty(columnType))
                           {
                              // The column type comes from the Type returned by
                              // XmlDataTypeNameInverse for the DataType text.
                              _OutputParams.Columns.Add(columnName, XmlCommunicator.XmlDataTypeNameInverse(columnType));
                           }
                           else
                           {
                              throw (new XmlCommunicator.UnsuccessfulXmlDataException("Chyba při zpracování výstupních parametrů XML zprávy.", "Definice columnu neobsahuje název nebo datový typ.", null));
                           }

                        }
                     }
                  }

                  XmlNodeList xnlDataRows = ((XmlElement)xnlDatastore[0]).GetElementsByTagName("DataRows");

                  if (xnlDataRows.Count > 0)
                  {
                     XmlNodeList xnlDataRow = ((XmlElement)xnlDataRows[0]).GetElementsByTagName("DataRow");

                     foreach (XmlElement item in xnlDataRow)
                     {
                        DataRow row = OutputParams.NewRow();

                        foreach (DataColumn col in OutputParams.Columns)
                        {
                           nl2 = item.GetElementsByTagName(col.ColumnName);
                           if (nl2.Count > 0)
                           {
                              element = (XmlElement)nl2[0];
                              // A cell whose element is missing, or is marked IsNull="True", keeps
                              // the NewRow default value.
                              if (element.GetAttribute("IsNull") != "True")
                              {
                                 if (col.DataType == typeof(Byte[]))
                                    row[col.ColumnName] = Convert.FromBase64String(element.InnerText);
                                 else
                                    row[col.ColumnName] = Convert.ChangeType(element.InnerText, col.DataType, System.Globalization.CultureInfo.InvariantCulture);
                              }
                           }
                        }

                        _OutputParams.Rows.Add(row);
                     }
                  }

                  // DecodeName turns an escaped name like "Order_x0020_Date" back into "Order
                  // Date".
                  foreach (DataColumn col in _OutputParams.Columns)
                     col.ColumnName = XmlConvert.DecodeName(col.ColumnName);
               }
            }
         }
         catch (Exception ex)
         {
            throw (new XmlCommunicator.UnsuccessfulXmlDataException("Chyba při zpracování výstupních parametrů XML zprávy.", ex.Message, ex));
         }
      }

      #endregion

      /// <summary>
      /// Returns true only if the text contains at least one word character. "\r\n" or " - " give
      /// false, while "a" gives true.
      /// </summary>
      public bool IsNotEmpty(string message)
      {
         if (string.IsNullOrEmpty(message)) return false;

         System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@".*\w+.*");
         return r.IsMatch(message);
      }

      /// <summary>
      /// Fills msg from the audit log when the audit state is not Success. If that gives no
      /// readable text and STATE is FAIL, it falls back to the DETAIL failure texts.
      /// </summary>
      private void Warning_Error_Message(XmlResult result, out XmlResult.hlaseni msg)
      {
         // An out parameter must be assigned before the method returns, so both fields start out
         // empty.
         msg.message = msg.Detail = string.Empty;

         if (result.State != XmlResult.AuditlogState.Success)
         {
            System.Text.RegularExpressions.MatchCollection match = System.Text.RegularExpressions.Regex.Matches(result.AuditlogTextApp, @"(\(error\))|(\(info\))|(\(warning\))");
            if (match.Count > 0)
            {
               string zprava_error = "";
               string zprava_warning = "";

               for (int i = 0; i < match.Count; i++)
               {
                  if ((match[i].Value.Equals("(error)") || match[i].Value.Equals("(warning)")))
                  {
                     int start = match[i].Index + match[i].Value.Length;
                     // A segment runs from the end of its marker to the start of the next marker
                     // of any kind, or to the end of the text. For "(warning) Low\r\n(error)
                     // Bad\r\n(info) ok\r\n", the error part is " Bad\r\n" and the warning part is
                     // " Low\r\n".
                     int end = ((i + 1) < match.Count) ? match[i + 1].Index : result.AuditlogTextApp.Length;

                     if (match[i].Value.Equals("(error)"))
                     {
                        zprava_error += result.AuditlogTextApp.Substring(start, end - start);
                     }
                     else
                     {
                        zprava_warning += result.AuditlogTextApp.Substring(start, end - start);
                     }
                  }
               }

               // Errors always come before warnings, and info segments are dropped. The example
               // above gives " Bad\r\n Low\r\n".
               msg.message = zprava_error + zprava_warning;
            }

            msg.Detail = result.AuditlogTextApp + "\r\n" + result.AuditlogTextSys;
         }

         if (!result.IsNotEmpty(msg.message) && result.STATE == XmlResult.ResultState.FAIL)
         {
            // The first text that has a word character wins, in this order: application summary,
            // application detail, system summary, system detail.
            if (result.IsNotEmpty(result.FailTextApp)) msg.message = result.FailTextApp;
            else if (result.IsNotEmpty(result.FailTextAppDetail)) msg.message = result.FailTextAppDetail;
            else if (result.IsNotEmpty(result.FailTextSys)) msg.message = result.FailTextSys;
            else if (result.IsNotEmpty(result.FailTextSysDetail)) msg.message = result.FailTextSysDetail;

            // This replaces any audit-based Detail set above.
            msg.Detail = result.FailTextAppDetail + "\r\n" + result.FailTextSysDetail;
         }
      }
   }
}
