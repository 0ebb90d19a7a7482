// Stand-in for the accounting program's qbXML request processor (Interop.QBXMLRP2), which can't be
// had here. It answers queries from a stand-in company file: an XML file whose root holds the
// company's data as qbXML ...Ret elements. The open company file is the one that the environment
// variable STANDIN_COMPANY_FILE names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;

namespace Interop.QBXMLRP2
{
    public enum QBFileMode
    {
        qbFileOpenDoNotCare
    }

    public class RequestProcessor2Class
    {
        private const string QueryRequestSuffix = "QueryRq";

        private readonly Dictionary<string, string> _sessionFiles = new Dictionary<string, string>();

        public void OpenConnection(string appID, string appName)
        {
        }

        /// <summary>
        /// An empty name means the company file that the accounting program has open.
        /// </summary>
        public string BeginSession(string qbFileName, QBFileMode reqFileMode)
        {
            string companyFile = string.IsNullOrEmpty(qbFileName)
                ? Environment.GetEnvironmentVariable("STANDIN_COMPANY_FILE")
                : qbFileName;
            if (string.IsNullOrEmpty(companyFile) || !File.Exists(companyFile))
            {
                throw new COMException("Could not begin a session: no company file is open.");
            }

            string ticket = Guid.NewGuid().ToString();
            _sessionFiles[ticket] = companyFile;
            return ticket;
        }

        public string ProcessRequest(string ticket, string inputRequest)
        {
            if (ticket == null || !_sessionFiles.TryGetValue(ticket, out string companyFile))
            {
                throw new COMException("The ticket does not name an open session.");
            }

            XDocument request;
            try
            {
                request = XDocument.Parse(inputRequest);
            }
            catch (XmlException ex)
            {
                throw new COMException("The request is not well-formed XML: " + ex.Message);
            }

            XElement company = XDocument.Load(companyFile).Root;
            XElement responses = new XElement("QBXMLMsgsRs");
            IEnumerable<XElement> queries = request.Root.Elements("QBXMLMsgsRq").Elements()
                .Where(element => element.Name.LocalName.EndsWith(QueryRequestSuffix, StringComparison.Ordinal));
            foreach (XElement query in queries)
            {
                string objectName = query.Name.LocalName.Substring(0, query.Name.LocalName.Length - QueryRequestSuffix.Length);
                List<XElement> found = company.Elements(objectName + "Ret").Select(ret => new XElement(ret)).ToList();
                // A missing requestID is null, which XElement leaves out.
                responses.Add(new XElement(objectName + "QueryRs",
                    query.Attribute("requestID"),
                    new XAttribute("statusCode", found.Count > 0 ? "0" : "1"),
                    new XAttribute("statusSeverity", "Info"),
                    new XAttribute("statusMessage", found.Count > 0 ? "Status OK" : "A query request did not find a matching object."),
                    found));
            }

            return "<?xml version=\"1.0\" ?>" + new XElement("QBXML", responses).ToString(SaveOptions.DisableFormatting);
        }

        public void EndSession(string ticket)
        {
            _sessionFiles.Remove(ticket);
        }

        public void CloseConnection()
        {
        }
    }
}
