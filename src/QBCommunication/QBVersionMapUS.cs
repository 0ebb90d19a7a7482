/*
 * Maps US QuickBooks release numbers to display version strings and decides which US releases
 * count as upgradeable. QBFileInfo uses this class by default and whenever QBLocale is set to
 * "en-US", routing its version lookups, IsVersionXXXX checks and upgrade test through it. The
 * file-name parser is the fallback QBFileInfo uses when reading an accountant's transfer file
 * throws. The parser derives a major release from the path and passes it with a stratum to
 * GetVersion, and the result lands in the caller's file info.
 */
namespace QfmExternalCommunication.QBCommunication
{
    #region Using Directives

    using Properties;
    using QfmCommon;
    using QfmCommon.Utilities;
    using System;

    #endregion Using Directives

    /// <summary>
    /// QBVersionMapUS contains the Version mapping for the US QuickBooks codebase
    /// </summary>
    public class QBVersionMapUS: IQBVersionMap
    {
        /// <summary>
        /// Here 2009 is "19", 2010 is "20" and 2011 is "21". Each constant matches the GetVersion
        /// case that returns the same year.
        /// </summary>
        private const string _release2019 = "29";
        private const string _release2018 = "28";
        private const string _release2017 = "27";
        private const string _release2016 = "26";
        private const string _release2015 = "25";
        private const string _release2014 = "24";
        private const string _release2013 = "23";
        private const string _release2012 = "22";
        private const string _release2011 = "21";
        private const string _release2010 = "20";
        private const string _release2009 = "19";

        /// <summary>
        /// Clears Stratum and MajorRelease together with setting the unknown version, so the three
        /// fields always agree after a failure.
        /// </summary>
        private void SetVersionToDefaultUnknown(QfmFileInfo fileInfo)
        {
            fileInfo.Version = QBResource.QBUnknownVersion;
            fileInfo.Stratum = string.Empty;
            fileInfo.MajorRelease = string.Empty;
        }

        #region Properties

        /// <summary>
        /// These properties only expose the constants. QBFileInfo's IsVersionXXXX methods compare a
        /// MajorRelease string with them ordinally.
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
        /// Reads the version from the path instead of the file. fileInfo itself must not be null,
        /// because the log line reads FullPath outside the try. After that point every exception is
        /// logged and leaves the fields at unknown.
        /// </summary>
        public void GetQbxFileVersionInfoFromFileName(QfmFileInfo fileInfo)
        {
            string quickBooksName = QfmCommon.Properties.Resources.QuickBooksName;
            QfmLogger.LogMessage(string.Format("Extracting version from QBX file {0}", fileInfo.FullPath));

            try
            {
                if (fileInfo.FullPath.Contains(quickBooksName))
                {
                    // Uses the first occurrence of the product name. Exactly six characters after
                    // it are taken, and Substring throws if the path ends sooner, which the catch
                    // handles.
                    int offsetToVersion = fileInfo.FullPath.IndexOf(quickBooksName);
                    string version = fileInfo.FullPath.Substring(offsetToVersion + quickBooksName.Length, 6);

                    // added to handle portable file name coming with '.' before version, not required for company portable file.
                    if (version.Contains("."))
                    {
                        // A six-character slice that contains a dot always splits into at least
                        // two parts, and only the part before the first dot is read.
                        string[] verstr = version.Split('.');
                        int majorRelease;

                        if (verstr.Length >= 2)
                        {
                            // For example, "12" plus 10 gives 22. GetVersion then formats 22 minus
                            // 10, which is 12. A part before the dot that is shorter than two
                            // characters, or not numeric, throws into the catch.
                            majorRelease = Convert.ToInt16(verstr[0].Substring(0, 2)) + 10;
                            // Accepts only values above 20. Every accepted dotted name is treated
                            // as Enterprise.
                            if (majorRelease > 20)
                            {
                                // Assigned before GetVersion because GetVersion reads this stratum
                                // to pick the Enterprise branch.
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
                        // For example, if the third and fourth characters are "17", majorRelease
                        // is 27, and with the Standard stratum GetVersion returns QB2017. US 2010
                        // ("20") and earlier therefore end as unknown on this path.
                        if (majorRelease > 20)
                        {
                            fileInfo.MajorRelease = majorRelease.ToString();
                            // Must precede GetVersion, since a non-Enterprise stratum sends the
                            // lookup to the year switch.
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
                    // No product name in the path means there is no version to extract.
                    SetVersionToDefaultUnknown(fileInfo);
                }
            }
            catch (Exception exception)
            {
                // The exception is logged and swallowed, so callers see an unknown version rather
                // than an error.
                QfmLogger.LogException(exception);
                SetVersionToDefaultUnknown(fileInfo);
            }
        }

        /// <summary>
        /// Returns a display string. For the Enterprise stratum this is majorVersion minus 10 in
        /// QuickBooksBelVersionFormat. Any other stratum, including null or empty, goes to the year
        /// switch. The stratum test is an ordinal, case-sensitive string comparison.
        /// </summary>
        public string GetVersion(int majorVersion, string stratum)
        {
            string retValue;

            // special code for Enterprise Versions
            if (stratum == QBResource.InstanceFinderEnterpriseStratum)
            {
                // For example, 22 gives 12. Values of 10 or less give unknown.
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
                // Case 14 has no entry in this map, so 14 returns unknown and 15 maps to QB2005.
                // Each later value maps to the following year, ending with 29 for QB2019, and
                // anything outside the table returns QBUnknownVersion.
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
                    case 15:
                        retValue = QBResource.QB2005;
                        break;
                    case 16:
                        retValue = QBResource.QB2006;
                        break;
                    case 17:
                        retValue = QBResource.QB2007;
                        break;
                    case 18:
                        retValue = QBResource.QB2008;
                        break;
                    case 19:
                        retValue = QBResource.QB2009;
                        break;
                    case 20:
                        retValue = QBResource.QB2010;
                        break;
                    case 21:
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
        /// True for "26" through "29", compared ordinally. Null or any other value gives false.
        /// </summary>
        public bool IsUpgradeableVersion(string majorVersion)
        {
            return String.Equals(majorVersion, _release2016, StringComparison.Ordinal) ||
                String.Equals(majorVersion, _release2017, StringComparison.Ordinal) ||
                String.Equals(majorVersion, _release2018, StringComparison.Ordinal) ||
                String.Equals(majorVersion, _release2019, StringComparison.Ordinal);
        }
    }
}
