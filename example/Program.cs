/*
 * Prints what the library reports about one file, then about the company file that the accounting
 * program has open. The path from the first argument becomes a QfmFileInfo, which QBFileInfo fills
 * with Version, Stratum and MajorRelease, and its extension picks the file-type text. Three
 * QBDataAccess queries follow, and the finally block closes their connection even when one of them
 * throws.
 */
namespace QfmExternalCommunication.Example
{
    using System;
    using System.IO;
    using QfmCommon;

    /// <summary>
    /// Shows a caller how to use the library: describes the file that it is given, then reads the
    /// open company file through the accounting program.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Needs at least one argument. Path.GetExtension keeps the leading dot, so
            // "Company.qbw" gives ".qbw", which is the form the ExternalFileInfo checks take.
            QfmFileInfo fileInfo = new QfmFileInfo { FullPath = args[0], Extension = Path.GetExtension(args[0]) };
            // Fills the three fields in place and returns nothing, so it must run before they are
            // printed.
            QBFileInfo.SetVersionStratumAndMajorRelease(fileInfo);
            Console.WriteLine("File type:     " + ExternalFileInfo.GetFileTypeDescriptionFromExtension(fileInfo.Extension));
            Console.WriteLine("Version:       " + fileInfo.Version);
            Console.WriteLine("Stratum:       " + fileInfo.Stratum);
            Console.WriteLine("Major release: " + fileInfo.MajorRelease);

            try
            {
                // Opens a session on first use. When no company file is open, it throws a
                // QfmException that carries the COMException as its inner exception.
                ClientInfo company = QBDataAccess.GetQBCompanyInfo();
                Console.WriteLine("Company:       " + company.CompanyName + " (" + company.LegalCompanyName + ")");
                Console.WriteLine("Fiscal year:   starts in " + company.FirstMonthFiscalYear + ", tax year in " + company.FirstMonthIncomeTaxYear);
                Console.WriteLine("Tax form:      " + company.TaxForm);
                Console.WriteLine("Services:      " + company.Services);

                QBPreferences preferences = QBDataAccess.GetQBPreferences();
                Console.WriteLine("Closing date:  " + preferences.ClosingDate);
                Console.WriteLine("Sales tax:     " + preferences.SalesTaxInterval);
                Console.WriteLine("Report basis:  " + preferences.SummaryReportBasis);

                // IsFiling1099Misc is the element's text, such as "true", not a parsed bool.
                Console.WriteLine("Filing 1099:   " + QBDataAccess.GetQBAccount1099Info().IsFiling1099Misc);
            }
            finally
            {
                // Without this call the session stays open for the next caller of QBDataAccess.
                QBDataAccess.CloseConnection();
            }
        }
    }
}
