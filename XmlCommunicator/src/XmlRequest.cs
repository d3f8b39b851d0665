using System.Xml;
using System.Text.RegularExpressions;
using System.Text;
using System.Collections.Generic;
using System;

namespace XmlCommunicator
{
	public abstract class XmlRequest
	{
		private List<Record> _Records = new List<Record>();
	    private AdHocFilter _AHFilter = null;

	    internal abstract string MessageName();

	    internal abstract void WriteMessageAttributes(XmlWriter writer);

	    public AdHocFilter AHFilter
	    {
	        get { return _AHFilter; }
	        set { _AHFilter = value; }
	    }

	    protected virtual void WriteAdHocFilter(XmlWriter writer)
	    {
	        if (_AHFilter != null)
	            _AHFilter.WriteFilter(writer);
	    }

	    public List<Record> Records
	    {
	        get { return _Records; }
	        // Setting null makes WriteRecords throw when the message is built.
	        set { _Records = value; }
	    }

		protected virtual void WriteRecords(XmlWriter writer)
		{
		    foreach (Record r in _Records)
		    {
		        r.WriteRecord(writer);
		    }
		}

		public static XmlWriterSettings GetXmlWriterSettings()
		{
			XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
			// The writer throws on characters XML forbids; callers can strip them first with
			// CleanInvalidXmlChars.
			xmlWriterSettings.CheckCharacters = true;
			xmlWriterSettings.Indent = true;
			xmlWriterSettings.NewLineOnAttributes = true;
			return xmlWriterSettings;
		}

	    //http://www.w3.org/International/questions/qa-controls

		public static string CleanInvalidXmlChars(string text)
		{
            // From xml spec valid chars: 
            // #x9 | #xA | #xD | [#x20-#xD7FF] | [#xE000-#xFFFD] | [#x10000-#x10FFFF] 
            // any Unicode character, excluding the surrogate blocks, FFFE, and FFFF. 
            // Characters above FFFF are surrogate pairs in a string: a pair stays, a lone surrogate goes.
            string re = @"[^\u0009\u000A\u000D\u0020-\uD7FF\uE000-\uFFFD\uD800-\uDFFF]|[\uD800-\uDBFF](?![\uDC00-\uDFFF])|(?<![\uD800-\uDBFF])[\uDC00-\uDFFF]";
            // Matches are removed, not replaced, so the text can get shorter.
            return Regex.Replace(text, re, ""); 
        }

        //note that all the other parts of documents can be set up front, the Records must be assembled by the caller
		public string GetXML()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			using (XmlWriter xmlWriter = XmlWriter.Create(sb, GetXmlWriterSettings()))
			{
				xmlWriter.WriteStartDocument();
				xmlWriter.WriteStartElement(MessageName());

				// Attributes must be written before any child element or XmlWriter throws, so this
				// stays ahead of records and filter.
				WriteMessageAttributes(xmlWriter);

			    WriteRecords(xmlWriter);

			    WriteAdHocFilter(xmlWriter);
                
                xmlWriter.WriteEndElement();
				xmlWriter.WriteEndDocument();
				// Close flushes the writer into sb; reading sb before this could return a
				// truncated message.
				xmlWriter.Close();
				return sb.ToString();
			}
		}

		public XmlResult Process(XmlConnector xmlConnector)
		{
		    string response = xmlConnector.ProcessXml(this.GetXML());
		    return new XmlResult(response);
		}
	}
}
