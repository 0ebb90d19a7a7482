namespace QfmExternalCommunication.Tests
{
    using System;
    using System.IO;
    using Xunit;

    /// <summary>
    /// Tests that change static state (the session, QBLocale, STANDIN_COMPANY_FILE) run one at a time.
    /// </summary>
    [CollectionDefinition(Name)]
    public class StaticStateCollection
    {
        public const string Name = "Static state";
    }

    /// <summary>
    /// A temporary folder of stand-in files. Disposing it closes the session and gives
    /// STANDIN_COMPANY_FILE back its earlier value.
    /// </summary>
    public sealed class StandInFolder : IDisposable
    {
        private const string CompanyFileVariable = "STANDIN_COMPANY_FILE";
        private readonly string _previousCompanyFile = Environment.GetEnvironmentVariable(CompanyFileVariable);

        public string FolderPath { get; } = Directory.CreateTempSubdirectory().FullName;

        public string Write(string fileName, string content)
        {
            string path = Path.Combine(FolderPath, fileName);
            File.WriteAllText(path, content);
            return path;
        }

        public string WriteDataFile(string fileName, int majorVersion, string stratum, string data = "")
        {
            return Write(fileName, "<QBXML majorVersion=\"" + majorVersion + "\" stratum=\"" + stratum + "\">" + data + "</QBXML>");
        }

        /// <summary>
        /// Makes a company file holding the given ...Ret elements the one the accounting program has open.
        /// </summary>
        public void OpenCompanyFile(string data)
        {
            QBDataAccess.CloseConnection();
            Environment.SetEnvironmentVariable(CompanyFileVariable, WriteDataFile("Company.qbw", 29, "Enterprise", data));
        }

        public void CloseCompanyFile()
        {
            QBDataAccess.CloseConnection();
            Environment.SetEnvironmentVariable(CompanyFileVariable, null);
        }

        public void Dispose()
        {
            QBDataAccess.CloseConnection();
            Environment.SetEnvironmentVariable(CompanyFileVariable, _previousCompanyFile);
            Directory.Delete(FolderPath, true);
        }
    }
}
