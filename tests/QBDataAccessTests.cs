/*
 * Tests QBDataAccess and QBSdk against company files written by StandInFolder, each holding the
 * ...Ret elements that a query should find. They cover how answers map onto ClientInfo,
 * QBPreferences and the 1099 flag, the defaults for absent values, and how failures become
 * QfmException with the cause kept as InnerException. They also cover sessions registered through
 * RegisterSdk. QBDataAccess keeps one session across calls, and the company file is chosen by a
 * process-wide environment variable, so these tests run in the static-state collection.
 */
namespace QfmExternalCommunication.Tests
{
    using System;
    using System.Runtime.InteropServices;
    using System.Xml;
    using System.Xml.Linq;
    using QfmCommon.Exceptions;
    using Xunit;

    [Collection(StaticStateCollection.Name)]
    public sealed class QBDataAccessTests : IDisposable
    {
        /// <summary>
        /// A request with a single CompanyQueryRq. The processor answers each element whose name
        /// ends in QueryRq with every matching ...Ret element.
        /// </summary>
        private const string CompanyQuery = "<QBXML><QBXMLMsgsRq><CompanyQueryRq/></QBXMLMsgsRq></QBXML>";

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder. Dispose then
        /// closes the session and restores the environment variable.
        /// </summary>
        private readonly StandInFolder _folder = new StandInFolder();

        public void Dispose()
        {
            _folder.Dispose();
        }

        /// <summary>
        /// Builds one SubscribedServices entry whose Name and Domain are both the given name.
        /// </summary>
        private static string Service(string name, string status)
        {
            return "<Service><Name>" + name + "</Name><Domain>" + name + "</Domain><ServiceStatus>" + status + "</ServiceStatus></Service>";
        }

        [Fact]
        public void GetQBCompanyInfo_ReadsTheOpenCompanyFile()
        {
            // "Active" and "ACTIVE" both count as active, so the status test ignores case. Active
            // service names are joined with ", " in file order.
            _folder.OpenCompanyFile("<CompanyRet><CompanyName>Acme</CompanyName><LegalCompanyName>Acme Inc.</LegalCompanyName>" +
                "<FirstMonthFiscalYear>April</FirstMonthFiscalYear><FirstMonthIncomeTaxYear>July</FirstMonthIncomeTaxYear>" +
                "<TaxForm>Form1120</TaxForm><SubscribedServices>" + Service("Payroll", "Active") + Service("Payments", "ACTIVE") +
                "</SubscribedServices></CompanyRet>");

            ClientInfo info = QBDataAccess.GetQBCompanyInfo();

            Assert.Equal(("Acme", "Acme Inc.", "April", "July", "Form1120", "Payroll, Payments"),
                (info.CompanyName, info.LegalCompanyName, info.FirstMonthFiscalYear, info.FirstMonthIncomeTaxYear, info.TaxForm, info.Services));
        }

        [Fact]
        public void GetQBPreferences_ReadsTheThreePreferences()
        {
            // Each preference sits in its own group. PaySalesTax under SalesTaxPreferences is what
            // SalesTaxInterval reports.
            _folder.OpenCompanyFile("<PreferencesRet><AccountingPreferences><ClosingDate>2025-12-31</ClosingDate></AccountingPreferences>" +
                "<SalesTaxPreferences><PaySalesTax>Monthly</PaySalesTax></SalesTaxPreferences>" +
                "<ReportsPreferences><SummaryReportBasis>Cash</SummaryReportBasis></ReportsPreferences></PreferencesRet>");

            QBPreferences preferences = QBDataAccess.GetQBPreferences();

            Assert.Equal(("2025-12-31", "Monthly", "Cash"), (preferences.ClosingDate, preferences.SalesTaxInterval, preferences.SummaryReportBasis));
        }

        [Fact]
        public void MissingValues_TakeTheirDefaults()
        {
            // FirstMonthFiscalYear is missing and FirstMonthIncomeTaxYear is empty, and both fall
            // back to "January". The expired Payroll service is left out, so Services is just
            // "Payments".
            _folder.OpenCompanyFile("<CompanyRet><CompanyName>Acme</CompanyName><FirstMonthIncomeTaxYear></FirstMonthIncomeTaxYear>" +
                "<SubscribedServices>" + Service("Payroll", "Expired") + Service("Payments", "Active") + "</SubscribedServices></CompanyRet>" +
                "<PreferencesRet><AccountingPreferences><ClosingDate>2025-12-31</ClosingDate></AccountingPreferences></PreferencesRet>");

            ClientInfo info = QBDataAccess.GetQBCompanyInfo();
            QBPreferences preferences = QBDataAccess.GetQBPreferences();

            Assert.Equal(("January", "January", "Payments"), (info.FirstMonthFiscalYear, info.FirstMonthIncomeTaxYear, info.Services));
            // The two preference defaults differ: a missing PaySalesTax gives "", while a missing
            // SummaryReportBasis gives "None".
            Assert.Equal(("", "None"), (preferences.SalesTaxInterval, preferences.SummaryReportBasis));
        }

        [Fact]
        public void GetQBAccount1099Info_ReadsTheFilingFlag()
        {
            _folder.OpenCompanyFile("<Form1099CategoryAccountMappingRet><IsFiling1099Misc>true</IsFiling1099Misc></Form1099CategoryAccountMappingRet>");

            Assert.Equal("true", QBDataAccess.GetQBAccount1099Info().IsFiling1099Misc);
        }

        [Fact]
        public void GetQBInfo_ReturnsTheHostQueryResponse()
        {
            _folder.OpenCompanyFile("<HostRet><MajorVersion>29</MajorVersion></HostRet>");

            // GetQBInfo returns the raw response text rather than a mapped object.
            XElement response = XDocument.Parse(QBDataAccess.GetQBInfo()).Root.Element("QBXMLMsgsRs").Element("HostQueryRs");

            // The processor copies requestID back, so "HostQuery" shows the id that GetQBInfo puts
            // on its HostQueryRq.
            Assert.Equal(("HostQuery", "0", "29"),
                ((string)response.Attribute("requestID"), (string)response.Attribute("statusCode"), (string)response.Element("HostRet").Element("MajorVersion")));
        }

        [Fact]
        public void QBSdk_OpensWhenFirstNeededAndRefusesOnceClosed()
        {
            _folder.OpenCompanyFile("<CompanyRet><CompanyName>Acme</CompanyName></CompanyRet>");

            // No Open call comes first: the first SendRequest opens the session.
            using (QBSdk sdk = new QBSdk())
            {
                Assert.Contains("<CompanyName>Acme</CompanyName>", sdk.SendRequest(CompanyQuery));

                // After Close, both SendRequest and Open refuse with the same message. The using
                // block still disposes the object afterwards, so Dispose after Close must not
                // throw.
                sdk.Close();

                Assert.Equal("SDK already disposed.", Assert.Throws<QfmException>(() => sdk.SendRequest(CompanyQuery)).Message);
                Assert.Equal("SDK already disposed.", Assert.Throws<QfmException>(() => sdk.Open()).Message);
            }
        }

        [Fact]
        public void QBSdk_RequestThatFails_GivesSdkRequestFailed()
        {
            // Empty data still makes a valid company file, so the session opens and only the
            // request fails.
            _folder.OpenCompanyFile("");

            using (QBSdk sdk = new QBSdk())
            {
                // "<QBXML>" is not well-formed, so the processor throws a COMException, which
                // QBSdk wraps. StartsWith allows more text after the fixed message.
                QfmException exception = Assert.Throws<QfmException>(() => sdk.SendRequest("<QBXML>"));

                Assert.StartsWith("SDK failed to process the request.", exception.Message);
                Assert.IsType<COMException>(exception.InnerException);
            }
        }

        [Fact]
        public void NoCompanyFileOpen_GivesSdkFailedToOpen()
        {
            // With no company file named, beginning the session fails.
            _folder.CloseCompanyFile();

            QfmException exception = Assert.Throws<QfmException>(() => QBDataAccess.GetQBCompanyInfo());

            Assert.Equal("SDK failed to open a session.", exception.Message);
            Assert.IsType<COMException>(exception.InnerException);
        }

        [Fact]
        public void CloseConnection_LetsTheNextRequestOpenANewSession()
        {
            _folder.OpenCompanyFile("<CompanyRet><CompanyName>First</CompanyName></CompanyRet>");
            Assert.Equal("First", QBDataAccess.GetQBCompanyInfo().CompanyName);

            // This ends the session and clears the file. The next query fails, which shows it does
            // not answer from the closed session.
            _folder.CloseCompanyFile();

            Assert.Throws<QfmException>(() => QBDataAccess.GetQBCompanyInfo());
        }

        [Fact]
        public void RegisteredSdk_AnswersAreChecked()
        {
            // A null session is refused with ArgumentNullException, not with a QfmException.
            Assert.Throws<ArgumentNullException>(() => QBDataAccess.RegisterSdk(null));

            FixedAnswerSdk empty = new FixedAnswerSdk("");
            QBDataAccess.RegisterSdk(empty);
            // An empty answer is refused before any attempt to parse it.
            Assert.Equal("Empty result received from SDK.", Assert.Throws<QfmException>(() => QBDataAccess.GetQBPreferences()).Message);

            QBDataAccess.RegisterSdk(new FixedAnswerSdk("not XML"));
            // Registering a second session closes the one registered before it.
            Assert.True(empty.IsClosed);
            QfmException exception = Assert.Throws<QfmException>(() => QBDataAccess.GetQBCompanyInfo());
            Assert.Equal("Invalid XML result received from SDK.", exception.Message);
            // The XmlException from parsing is kept as the inner exception.
            Assert.IsType<XmlException>(exception.InnerException);
        }

        /// <summary>
        /// A registered session that gives one answer to every request.
        /// </summary>
        private sealed class FixedAnswerSdk : IQBSdk
        {
            private readonly string _answer;

            public FixedAnswerSdk(string answer)
            {
                _answer = answer;
            }

            /// <summary>
            /// Lets the test see whether QBDataAccess closed this session.
            /// </summary>
            public bool IsClosed { get; private set; }

            public void Close()
            {
                IsClosed = true;
            }

            public void Open()
            {
            }

            /// <summary>
            /// Ignores the request text and returns the same answer every time.
            /// </summary>
            public string SendRequest(string request)
            {
                return _answer;
            }
        }
    }
}
