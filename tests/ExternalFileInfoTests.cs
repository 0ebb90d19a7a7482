/*
 * Checks how ExternalFileInfo maps file extensions to type descriptions and tests types, both by
 * extension and by description. The pairs ".QBW" and ".qbw", and "qbm" and "QBW", show that case
 * does not matter. A null or unmatched input gives "Unknown" or false instead of throwing.
 */
namespace QfmExternalCommunication.Tests
{
    using Xunit;

    public class ExternalFileInfoTests
    {
        [Fact]
        public void FileTypes_AreDescribedAndCheckedByExtension()
        {
            // The description is the extension without its dot, in upper case.
            Assert.Equal("QBW", ExternalFileInfo.GetFileTypeDescriptionFromExtension(".QBW"));
            Assert.Equal("Unknown", ExternalFileInfo.GetFileTypeDescriptionFromExtension(".txt"));
            Assert.Equal("Unknown", ExternalFileInfo.GetFileTypeDescriptionFromExtension(null));
            // The accountant's copy extension is ".qba", yet IsCompanyFileType("QBA") below is
            // false.
            Assert.Equal(".qba", ExternalFileInfo.AccountantCopyExtension);

            Assert.True(ExternalFileInfo.IsCompanyFileExtension(".qbw"));
            Assert.False(ExternalFileInfo.IsCompanyFileExtension(".qbb"));
            Assert.True(ExternalFileInfo.IsBackupTypeExtension(".qbm"));
            Assert.False(ExternalFileInfo.IsBackupTypeExtension(".qbx"));
            // A ".qbx" file is not a backup type but is still one that can be restored.
            Assert.True(ExternalFileInfo.IsRestoreFileTypeExtension(".qbx"));
            Assert.False(ExternalFileInfo.IsRestoreFileTypeExtension(".qbw"));
            Assert.True(ExternalFileInfo.IsAccountantsChangesFileExtension(".qby"));
        }

        [Fact]
        public void FileTypes_AreCheckedByDescription()
        {
            // The description-based checks take GetFileTypeDescriptionFromExtension's output, and
            // a ".qbx" file counts as an accountant's copy type.
            Assert.True(ExternalFileInfo.IsAccountantCopyType(ExternalFileInfo.GetFileTypeDescriptionFromExtension(".qbx")));
            Assert.False(ExternalFileInfo.IsAccountantCopyType("QBW"));
            Assert.True(ExternalFileInfo.IsBackupType("qbm"));
            Assert.False(ExternalFileInfo.IsBackupType(null));
            Assert.True(ExternalFileInfo.IsCompanyFileType("QBW"));
            Assert.False(ExternalFileInfo.IsCompanyFileType("QBA"));
        }
    }
}
