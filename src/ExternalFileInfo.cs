namespace QfmExternalCommunication
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QfmExternalCommunication.Properties;

    /// <summary>
    /// Class contains set of methods to retrieve types and descriptions of QuickBooks file types.
    /// </summary>
    public static class ExternalFileInfo
    {
        #region Constants
        #endregion

        #region Constructors
        /// <summary>Static constructor</summary>
        static ExternalFileInfo()
        {
            // Keys compare case-insensitively under the current culture, so ".QBW" and ".qbw" find
            // the same description.
            typeDescriptionMap = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase)
            {
                { QBResource.QbaExt, QBResource.Qba },
                { QBResource.QbbExt, QBResource.Qbb },
                { QBResource.QbmExt, QBResource.Qbm },
                { QBResource.QbwExt, QBResource.Qbw },
                { QBResource.QbxExt, QBResource.Qbx },
                { QBResource.QbyExt, QBResource.Qby }
            };
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the Accountant's Copy file extension (QBA).
        /// </summary>
        public static string AccountantCopyExtension
        {
            get
            {
                return QBResource.QbaExt;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Function extracts QuickBooks backup file type description from file extension.
        /// </summary>
        /// <param name="extension">QuickBooks backup file type extension</param>
        /// <returns>File type description</returns>
        public static string GetFileTypeDescriptionFromExtension(string extension)
        {
            // Dictionary lookups throw on a null key, so null and empty are turned away here and
            // both map to the Unknown description.
            if (string.IsNullOrEmpty(extension) || !typeDescriptionMap.ContainsKey(extension))
            {
                return (QBResource.Unknown);
            }
            // Reached only for a known extension, so the indexer cannot throw a missing-key error.
            return (typeDescriptionMap[extension]);
        }

        /// <summary>
        /// Tests whether fileExt is an Accountant's Change File type extension (QBY).
        /// </summary>
        /// <param name="fileExt">File type extension</param>
        /// <returns>True if fileExt is an Accountant's Change File extension.
        /// False otherwise</returns>
        public static bool IsAccountantsChangesFileExtension(string fileExt)
        {
            // The empty check runs first so that null and "" give false before any comparison.
            return (!string.IsNullOrEmpty(fileExt) &&
                       String.Equals(fileExt, QBResource.QbyExt, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Tests whether fileExt is Accountant's Copy file type extension (QBA).
        /// </summary>
        /// <param name="fileExt">File type extension</param>
        /// <returns>True if fileExt is Accountant's Copy File extension.
        /// False otherwise</returns>
        public static bool IsAccountantsCopyFileExtension(string fileExt)
        {
            // Matching ignores case under the current culture, as in the map.
            return (!string.IsNullOrEmpty(fileExt) &&
                       String.Equals(fileExt, QBResource.QbaExt, StringComparison.CurrentCultureIgnoreCase));
        }


        /// <summary>
        /// Tests whether fileType is Accountant's Copy type
        /// </summary>
        /// <param name="fileType">File type to test</param>
        /// <returns>true if Accountant's copy, false otherwise</returns>
        public static bool IsAccountantCopyType(string fileType)
        {
            return (!string.IsNullOrEmpty(fileType) && string.Equals(fileType, QBResource.Qba, StringComparison.CurrentCultureIgnoreCase)
                                                   ||
                                                    string.Equals(fileType, QBResource.Qbx, StringComparison.CurrentCultureIgnoreCase));
        }



        /// <summary>
        /// Tests whether fileExt is an Accountant's transfer file type extension (QBX).
        /// </summary>
        /// <param name="fileExt">File type extension</param>
        /// <returns>True if fileExt is an Accountant's transfer extension.
        /// False otherwise</returns>
        public static bool IsAccountantsTransferFileExtension(string fileExt)
        {
            // Transfer files (QBX) are matched here by extension alone; the description-based
            // check takes descriptions, not extensions.
            return (!string.IsNullOrEmpty(fileExt) &&
                       String.Equals(fileExt, QBResource.QbxExt, StringComparison.CurrentCultureIgnoreCase));
        }


        /// <summary>
        /// Tests whether fileExt is backup file type extension (QBB).
        /// </summary>
        /// <param name="fileExt">File type extension</param>
        /// <returns>True if fileExt is backup extension.
        /// False otherwise</returns>
        public static bool IsBackupFileExtension(string fileExt)
        {
            // Only QBB counts here; use IsBackupTypeExtension to include the portable QBM format
            // as well.
            return (!string.IsNullOrEmpty(fileExt) &&
                       String.Equals(fileExt, QBResource.QbbExt, StringComparison.CurrentCultureIgnoreCase));
        }


        /// <summary>
        /// Tests whether fileType is a backup type
        /// </summary>
        /// <param name="fileType">File type to test</param>
        /// <returns>true if backup, false otherwise</returns>
        public static bool IsBackupType(string fileType)
        {
            return (!string.IsNullOrEmpty(fileType) && string.Equals(fileType, QBResource.Qbb, StringComparison.CurrentCultureIgnoreCase)
                                                   ||
                                                    string.Equals(fileType, QBResource.Qbm, StringComparison.CurrentCultureIgnoreCase));
        }



        /// <summary>
        /// Tests whether fileExt is backup/portable file type extension (QBB/QBM).
        /// </summary>
        /// <param name="fileExt">File type extension</param>
        /// <returns>True if fileExt is backup/portable extension.
        /// False otherwise</returns>
        public static bool IsBackupTypeExtension(string fileExt)
        {
            // Backup and portable files are grouped together, so either QBB or QBM gives true.
            return (!string.IsNullOrEmpty(fileExt) && (IsBackupFileExtension(fileExt) || IsPortableFileExtension(fileExt)));
        }


        /// <summary>
        /// Tests whether fileExt is company file extension.
        /// </summary>
        /// <param name="fileExt">File type extension</param>
        /// <returns>True if fileExt is company file,
        /// false otherwise</returns>
        public static bool IsCompanyFileExtension(string fileExt)
        {
            // Only QBW counts as a company file; descriptions are tested by IsCompanyFileType
            // instead.
            return (!string.IsNullOrEmpty(fileExt) &&
                       String.Equals(fileExt, QBResource.QbwExt, StringComparison.CurrentCultureIgnoreCase));
        }


        /// <summary>
        /// Tests whether fileType is a company file
        /// </summary>
        /// <param name="fileType">File type to test</param>
        /// <returns>true if company file, false otherwise</returns>
        public static bool IsCompanyFileType(string fileType)
        {
            // Compares against the localized description text, not the extension, so the input
            // must come from GetFileTypeDescriptionFromExtension or the same resources.
            return (!string.IsNullOrEmpty(fileType) && string.Equals(fileType, QBResource.Qbw, StringComparison.CurrentCultureIgnoreCase));
        }


        /// <summary>
        /// Tests whether fileExt is portable file type extension (QBM).
        /// </summary>
        /// <param name="fileExt">File type extension</param>
        /// <returns>True if fileExt is portable extension.
        /// False otherwise</returns>
        public static bool IsPortableFileExtension(string fileExt)
        {
            // Portable files (QBM) are also accepted by IsBackupTypeExtension.
            return (!string.IsNullOrEmpty(fileExt) &&
                       String.Equals(fileExt, QBResource.QbmExt, StringComparison.CurrentCultureIgnoreCase));
        }


        /// <summary>
        /// Function tests whether file extension is a restorable file extension (i.e. .qbb, .qbm or .qbx)
        /// </summary>
        /// <param name="fileExt">The file extension to test</param>
        /// <returns>true if fileExt is a restorable file extension. False otherwise</returns>
        public static bool IsRestoreFileTypeExtension(string fileExt)
        {
            return (!string.IsNullOrEmpty(fileExt) &&
                    String.Equals(fileExt, QBResource.QbxExt, StringComparison.CurrentCultureIgnoreCase)
                    ||
                    String.Equals(fileExt, QBResource.QbbExt, StringComparison.CurrentCultureIgnoreCase)
                    ||
                    String.Equals(fileExt, QBResource.QbmExt, StringComparison.CurrentCultureIgnoreCase));
        }
        #endregion

        #region Private Methods
        #endregion

        #region Fields

        /// <summary>
        /// Collection of QuickBooks file descriptions
        /// </summary>
        private static Dictionary<string, string> typeDescriptionMap;

        #endregion
    }
}
