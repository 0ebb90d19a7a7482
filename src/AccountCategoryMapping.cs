namespace QfmExternalCommunication
{
    using System;
    using System.Linq;
    using System.Xml;
    using QfmCommon.Exceptions;
    using QfmExternalCommunication.Properties;
    using System.Xml.XPath;

    /// <summary>
    /// Class to store QuickBooks Accountant's 1099 Category to quickbooks account mappings.
    /// </summary>
    public class AccountCategoryMapping
    {
        /// <summary>
        /// The leading ".//" finds the return node at any depth, so the QBXML envelope around it
        /// need not be matched.
        /// </summary>
        private const string _accountMappingRetNode = ".//Form1099CategoryAccountMappingRet";
        private const string _filing1099MiscNode = "IsFiling1099Misc";

        /// <summary>
        /// Stays empty when the response has no mapping node, so callers never see null after
        /// construction.
        /// </summary>
        private string _isFiling1099Misc;

        /// <summary>
        /// Gets/sets whether QuickBooks is filing 1099Misc forms.
        /// </summary>
        public string IsFiling1099Misc
        {
            get { return _isFiling1099Misc; }
            set { _isFiling1099Misc = value; }
        }

        #region constructors
        public AccountCategoryMapping()
        {
            _isFiling1099Misc = string.Empty;
        }

        public AccountCategoryMapping(string qbXml) : this()
        {
            // An empty response is rejected here as well as null, before any XML parsing.
            if(String.IsNullOrEmpty(qbXml))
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
            // Reset before parsing so a response without the mapping node leaves an empty string
            // rather than an earlier value.
            _isFiling1099Misc = string.Empty;
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(qbXml);

                // With no match the flag stays empty and no exception is raised.
                XmlNode accountMappingRet = xmlDoc.SelectSingleNode(_accountMappingRetNode);
                if(accountMappingRet != null)
                {
                    XPathNavigator nodeNavigator = accountMappingRet.CreateNavigator();
                    _isFiling1099Misc = QBDataAccess.GetChildPathValue(nodeNavigator, _filing1099MiscNode);
                }

            }
            catch (XmlException xmlE)
            {
                // Malformed XML is rethrown as QfmException carrying the original XmlException as
                // the inner exception.
                throw new QfmException(ErrorResource.SdkInvalidResult, xmlE);
            }
        }
        #endregion
    }
}
