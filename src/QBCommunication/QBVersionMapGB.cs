/*
 * Maps GB QuickBooks release numbers to display version strings and decides which GB releases
 * count as upgradeable. QBFileInfo holds one IQBVersionMap, chosen through QBLocale ("en-GB"
 * selects this class), and forwards calls to it. GetVersion turns the major version and stratum
 * read from a file into a display string. Release2009 to Release2019 feed the IsVersionXXXX
 * checks, and IsUpgradeableVersion backs IsUpgradableVersion. QBFileInfo calls
 * GetQbxFileVersionInfoFromFileName only when reading an accountant's transfer file throws; that
 * method parses the version out of the path instead and fills the file info through GetVersion.
 */
namespace QfmExternalCommunication.QBCommunication
{
    #region Using Directives

    using System;
    using Properties;
    using QfmCommon;
    using QfmCommon.Utilities;

    #endregion Using Directives

    /// <summary>
    /// QBVersionMapGB contains the Version mapping for the GB QuickBooks codebase
    /// </summary>
    public class QBVersionMapGB: IQBVersionMap
    {
        /// <summary>
        /// Major release numbers are kept as strings and compared ordinally with MajorRelease
        /// values. In this map 2011 is "20" and no constant holds "21", which matches the
        /// GetVersion table: case 20 gives QB2011 and 21 falls to unknown.
        /// </summary>
        private const string _release2019 = "29";
        private const string _release2018 = "28";
        private const string _release2017 = "27";
        private const string _release2016 = "26";
        private const string _release2015 = "25";
        private const string _release2014 = "24";
        private const string _release2013 = "23";
        private const string _release2012 = "22";
        private const string _release2011 = "20";
        private const string _release2010 = "19";
        private const string _release2009 = "18";

        /// <summary>
        /// Resets all three version fields together, so no Stratum or MajorRelease set earlier is
        /// left beside the unknown version.
        /// </summary>
        private void SetVersionToDefaultUnknown(QfmFileInfo fileInfo)
        {
            fileInfo.Version = QBResource.QBUnknownVersion;
            fileInfo.Stratum = string.Empty;
            fileInfo.MajorRelease = string.Empty;
        }
       
        #region Properties

        /// <summary>
        /// These properties only expose the constants above. QBFileInfo.IsVersion2009 to
        /// IsVersion2019 compare a MajorRelease string against them with an ordinal comparison.
        /// </summary>
        public string Release2019
        {
            get
            {
                return _release2019;
            }
        }

        public string Release2018
        {
            get
            {
                return _release2018;
            }
        }

        public string Release2017
        {
            get
            {
                return _release2017;
            }
        }

        public string Release2016
        {
            get
            {
                return _release2016;
            }
        }

        public string Release2015
        {
            get
            {
                return _release2015;
            }
        }

        public string Release2014
        {
            get
            {
                return _release2014;
            }
        }

        public string Release2013
        {
            get
            {
                return _release2013;
            }
        }

        public string Release2012
        {
            get
            {
                return _release2012;
            }
        }

        public string Release2011
        {
            get
            {
                return _release2011;
            }
        }

        public string Release2010
        {
            get
            {
                return _release2010;
            }
        }

        public string Release2009
        {
            get
            {
                return _release2009;
            }
        }

        #endregion Properties

        /// <summary>
        /// Fills Version, Stratum and MajorRelease from the file path rather than from the file
        /// contents. fileInfo must not be null, because the log call reads FullPath before the try.
        /// Any failure after that point is logged and ends as unknown, including a null FullPath, a
        /// name too short for the six-character read, or non-numeric text.
        /// </summary>
        public void GetQbxFileVersionInfoFromFileName(QfmFileInfo fileInfo)
        {
            string quickBooksName = QfmCommon.Properties.Resources.QuickBooksName;
            QfmLogger.LogMessage(string.Format("Extracting version from QBX file {0}", fileInfo.FullPath));

            try
            {
                if (fileInfo.FullPath.Contains(quickBooksName))
                {
                    // The first occurrence of the product name is used, and the six characters
                    // right after it hold the version. Substring throws when fewer than six
                    // characters remain, and the catch turns that into unknown.
                    int offsetToVersion = fileInfo.FullPath.IndexOf(quickBooksName);
                    string version = fileInfo.FullPath.Substring(offsetToVersion + quickBooksName.Length, 6);

                    // added to handle portable file name coming with '.' before version, not required for company portable file.
                    if (version.Contains("."))
                    {
                        // A dotted name such as "12.0xx" or "19.0.." splits into two or more
                        // parts; only the part before the first dot is read.
                        string[] verstr = version.Split('.');
                        int majorRelease;

                        if (verstr.Length >= 2)
                        {
                            // The first two characters before the dot, plus 10, give the major
                            // release. For example, "19" gives 29, which is stored as MajorRelease
                            // "29", and GetVersion subtracts 10 again to format 19. A part shorter
                            // than two characters, or one that is not a number, throws into the
                            // catch.
                            majorRelease = Convert.ToInt16(verstr[0].Substring(0, 2)) + 10;
                            // Only results above 20, meaning two digits above 10, are accepted.
                            // Any accepted dotted name is marked Enterprise.
                            if (majorRelease > 20)
                            {
                                // Stratum has to be assigned before GetVersion, because GetVersion
                                // reads it to choose the Enterprise format over the year table.
                                fileInfo.Stratum = QBResource.InstanceFinderEnterpriseStratum;
                                fileInfo.MajorRelease = majorRelease.ToString();
                                fileInfo.Version = GetVersion(majorRelease, fileInfo.Stratum);
                            }
                            else
                            {
                                SetVersionToDefaultUnknown(fileInfo);
                            }
                        }
                        else
                        {
                            SetVersionToDefaultUnknown(fileInfo);
                        }
                    }
                    else
                    {
                        // QBX file name has 2 dummy chars and than maor version followed by minor version
                        int majorRelease = Convert.ToInt16(version.Substring(2, 2)) + 10;
                        // For example, if the third and fourth characters are "18", majorRelease
                        // is 28, and with the Standard stratum GetVersion returns QB2018 from the
                        // table. Values of 20 or below, such as GB 2011's 20, end as unknown here.
                        if (majorRelease > 20)
                        {
                            fileInfo.MajorRelease = majorRelease.ToString();
                            // Set before GetVersion for the same reason as above: a non-Enterprise
                            // stratum sends the lookup to the year switch.
                            fileInfo.Stratum = QBResource.InstanceFinderStandardStratum;
                            fileInfo.Version = GetVersion(majorRelease, fileInfo.Stratum);
                        }
                        else
                        {
                            SetVersionToDefaultUnknown(fileInfo);
                        }
                    }
                   
                }
                else
                {
                    // A path without the product name has no version to parse.
                    SetVersionToDefaultUnknown(fileInfo);
                }
            }
            catch (Exception exception)
            {
                // Errors are logged, not rethrown, so the caller gets fileInfo set to unknown
                // instead of an exception.
                QfmLogger.LogException(exception);
                SetVersionToDefaultUnknown(fileInfo);
            }
        }

        /// <summary>
        /// For the Enterprise stratum, the result is majorVersion minus 10 placed into
        /// QuickBooksBelVersionFormat. Any other stratum, including null or empty, looks
        /// majorVersion up in the year table. The == test compares strings ordinally and is
        /// case-sensitive.
        /// </summary>
        public string GetVersion(int majorVersion, string stratum)
        {
            string retValue;

            // special code for Enterprise Versions
            if (stratum == QBResource.InstanceFinderEnterpriseStratum)
            {
                // For example, 29 gives 19. A major version of 10 or less gives unknown.
                int entVersion = majorVersion - 10;
                if (entVersion > 0)
                {
                    retValue = string.Format(QBResource.QuickBooksBelVersionFormat, entVersion);
                }
                else
                {
                    retValue = QBResource.QBUnknownVersion;
                }
            }
            else
            {
                // In this map, values 1 through 20 and 22 through 29 each give one year, with 20
                // giving QB2011. The value 21 and anything outside the table return
                // QBUnknownVersion.
                switch (majorVersion)
                {
                    case 1:
                        retValue = QBResource.QB1992;
                        break;
                    case 2:
                        retValue = QBResource.QB1993;
                        break;
                    case 3:
                        retValue = QBResource.QB1994;
                        break;
                    case 4:
                        retValue = QBResource.QB1995;
                        break;
                    case 5:
                        retValue = QBResource.QB1996;
                        break;
                    case 6:
                        retValue = QBResource.QB1997;
                        break;
                    case 7:
                        retValue = QBResource.QB1998;
                        break;
                    case 8:
                        retValue = QBResource.QB1999;
                        break;
                    case 9:
                        retValue = QBResource.QB2000;
                        break;
                    case 10:
                        retValue = QBResource.QB2001;
                        break;
                    case 11:
                        retValue = QBResource.QB2002;
                        break;
                    case 12:
                        retValue = QBResource.QB2003;
                        break;
                    case 13:
                        retValue = QBResource.QB2004;
                        break;
                    case 14:
                        retValue = QBResource.QB2005;
                        break;
                    case 15:
                        retValue = QBResource.QB2006;
                        break;
                    case 16:
                        retValue = QBResource.QB2007;
                        break;
                    case 17:
                        retValue = QBResource.QB2008;
                        break;
                    case 18:
                        retValue = QBResource.QB2009;
                        break;
                    case 19:
                        retValue = QBResource.QB2010;
                        break;
                    case 20:
                        retValue = QBResource.QB2011;
                        break;
                    case 22:
                        retValue = QBResource.QB2012;
                        break;
                    case 23:
                        retValue = QBResource.QB2013;
                        break;
                    case 24:
                        retValue = QBResource.QB2014;
                        break;
                    case 25:
                        retValue = QBResource.QB2015;
                        break;
                    case 26:
                        retValue = QBResource.QB2016;
                        break;
                    case 27:
                        retValue = QBResource.QB2017;
                        break;
                    case 28:
                        retValue = QBResource.QB2018;
                        break;
                    case 29:
                        retValue = QBResource.QB2019;
                        break;
                    default:
                        retValue = QBResource.QBUnknownVersion;
                        break;
                }
            }
            return retValue;
        }
        
        /// <summary>
        /// True only for "28" and "29", compared ordinally. Null or any other value gives false.
        /// </summary>
        public bool IsUpgradeableVersion(string majorVersion)
        {
            return String.Equals(majorVersion, _release2018, StringComparison.Ordinal) ||
                String.Equals(majorVersion, _release2019, StringComparison.Ordinal); 
        }
    }
}
