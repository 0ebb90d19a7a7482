/*
 * Tests how QBFileInfo reads a file's version, stratum and major release from its header, the
 * fallbacks for files it cannot read, and the release names that QBLocale chooses. StandInFolder
 * writes files whose root element carries majorVersion and stratum attributes. QBLocale is static,
 * so Dispose sets it back to "en-US" and the class runs in the static-state collection.
 */
namespace QfmExternalCommunication.Tests
{
    using System;
    using System.IO;
    using QfmCommon;
    using Xunit;

    [Collection(StaticStateCollection.Name)]
    public sealed class QBFileInfoTests : IDisposable
    {
        /// <summary>
        /// The version name given whenever no release can be worked out.
        /// </summary>
        private const string Unknown = "QuickBooksDesktopUnknownVersion";

        private readonly StandInFolder _folder = new StandInFolder();

        public void Dispose()
        {
            QBFileInfo.QBLocale = "en-US";
            _folder.Dispose();
        }

        /// <summary>
        /// Follows the same steps as the example program's Main.
        /// </summary>
        private static QfmFileInfo Describe(string path)
        {
            QfmFileInfo fileInfo = new QfmFileInfo { FullPath = path, Extension = Path.GetExtension(path) };
            QBFileInfo.SetVersionStratumAndMajorRelease(fileInfo);
            return fileInfo;
        }

        [Fact]
        public void DataFileHeaders_GiveVersionStratumAndMajorRelease()
        {
            string companyFile = _folder.WriteDataFile("Company.qbw", 29, "Enterprise");
            string backupFile = _folder.WriteDataFile("Company.qbb", 27, "Standard");

            // The header's majorVersion is returned as it is: 29 under the default en-US locale
            // maps to "QuickBooksBelVersion19", and 27 maps to "QuickBooksBelVersion2017".
            Assert.Equal(29, QBFileInfo.GetQbMajorVersion(companyFile));
            Assert.Equal("QuickBooksBelVersion19", QBFileInfo.GetVersion(companyFile));
            QfmFileInfo backup = Describe(backupFile);
            // Backup files are read from the header too, and MajorRelease is the header number as
            // text.
            Assert.Equal(("QuickBooksBelVersion2017", "Standard", "27"), (backup.Version, backup.Stratum, backup.MajorRelease));
        }

        [Fact]
        public void UnreadableFiles_GiveTheFallbacks()
        {
            string noHeader = _folder.Write("NoHeader.qbw", "<QBXML/>");
            string notHandled = _folder.WriteDataFile("Company.txt", 29, "Enterprise");

            // A missing file gives -1. A file without a header, or a ".txt" file even with a valid
            // header, gives 28 instead, but its version is still Unknown.
            Assert.Equal(-1, QBFileInfo.GetQbMajorVersion(Path.Combine(_folder.FolderPath, "Missing.qbw")));
            Assert.Equal(28, QBFileInfo.GetQbMajorVersion(noHeader));
            Assert.Equal(28, QBFileInfo.GetQbMajorVersion(notHandled));
            Assert.Equal(Unknown, QBFileInfo.GetVersion(noHeader));
            Assert.Equal(Unknown, QBFileInfo.GetVersion(notHandled));
            QfmFileInfo described = Describe(noHeader);
            // When the version is unknown, Stratum and MajorRelease are left as empty strings.
            Assert.Equal((Unknown, "", ""), (described.Version, described.Stratum, described.MajorRelease));
        }

        [Fact]
        public void TransferFileWithoutHeader_TakesItsVersionFromTheName()
        {
            // A ".qbx" file with no header takes its version from the name. "QuickBooks19.0" gives
            // release 29 and Enterprise, while "QuickBooks2018" gives 28 and Standard.
            QfmFileInfo dotted = Describe(_folder.Write("Acme QuickBooks19.0 Transfer.qbx", "not a header"));
            QfmFileInfo undotted = Describe(_folder.Write("Acme QuickBooks2018 Transfer.qbx", "not a header"));
            QfmFileInfo portable = Describe(_folder.Write("Acme QuickBooks2018 Portable.qbm", "not a header"));
            string manyDotsFile = _folder.Write("Acme QuickBooks19.0.1 Transfer.qbx", "not a header");
            QfmFileInfo manyDots = Describe(manyDotsFile);

            Assert.Equal(("QuickBooksBelVersion19", "Enterprise", "29"), (dotted.Version, dotted.Stratum, dotted.MajorRelease));
            Assert.Equal(("QuickBooksBelVersion2018", "Standard", "28"), (undotted.Version, undotted.Stratum, undotted.MajorRelease));
            // The same kind of name on a ".qbm" file is not read, so this fallback only applies to
            // ".qbx" files.
            Assert.Equal((Unknown, "", ""), (portable.Version, portable.Stratum, portable.MajorRelease));
            Assert.Equal(("QuickBooksBelVersion19", "Enterprise", "29"), (manyDots.Version, manyDots.Stratum, manyDots.MajorRelease));
            // Under the other locales the name-based release stays 29, so QBLocale does not change
            // this route.
            foreach (string locale in new[] { "en-GB", "en-CA" })
            {
                QBFileInfo.QBLocale = locale;
                Assert.Equal("29", Describe(manyDotsFile).MajorRelease);
            }
        }

        [Fact]
        public void QBLocale_ChoosesTheReleaseMap()
        {
            // Release 20 is version 2010 under en-US but 2011 under en-GB, and the version 2011
            // and upgrade checks shift with the locale in the same way.
            string release20File = _folder.WriteDataFile("Company.qbw", 20, "Standard");
            Assert.True(QBFileInfo.IsVersion2011("21"));
            Assert.True(QBFileInfo.IsUpgradableVersion("26"));
            Assert.Equal("QuickBooksBelVersion2010", QBFileInfo.GetVersion(release20File));

            QBFileInfo.QBLocale = "en-GB";
            // "fr-FR" is ignored and "en-GB" stays in force, as the next line checks.
            QBFileInfo.QBLocale = "fr-FR";

            Assert.Equal("en-GB", QBFileInfo.QBLocale);
            Assert.False(QBFileInfo.IsVersion2011("21"));
            Assert.True(QBFileInfo.IsVersion2011("20"));
            Assert.False(QBFileInfo.IsUpgradableVersion("26"));
            Assert.True(QBFileInfo.IsUpgradableVersion("28"));
            Assert.Equal("QuickBooksBelVersion2011", QBFileInfo.GetVersion(release20File));
        }

        [Fact]
        public void IsFileVersionUnknown_OnlyForEmptyOrUnknown()
        {
            // Null counts as unknown, as does Unknown itself, while any named version does not.
            Assert.True(QBFileInfo.IsFileVersionUnknown(null));
            Assert.True(QBFileInfo.IsFileVersionUnknown(Unknown));
            Assert.False(QBFileInfo.IsFileVersionUnknown("QuickBooksBelVersion2018"));
        }
    }
}
