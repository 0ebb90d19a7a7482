namespace QfmExternalCommunication
{
    using System;
    using QfmExternalCommunication.Properties;
    using System.Xml;
    using QfmCommon.Exceptions;

    /// <summary>
    /// Class contains preferences extracted from QuickBooks.
    /// </summary>
    public class QBPreferences
    {
        #region Constants
        /// <summary>
        /// Each path starts with ".//" so PreferencesRet is found at any depth in the response.
        /// </summary>
        private const string _closingDateNode = ".//PreferencesRet/AccountingPreferences/ClosingDate";
        private const string _reportBasisNode = ".//PreferencesRet/ReportsPreferences/SummaryReportBasis";
        private const string _salesTaxNode = ".//PreferencesRet/SalesTaxPreferences/PaySalesTax";
        #endregion

        #region Private Fields
        private string _closingDate;
        private string _salesTaxInterval;
        private string _summaryReportBasis;
        #endregion

        #region Properties
        /// <summary>
        /// Gets/sets the QuickBook's closing date.
        /// </summary>
        public string ClosingDate
        {
            get
            {
                return _closingDate;
            }
            set
            {
                _closingDate = value;
            }
        }

        /// <summary>
        /// Gets/sets the Sales tax frequencey (interval).
        /// </summary>
        public string SalesTaxInterval
        {
            get
            {
                return _salesTaxInterval;
            }
            set
            {
                _salesTaxInterval = value;
            }
        }

        /// <summary>
        /// Gets/sets the Summary reports Basis setting. Default is "None".
        /// </summary>
        public string SummaryReportBasis
        {
            get
            {
                return _summaryReportBasis;
            }
            set
            {
                _summaryReportBasis = value;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// QBPreferences constructor.
        /// </summary>
        public QBPreferences()
        {
            // Defaults apply to a parameterless instance; ClosingDate is not set here and stays
            // null until a response is parsed.
            _summaryReportBasis = "None";
            _salesTaxInterval = string.Empty;
        }

        /// <summary>
        /// QBPreferences constructor, initialize with QuickBooks reply info.
        /// </summary>
        /// <param name="qbResponse">Query response.</param>
        public QBPreferences(string qbResponse) : this()
        {
            // Null and empty responses are both rejected before parsing.
            if(String.IsNullOrEmpty(qbResponse))
            {
                throw new ArgumentNullException("qbResponse");
            }

            ExtractQBPreferences(qbResponse);
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Tranforms XML preferences document into a QBPreferences object.
        /// </summary>
        /// <param name="qbXml">Query response.</param>
        private void ExtractQBPreferences(string qbXml)
        {
            // Fields are reset first so that values missing from this response fall back to the
            // defaults.
            _closingDate = string.Empty;
            _salesTaxInterval = string.Empty;
            _summaryReportBasis = "None";

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(qbXml);

                _closingDate = GetInfoFromNode(_closingDateNode, xmlDoc, string.Empty);
                _salesTaxInterval = GetInfoFromNode(_salesTaxNode, xmlDoc, string.Empty);
                // The report basis falls back to "None", matching the parameterless constructor,
                // while the other two fall back to empty strings.
                _summaryReportBasis = GetInfoFromNode(_reportBasisNode, xmlDoc, "None");
            }
            catch (XmlException xmlE)
            {
                // Only XML syntax errors reach here; bad XPath is absorbed in GetInfoFromNode.
                throw new QfmException(ErrorResource.SdkInvalidResult, xmlE);
            }
        }
        /// <summary>
        /// Extracts the information from a QuickBooks XML tag
        /// </summary>
        /// <param name="nodePath">XPath for the path to the field of interest</param>
        /// <param name="qbDoc">xmlDocument whose SelectSingleNode(nodePath) returns the field of interest</param>
        /// <param name="defaultInfo">default value for the field</param>
        /// <returns>the field of interest</returns>
        private string GetInfoFromNode(string nodePath, XmlDocument qbDoc, string defaultInfo)
        {
            // The default is returned when the node is missing or when the XPath expression cannot
            // be evaluated.
            string retValue = defaultInfo;

            try
            {
                XmlNode infoNode = qbDoc.SelectSingleNode(nodePath);

                if (infoNode != null)
                {
                    // InnerText joins all descendant text, so an element with children would give
                    // their concatenated text.
                    retValue = infoNode.InnerText;
                }
            }
            catch (System.Xml.XPath.XPathException)
            {
                // Ignore exception. The element will be defaulted to the default value.
            }
            return retValue;
        }
        #endregion
    }
}
