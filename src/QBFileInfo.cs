namespace QfmExternalCommunication
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using Properties;
    using QBInstanceFinder;
    using QBCommunication;
    using QfmCommon;
    using QfmCommon.Exceptions;
    using QfmCommon.Utilities;

    /// <summary>
    /// This class deals with QuickBooks FIle information
    /// </summary>
    public static class QBFileInfo
    {
        /// <summary>
        /// Default QuickBooks Locale
        /// </summary>
        private const string _defaultLocale = "en-US";

        /// <summary>
        /// Map contains locale and proper Version$Release Map
        /// </summary>
        private static Dictionary<string, IQBVersionMap> _localeMap = new Dictionary<string, IQBVersionMap>(StringComparer.InvariantCultureIgnoreCase)
                                                                          {
                                                                              {"en-CA", new QBVersionMapCA() },
                                                                              {"en-GB", new QBVersionMapGB() },
                                                                              {"en-US", new QBVersionMapUS() },
                                                                          };

        /// <summary>
        /// Locale to be used.
        /// </summary>
        private static string _qbLocale = _defaultLocale;

        /// <summary>
        /// QB Locale should be set in UI.
        /// </summary>
        public static string QBLocale
        {
            get
            {
                return _qbLocale;
            }

            // Null, empty, unknown or unchanged locales are ignored without an error, so the map
            // keeps its current value. Setting the locale is the only way to switch _qbVersionMap
            // away from US.
            set
            {
                // Return if set locale already defined.
                if (!string.IsNullOrEmpty(value) &&
                    !string.Equals(_qbLocale, value, StringComparison.InvariantCultureIgnoreCase) &&
                    (_localeMap.ContainsKey(value)))
                {
                    _qbLocale = value;
                    _qbVersionMap = _localeMap[_qbLocale];
                }
            }
        }

        /// <summary>
        /// QB version map will be initialized in QFm based on the QB sku.
        /// </summary>
        private static IQBVersionMap _qbVersionMap = new QBVersionMapUS();

        /// <summary>
        /// QBInstanceFinder version finder.
        /// </summary>
        private static InstanceFinderUtilClass _versionFinder = new InstanceFinderUtilClass();

        /// <summary>
        /// Gets the Major version of the company.qbw file using instance finder
        /// </summary>
        /// <param name="filePath">File name with full path</param>
        /// <returns> major version number of the file</returns>
        public static short GetQbMajorVersion(string filePath)
        {
            // 28 is the fallback for unrecognised extensions and unreadable headers, so callers
            // cannot tell a real 2018 file from a failed read. -1 is returned only when the file
            // is missing.
            short majorVersion = 28;
            if (string.IsNullOrEmpty(filePath))
            {
                // A null or empty path throws, while a missing file returns -1. Callers need to
                // handle both outcomes.
                throw new QfmArgumentException(String.Format(CultureInfo.CurrentCulture, QfmCommon.Properties.CommonErrorMessage.NullArgument, "filePath"));
            }

            if (!File.Exists(filePath))
            {
                QfmLogger.LogErrorMessage("QBFileInfo::GetQbMajorVersion - File not found " + filePath);

                return -1;
            }

            try
            {
                string fileExtensionStr = Path.GetExtension(filePath);
                if (ExternalFileInfo.IsCompanyFileExtension(fileExtensionStr) || ExternalFileInfo.IsAccountantsCopyFileExtension(fileExtensionStr))
                {
                    // listing CandidateFile also since "Could not find any QuickBooks companies" is seen when using GetCandidateFileVersionInfo
                    var versionInfo = _versionFinder.GetDataFileVersionInfo(filePath);
                    majorVersion = versionInfo.majorVersion;
                }
                else if (ExternalFileInfo.IsPortableFileExtension(fileExtensionStr) || ExternalFileInfo.IsAccountantsTransferFileExtension(fileExtensionStr))
                {
                    var versionInfo = _versionFinder.GetPortFileVersionInfo(filePath);
                    majorVersion = versionInfo.majorVersion;
                }
                else if (ExternalFileInfo.IsBackupFileExtension(fileExtensionStr))
                {
                    var versionInfo = _versionFinder.GetBackupFileVersionInfo(filePath);
                    majorVersion = versionInfo.majorVersion;
                }
                else
                {
                    // An unsupported extension also reports 28 rather than an error value.
                    majorVersion = 28;
                }
            }
            catch (Exception exception)
            {
                QfmLogger.LogErrorMessage("Unable to read QB Major version: " + exception.Message);

                //set to 2018 if not able to read file header.
                majorVersion = 28;
            }

            return majorVersion;
        }

        /// <summary>
        /// Gets the version of the company.qbw file using instance finder
        /// </summary>
        /// <param name="filePath">File name with full path</param>
        /// <returns>version for the file</returns>
        public static string GetVersion(string filePath)
        {
            // Unlike GetQbMajorVersion, there is no file-existence check. A missing file reaches
            // the instance finder, and its failure is caught and returned as unknown.
            if (string.IsNullOrEmpty(filePath))
            {
                throw new QfmArgumentException(String.Format(CultureInfo.CurrentCulture, QfmCommon.Properties.CommonErrorMessage.NullArgument, "filePath"));
            }

            string version;
            try
            {
                string fileExtensionStr = Path.GetExtension(filePath);
                if (ExternalFileInfo.IsCompanyFileExtension(fileExtensionStr) || ExternalFileInfo.IsAccountantsCopyFileExtension(fileExtensionStr))
                {
                    // listing CandidateFile also since "Could not find any QuickBooks companies" is seen when using GetCandidateFileVersionInfo
                    var versionInfo = _versionFinder.GetDataFileVersionInfo(filePath);
                    version = GetVersion(versionInfo.majorVersion, versionInfo.stratum);
                }
                else if (ExternalFileInfo.IsPortableFileExtension(fileExtensionStr) || ExternalFileInfo.IsAccountantsTransferFileExtension(fileExtensionStr))
                {
                    var versionInfo = _versionFinder.GetPortFileVersionInfo(filePath);
                    version = GetVersion(versionInfo.majorVersion, versionInfo.stratum);
                }
                else if (ExternalFileInfo.IsBackupFileExtension(fileExtensionStr))
                {
                    var versionInfo = _versionFinder.GetBackupFileVersionInfo(filePath);
                    version = GetVersion(versionInfo.majorVersion, versionInfo.stratum);
                }
                else
                {
                    // An unrecognised extension gives the unknown version without calling the
                    // instance finder.
                    version = QBResource.QBUnknownVersion;
                }
            }
            catch (Exception exception)
            {
                QfmLogger.LogErrorMessage("Unable to read version: " + exception.Message);
                version = QBResource.QBUnknownVersion;
            }

            return version;
        }

        /// <summary>
        /// Method checks if version is unknown
        /// </summary>
        /// <param name="fileVersion">QuickBooks file version</param>
        /// <returns>True if fileVersion is unknown</returns>
        public static bool IsFileVersionUnknown(string fileVersion)
        {
            // Null, empty and the unknown resource string all count as unknown. The comparison
            // uses the default ordinal Equals.
            return string.IsNullOrEmpty(fileVersion) || fileVersion.Equals(QBResource.QBUnknownVersion);
        }

        /// <summary>
        /// Method checks if file version is upgradeable.
        /// We care about the Upgradeable only for Premier and Enterprise files.
        /// QBPOS - Should preferably update the file to the latet version using manage LDC files.
        /// </summary>
        /// <param name="majorRelease">QuickBooks file version</param>
        /// <returns>True if file can be upgraded</returns>
        public static bool IsUpgradableVersion(string majorRelease)
        {
            // An empty release is never upgradeable. The rule otherwise depends on the map for the
            // current locale.
            return !string.IsNullOrEmpty(majorRelease) &&
                _qbVersionMap.IsUpgradeableVersion(majorRelease);
        }

        /// <summary>
        /// Method checks if file version is 2019
        /// </summary>
        /// <param name="majorRelease">File version</param>
        /// <returns>True if version is 2019</returns>
        public static bool IsVersion2019(string majorRelease)
        {
            // Release codes come from the active locale map, so the same string can match a
            // different year after QBLocale changes.
            return !string.IsNullOrEmpty(majorRelease) && string.Equals(majorRelease, _qbVersionMap.Release2019, StringComparison.Ordinal);
        }

        /// <summary>
        /// Method checks if file version is 2018
        /// </summary>
        /// <param name="majorRelease">File version</param>
        /// <returns>True if version is 2018</returns>
        public static bool IsVersion2018(string majorRelease)
        {
            return !string.IsNullOrEmpty(majorRelease) && string.Equals(majorRelease, _qbVersionMap.Release2018, StringComparison.Ordinal);
        }

        /// <summary>
        /// Method checks if file version is 2017
        /// </summary>
        /// <param name="majorRelease">File version</param>
        /// <returns>True if version is 2017</returns>
        public static bool IsVersion2017(string majorRelease)
        {
            return !string.IsNullOrEmpty(majorRelease) && string.Equals(majorRelease, _qbVersionMap.Release2017, StringComparison.Ordinal);
        }

        /// <summary>
        /// Method checks if file version is 2016
        /// </summary>
        /// <param name="majorRelease">File version</param>
        /// <returns>True if version is 2016</returns>
        public static bool IsVersion2016(string majorRelease)
        {
            return !string.IsNullOrEmpty(majorRelease) && string.Equals(majorRelease, _qbVersionMap.Release2016, StringComparison.Ordinal);
        }

        /// <summary>
        /// Method checks if file version is 2015
        /// </summary>
        /// <param name="majorRelease">File version</param>
        /// <returns>True if version is 2015</returns>
        public static bool IsVersion2015(string majorRelease)
        {
            return !string.IsNullOrEmpty(majorRelease) && string.Equals(majorRelease, _qbVersionMap.Release2015, StringComparison.Ordinal);
        }

        /// <summary>
        /// Method checks if file version is 2014
        /// </summary>
        /// <param name="majorRelease">File version</param>
        /// <returns>True if version is 2014</returns>
        public static bool IsVersion2014(string majorRelease)
        {
            return !string.IsNullOrEmpty(majorRelease) && string.Equals(majorRelease, _qbVersionMap.Release2014, StringComparison.Ordinal);
        }

        /// <summary>
        /// Method checks if file version is 2013
        /// </summary>
        /// <param name="majorRelease">File version</param>
        /// <returns>True if version is 2013</returns>
        public static bool IsVersion2013(string majorRelease)
        {
            return !string.IsNullOrEmpty(majorRelease) && string.Equals(majorRelease, _qbVersionMap.Release2013, StringComparison.Ordinal);
        }

        /// <summary>
        /// Method checks if file version is 2012
        /// </summary>
        /// <param name="majorRelease">File version</param>
        /// <returns>True if version is 2012</returns>
        public static bool IsVersion2012(string majorRelease)
        {
            return !string.IsNullOrEmpty(majorRelease) && string.Equals(majorRelease, _qbVersionMap.Release2012, StringComparison.Ordinal);
        }

        /// <summary>
        /// Method checks if file version is 2011
        /// </summary>
        /// <param name="majorRelease">File version</param>
        /// <returns>True if version is 2011</returns>
        public static bool IsVersion2011(string majorRelease)
        {
            return !string.IsNullOrEmpty(majorRelease) && string.Equals(majorRelease, _qbVersionMap.Release2011, StringComparison.Ordinal);
        }

        /// <summary>
        /// Method checks if file version is 2010
        /// </summary>
        /// <param name="majorRelease">File version</param>
        /// <returns>True if version is 2010</returns>
        public static bool IsVersion2010(string majorRelease)
        {
            // For the same major release string this returns different answers under the US and GB
            // maps, because their 2009 to 2011 codes are offset by one.
            return !string.IsNullOrEmpty(majorRelease) && string.Equals(majorRelease, _qbVersionMap.Release2010, StringComparison.Ordinal);
        }

        /// <summary>
        /// Method checks if file version is 2009
        /// </summary>
        /// <param name="majorRelease">File version</param>
        /// <returns>True if version is 2009</returns>
        public static bool IsVersion2009(string majorRelease)
        {
            return !string.IsNullOrEmpty(majorRelease) && string.Equals(majorRelease, _qbVersionMap.Release2009, StringComparison.Ordinal);
        }

        /// <summary>
        /// Method sets product version, stratum and major release.
        /// </summary>
        /// <param name="fileInfo">File meta data</param>
        public static void SetVersionStratumAndMajorRelease(QfmFileInfo fileInfo)
        {
            // A null fileInfo and an empty path both throw. Everything after that reports failures
            // by setting the unknown version instead.
            if (fileInfo == null)
            {
                throw new QfmArgumentException(String.Format(CultureInfo.CurrentCulture, QfmCommon.Properties.CommonErrorMessage.NullArgument, "fileInfo"));
            }

            if (string.IsNullOrEmpty(fileInfo.FullPath))
            {
                throw new QfmArgumentException(QfmCommon.Properties.CommonErrorMessage.EmptyFileLocation);
            }

            // Extension checks use fileInfo.Extension here, while the portable fallback checks the
            // extension of FullPath. Both must agree for the file-name fallback to apply.
            if (ExternalFileInfo.IsCompanyFileExtension(fileInfo.Extension) || ExternalFileInfo.IsAccountantsCopyFileExtension(fileInfo.Extension))
            {
                SetVersionForCompanyFileTypes(fileInfo);
            }
            else if (ExternalFileInfo.IsPortableFileExtension(fileInfo.Extension) || ExternalFileInfo.IsAccountantsTransferFileExtension(fileInfo.Extension))
            {
                SetVersionForPortableFileTypes(fileInfo);
            }
            else if (ExternalFileInfo.IsBackupFileExtension(fileInfo.Extension))
            {
                SetVersionForBackupFileTypes(fileInfo);
            }
            else
            {
                SetVersionToDefaultUnknown(fileInfo);
            }
        }

        private static void GetQbxFileVersionInfoFromFileName(QfmFileInfo fileInfo)
        {
            _qbVersionMap.GetQbxFileVersionInfoFromFileName(fileInfo);
        }

        /// <summary>
        /// Method is used to get the version from string
        /// </summary>
        /// <param name="majorVersion">File major version version</param>
        /// <param name="stratum">Stratum - QBICS/QBE</param>
        /// <returns>Version string</returns>
        private static string GetVersion(int majorVersion, string stratum)
        {
            return _qbVersionMap.GetVersion(majorVersion, stratum);
        }

        /// <summary>
        /// Method is used to set the fileMetaData for backup file types
        /// </summary>
        /// <param name="fileInfo">containes fileName to extract the metadata</param>
        private static void SetVersionForBackupFileTypes(QfmFileInfo fileInfo)
        {
            try
            {
                var versionInfo = _versionFinder.GetBackupFileVersionInfo(fileInfo.FullPath);
                // Version is resolved before Stratum and MajorRelease are assigned. If GetVersion
                // throws, the catch resets all three fields together.
                fileInfo.Version = GetVersion(versionInfo.majorVersion, versionInfo.stratum);
                fileInfo.Stratum = versionInfo.stratum;
                // MajorRelease is stored as the raw major version in string form, which is the
                // format the release-code comparisons expect.
                fileInfo.MajorRelease = versionInfo.majorVersion.ToString();
            }
            catch (Exception exception)
            {
                QfmLogger.LogErrorMessage("Unable to read version and stratum: " + exception.Message);
                SetVersionToDefaultUnknown(fileInfo);
            }
        }

        /// <summary>
        /// Method is used to set the fileMetaData for company file types
        /// </summary>
        /// <param name="fileInfo">containes fileName to extract the metadata</param>
        private static void SetVersionForCompanyFileTypes(QfmFileInfo fileInfo)
        {
            try
            {
                var versionInfo = _versionFinder.GetDataFileVersionInfo(fileInfo.FullPath);

                // Reads the header through the instance finder. A file it cannot open throws, and
                // the file is marked unknown.
                fileInfo.Version = GetVersion(versionInfo.majorVersion, versionInfo.stratum);
                fileInfo.Stratum = versionInfo.stratum;
                fileInfo.MajorRelease = versionInfo.majorVersion.ToString();
            }
            catch (Exception exception)
            {
                QfmLogger.LogErrorMessage("Unable to read version and stratum: " + exception.Message);
                SetVersionToDefaultUnknown(fileInfo);
            }
        }

        /// <summary>
        /// Method is used to set the fileMetaData for portable file types
        /// </summary>
        /// <param name="fileInfo">containes fileName to extract the metadata</param>
        private static void SetVersionForPortableFileTypes(QfmFileInfo fileInfo)
        {
            try
            {
                // Portable and accountant transfer files share this header reader.
                var versionInfo = _versionFinder.GetPortFileVersionInfo(fileInfo.FullPath);

                fileInfo.Version = GetVersion(versionInfo.majorVersion, versionInfo.stratum);
                fileInfo.Stratum = versionInfo.stratum;
                fileInfo.MajorRelease = versionInfo.majorVersion.ToString();
            }
            catch (Exception exception)
            {
                // For accountant transfer file, portable file version will fail in most of the cases, 
                // so we should get the version from the file name.
                if (ExternalFileInfo.IsAccountantsTransferFileExtension(Path.GetExtension(fileInfo.FullPath)))
                {
                    // The file-name parser belongs to the active locale map, so the same name can
                    // produce different releases under US and GB.
                    GetQbxFileVersionInfoFromFileName(fileInfo);
                }
                else
                {
                    QfmLogger.LogErrorMessage("Unable to read version and stratum: " + exception.Message);
                    SetVersionToDefaultUnknown(fileInfo);
                }
            }
        }

        /// <summary>
        /// Method sets the default file meta data for unknown files
        /// </summary>
        /// <param name="fileInfo">File info</param>
        private static void SetVersionToDefaultUnknown(QfmFileInfo fileInfo)
        {
            fileInfo.Version = QBResource.QBUnknownVersion;
            fileInfo.Stratum = string.Empty;
            fileInfo.MajorRelease = string.Empty;
        }
    }
}
