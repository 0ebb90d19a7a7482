namespace QfmExternalCommunication
{
    using System;
    using System.Text;
    using System.Xml;
    using System.Xml.XPath;
    using QfmCommon.Exceptions;
    using QfmExternalCommunication.Properties;

    /// <summary>
    /// Class to store QuickBooks client information.
    /// </summary>
    public class ClientInfo
    {
        private const string _companyNameNode = "CompanyName";
        /// <summary>
        /// The ".//" prefix matches CompanyRet at any depth within the QBXML response.
        /// </summary>
        private const string _companyRetNode = ".//CompanyRet";
        private const string _firstMonthFiscalNode = "FirstMonthFiscalYear";
        private const string _firstMonthIncomeTaxNode = "FirstMonthIncomeTaxYear";
        private const string _legalNameNode = "LegalCompanyName";
        private const string _servicesNode = "Service";
        private const string _subscribedNode = "SubscribedServices";
        private const string _taxFormNode = "TaxForm";

        private string _companyName;
        private string _firstMonthFiscalYear;
        private string _firstMonthIncomeTaxYear;
        private string _legalCompanyName;
        /// <summary>
        /// Services and TaxForm have no setters, so they start empty and change only when a
        /// response is parsed.
        /// </summary>
        private string _services = string.Empty;
        private string _taxForm = string.Empty;

        #region Properties
        /// <summary>
        /// Gets/sets company name.
        /// </summary>
        public string CompanyName
        {
            get { return _companyName; }
            set { _companyName = value; }
        }

        /// <summary>
        /// Gets/sets the first month of the fiscal year.
        /// </summary>
        public string FirstMonthFiscalYear
        {
            get { return _firstMonthFiscalYear; }
            set { _firstMonthFiscalYear = value; }
        }

        /// <summary>
        /// Gets/sets the first month of the income tax fiscal year.
        /// </summary>
        public string FirstMonthIncomeTaxYear
        {
            get { return _firstMonthIncomeTaxYear; }
            set { _firstMonthIncomeTaxYear = value; }
        }

        /// <summary>
        /// Gets/sets legal company name.
        /// </summary>
        public string LegalCompanyName
        {
            get { return _legalCompanyName; }
            set { _legalCompanyName = value; }
        }

        /// <summary>
        /// Gets list of currently subscribed services.
        /// </summary>
        public string Services
        {
            get { return _services; }
        }

        public string TaxForm
        {
            get { return _taxForm; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// All settable text fields start empty, so a ClientInfo built without XML never returns
        /// null for them.
        /// </summary>
        public ClientInfo()
        {
            _companyName = string.Empty;
            _legalCompanyName = string.Empty;
            _firstMonthFiscalYear = string.Empty;
            _firstMonthIncomeTaxYear = string.Empty;
        }

        public ClientInfo(string qbXml) : this()
        {
            // Null and empty responses are both rejected before parsing.
            if (String.IsNullOrEmpty(qbXml))
            {
                throw new ArgumentNullException("qbXml");
            }

            ParseQBResponse(qbXml);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Parses the result from our QBSDK query to find the user settings
        /// </summary>
        /// <param name="qbXml">Results from query (as a string)</param>
        private void ParseQBResponse(string qbXml)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(qbXml);

                XmlNode companyRetNode = xmlDoc.SelectSingleNode(_companyRetNode);
                // Without a CompanyRet node every field keeps its empty default, and both month
                // fields stay empty rather than taking the January default.
                if(companyRetNode != null)
                {
                    XPathNavigator nodeNavigator = companyRetNode.CreateNavigator();

                    _companyName = QBDataAccess.GetChildPathValue(nodeNavigator, _companyNameNode);
                    _legalCompanyName = QBDataAccess.GetChildPathValue(nodeNavigator, _legalNameNode);
                    // Month fields go through GetMonth so that a missing or empty tag becomes the
                    // default month instead of an empty string.
                    _firstMonthFiscalYear = GetMonth(companyRetNode, _firstMonthFiscalNode);
                    _firstMonthIncomeTaxYear = GetMonth(companyRetNode, _firstMonthIncomeTaxNode);
                    _taxForm = QBDataAccess.GetChildPathValue(nodeNavigator, _taxFormNode);
                    // Services are read from the navigator because they need a descendant search
                    // rather than a single child value.
                    _services = GetServices(nodeNavigator);
                }
            }
            catch (XmlException xmlE)
            {
                // Only XML syntax errors are wrapped here; missing elements just leave defaults in
                // place.
                throw new QfmException(ErrorResource.SdkInvalidResult, xmlE);
            }
        }

        /// <summary>
        /// Get month. Default to 'January' if parameters are empty.
        /// </summary>
        /// <param name="companyNode">Company Preferences Node</param>
        /// <param name="tag">specific month tag</param>
        /// <returns>(extracted from the XML node or, January if the value cannot be determined)</returns>
        private static string GetMonth(XmlNode companyNode, string tag)
        {
            // GetChildPathValue returns an empty string when the tag is absent, which is what
            // triggers the default below.
            string month = QBDataAccess.GetChildPathValue(companyNode.CreateNavigator(), tag);
            if (String.IsNullOrEmpty(month))
            {
                return (QBResource.DefaultMonth);
            }
            return month;
        }

        /// <summary>
        /// Extracts information about subscribed services to be displayed in the Client properties.
        /// </summary>
        /// <param name="nodeNavigator">QBXML navigator object.</param>
        /// <returns>List of active subscribed services.</returns>
        private static string GetServices(XPathNavigator nodeNavigator)
        {
            // With no SubscribedServices element the result is an empty string, not null.
            XPathNavigator subscribedServicesNode = nodeNavigator.SelectSingleNode(_subscribedNode);
            if (subscribedServicesNode == null)
            {
                return string.Empty;
            }
            // Searches all descendants named Service, matching elements only with no namespace,
            // and includes the starting node itself if it has that name.
            XPathNodeIterator servicesIter = subscribedServicesNode.SelectDescendants(_servicesNode, "", true);
            StringBuilder servicesListBuilder = new StringBuilder();
            string separator = string.Empty;
            while (servicesIter.MoveNext())
            {
                XPathNavigator servicesNavigator = servicesIter.Current;
                string serviceName = QBDataAccess.GetChildPathValue(servicesNavigator, "Name");
                string serviceDomain = QBDataAccess.GetChildPathValue(servicesNavigator, "Domain");
                string serviceStatus = QBDataAccess.GetChildPathValue(servicesNavigator, "ServiceStatus");
                // Only services whose status is "Active", in any case, are listed; the others are
                // skipped.
                if (String.Equals(serviceStatus, "Active", StringComparison.CurrentCultureIgnoreCase))
                {
                    //only upadte the list when the service is active
                    servicesListBuilder.Append(separator + serviceName);
                    // The separator is set only after the first name, so two active services "A"
                    // and "B" give "A, B" with no leading comma.
                    separator = ", ";
                }
            }
            // Returns an empty string when no service is active.
            return servicesListBuilder.ToString();
        }
        #endregion
    }
}
