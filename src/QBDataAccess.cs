namespace QfmExternalCommunication
{
    using System;
    using System.Linq;
    using QfmCommon.Exceptions;
    using System.Xml.XPath;
    using QfmExternalCommunication.Properties;

    /// <summary>
    /// Function wrapper and helper class for the QBSDK
    /// </summary>
    ///<remarks>Currently this class manages it's own SDK session via the QBSDK object. However, it is possible
    /// that the session will be managed externally and passed in via SDK and CloseConnection in such a case it
    /// would might be useful to have some Dispose method released when all the SDKs using this have been released.</remarks>
    public static class QBDataAccess
    {
        #region Private Constants
        ///<summary>QBXML request for the QuickBooks 1099 Category to account mapping</summary>
        private const string Account1099MappingQuery = "\n\t\t\t<QBXML> \n\t\t\t  <QBXMLMsgsRq onError='continueOnError'> \n\t\t\t    <Form1099CategoryAccountMappingQueryRq requestID='MiscQuery'/>\n\t\t\t  </QBXMLMsgsRq> \n\t\t\t</QBXML> ";

        ///<summary>QBXML request for the QuickBooks Client info</summary>
        private const string CompanyQuery = "\n\t\t\t<QBXML> \n\t\t\t  <QBXMLMsgsRq onError='continueOnError'> \n\t\t\t    <CompanyQueryRq requestID='CompanyQuery'/>\n\t\t\t  </QBXMLMsgsRq> \n\t\t\t</QBXML> ";

        /// <summary>QBXML request for the QuickBooks system type</summary>
        private const string QuickBooksQuery = "\n\t\t\t<QBXML> \n\t\t\t  <QBXMLMsgsRq onError='continueOnError'> \n\t\t\t    <HostQueryRq requestID='HostQuery'/>\n\t\t\t  </QBXMLMsgsRq> \n\t\t\t</QBXML> ";

        ///<summary>QBXML request for the QuickBooks preferences</summary>
        private const string PreferencesQuery = "\n\t\t\t<QBXML> \n\t\t\t  <QBXMLMsgsRq onError='continueOnError'> \n\t\t\t    <PreferencesQueryRq />\n\t\t\t  </QBXMLMsgsRq> \n\t\t\t</QBXML> ";
        #endregion

        #region Private/Public Fields
        /// <summary>Object which we use to communicate with QB</summary>
        private static IQBSdk _sdk;
        #endregion

        #region Public Methods

        /// <summary>
        /// Retrieve 1099 and Account mapping.
        /// </summary>
        /// <returns>AccountCategoryMapping object</returns>
        public static AccountCategoryMapping GetQBAccount1099Info()
        {
            // Opens a session on first use if none is registered.
            string qbResponse = ProcessSdkRequest(Account1099MappingQuery);

            // A null or empty reply is reported as an error instead of being passed to the parser,
            // whose constructor would throw ArgumentNullException.
            if (String.IsNullOrEmpty(qbResponse))
            {
                throw new QfmException(ErrorResource.SdkEmptyResult);
            }
            return (new AccountCategoryMapping(qbResponse));
        }


        /// <summary>
        /// Retrieve company information.
        /// </summary>
        /// <returns>ClientInfo object</returns>
        public static ClientInfo GetQBCompanyInfo()
        {
            string qbResponse = ProcessSdkRequest(CompanyQuery);

            if (String.IsNullOrEmpty(qbResponse))
            {
                throw new QfmException(ErrorResource.SdkEmptyResult);
            }
            return (new ClientInfo(qbResponse));
        }


        /// <summary>
        /// Retrieve information about the QuickBooks host.
        /// </summary>
        /// <returns>The QBXML response of the host query</returns>
        public static string GetQBInfo()
        {
            // Unlike the other queries, the raw QBXML is returned unparsed.
            string qbResponse = ProcessSdkRequest(QuickBooksQuery);

            if (String.IsNullOrEmpty(qbResponse))
            {
                throw new QfmException(ErrorResource.SdkEmptyResult);
            }
            return (qbResponse);
        }


        /// <summary>
        /// Retrieve preferences.
        /// </summary>
        /// <returns>QBPreferences object</returns>
        public static QBPreferences GetQBPreferences()
        {
            string qbResponse = ProcessSdkRequest(PreferencesQuery);

            if (String.IsNullOrEmpty(qbResponse))
            {
                throw new QfmException(ErrorResource.SdkEmptyResult);
            }
            return (new QBPreferences(qbResponse));
        }


        /// <summary>
        /// Closes connection to the SDK
        /// </summary>
        /// <remarks>This is useful if the consumer of this class wishes to make changes that
        /// lock a file and typically throw an error because the file is locked</remarks>
        public static void CloseConnection()
        {
            // Setting the field to null makes the next request open a new session, so closing is
            // safe to repeat and leaves the class usable.
            if (_sdk != null)
            {
                _sdk.Close();
                _sdk = null;
            }
        }

        /// <summary>
        /// Registers the connection to SDK.
        /// </summary>
        /// <param name="sdk">The SDK to register.</param>
        /// <remarks>This function must be called before any data is retrieved from QBSDK</remarks>
        public static void RegisterSdk(IQBSdk sdk)
        {
            // Null is refused so that a later request never silently falls back to a newly created
            // session when a registration was intended.
            if (sdk == null)
            {
                throw new ArgumentNullException("sdk");
            }

            // Any session already open is closed first so that it does not keep holding the
            // company file once it is replaced.
            CloseConnection();

            _sdk = sdk;
        }

        /// <summary>
        /// Navigate through XML node.
        /// </summary>
        /// <param name="parent">Parent node to search through.</param>
        /// <param name="tag">Tag to search for.</param>
        /// <returns>Resulting text.</returns>
        public static string GetChildPathValue(XPathNavigator parent, string tag)
        {
            // Arguments are checked before the try block, so null arguments throw rather than
            // returning an empty string.
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            if (tag == null)
            {
                throw new ArgumentNullException("tag");
            }

            string retVal = "";
            try
            {
                // The tag is treated as an XPath expression relative to the parent, so callers may
                // pass a path as well as a simple element name.
                XPathNavigator child = parent.SelectSingleNode(tag);
                if (child != null)
                    retVal = child.Value;
            }
            catch (XPathException)
            {
                // An invalid XPath expression gives the same empty result as a missing node, so
                // callers cannot tell the two apart.
                retVal = "";
            }
            return retVal;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Sends a request to SDK, opening the connection first if needed.
        /// </summary>
        /// <param name="request">The request to process.</param>
        /// <returns>Returns the processed response from SDK.</returns>
        private static string ProcessSdkRequest(string request)
        {
            // The session is created lazily on the first request and then reused by every later
            // call until CloseConnection.
            if (_sdk == null)
            {
                _sdk = new QBSdk();
            }

            return _sdk.SendRequest(request);
        }
        #endregion
    }
}
