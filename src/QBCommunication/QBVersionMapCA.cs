/*
 * Turns QuickBooks major release numbers into version strings and works out the version of a QBX
 * file from the characters that follow the product name in its path.
 * GetQbxFileVersionInfoFromFileName reads two digits, adds 10 to get the major release, and picks
 * the enterprise stratum when the six-character slice holds a dot and the standard stratum
 * otherwise. It then calls GetVersion to build the display text and writes all three results into
 * the QfmFileInfo it was given. Any path that does not fit, and any exception, ends in
 * SetVersionToDefaultUnknown. The class holds only constants, so instances share no changing
 * state.
 */
namespace QfmExternalCommunication.QBCommunication
{
    using System;
    using System.Linq;
    using QfmCommon;
    using QfmCommon.Utilities;
    using QfmExternalCommunication.Properties;

    /// <summary>
    /// Base class which defines method and provides implementation with respect to QuickBooks 
    /// version matching and version information
    /// </summary>
    public class QBVersionMapCA : IQBVersionMap
    {
        #region Constants
        // Note: 2006, 2007, 2008, 2014 and 2015 DO NOT have qbw file types 
        private const string _release2019 = "29";
        private const string _release2018 = "28";
        private const string _release2017 = "27";
        private const string _release2016 = "26";
        private const string _release2015 = "25";
        private const string _release2014 = "24";
        private const string _release2013 = "23";
        private const string _release2012 = "22";
        /// <summary>
        /// Release numbers jump from "20" to "22" here. No constant exists for 21, and GetVersion
        /// has no case for 21 either.
        /// </summary>
        private const string _release2011 = "20";
        private const string _release2010 = "19";
        private const string _release2009 = "18";
        #endregion

        #region Private Methods
        /// <summary>
        /// Resets all three fields together, so a fileInfo that was partly filled before a failure
        /// does not keep a mixed result. For example, Stratum is assigned before GetVersion runs in
        /// the enterprise branch.
        /// </summary>
        private void SetVersionToDefaultUnknown(QfmFileInfo fileInfo)
        {
            fileInfo.Version = QBResource.QBUnknownVersion;
            fileInfo.Stratum = string.Empty;
            fileInfo.MajorRelease = string.Empty;
        }
        #endregion

        #region Properties

        /// <summary>Major release identifier.</summary>
        public string Release2019
        {
            get
            {
                return _release2019;
            }
        }
        /// <summary>Major release identifier.</summary>
        public string Release2018
        {
            get
            {
                return _release2018;
            }
        }
        /// <summary>Major release identifier.</summary>
        public string Release2017
        {
            get
            {
                return _release2017;
            }
        }
        /// <summary>Major release identifier.</summary>
        public string Release2016
        {
            get
            {
                return _release2016;
            }
        }

        /// <summary>Major release identifier.</summary>
        public string Release2015
        {
            get
            {
                return _release2015;
            }
        }

        /// <summary>Major release identifier.</summary>
        public string Release2014
        {
            get
            {
                return _release2014;
            }
        }

        /// <summary>Major release identifier.</summary>
        public string Release2013
        {
            get
            {
                return _release2013;
            }
        }

        /// <summary>Major release identifier.</summary>
        public string Release2012
        {
            get
            {
                return _release2012;
            }
        }

        /// <summary>Major release identifier.</summary>
        public string Release2011
        {
            get
            {
                return _release2011;
            }
        }
        /// <summary>Major release identifier.</summary>
        public string Release2010
        {
            get
            {
                return _release2010;
            }
        }

        /// <summary>Major release identifier.</summary>
        public string Release2009
        {
            get
            {
                return _release2009;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Determine the QBX file version.
        /// </summary>
        /// <param name="fileInfo">The QBX fileInfo</param>
        public void GetQbxFileVersionInfoFromFileName(QfmFileInfo fileInfo)
        {
            // The version digits are read from the path text right after this name. The path must
            // therefore contain it exactly, because Contains and IndexOf compare case-sensitively.
            string quickBooks = QfmCommon.Properties.Resources.QuickBooksName;
            QfmLogger.LogMessage(string.Format("Extracting version from QBX file {0}", fileInfo.FullPath));
            try
            {
                // Paths without the product name cannot be read, so they get the unknown version
                // rather than a guess.
                if (fileInfo.FullPath.Contains(quickBooks))
                {
                    int index = fileInfo.FullPath.IndexOf(quickBooks);
                    // Takes exactly six characters after the name. If fewer than six remain,
                    // Substring throws, and the catch below marks the file unknown.
                    string version = fileInfo.FullPath.Substring(index + quickBooks.Length, 6);
                    if (version.Contains(@"."))
                    {
                        //examples: 10.5.9.2314
                        string[] arr = version.Split('.');
                        // Only the part before the first dot is read. With the six characters
                        // "13.abc", the split gives "13" and "abc", so the major release is 13 + 10 = 23.
                        if (arr.Length >= 2)
                        {
                            // Substring(0, 2) throws when the part before the dot is only one
                            // character long, and Convert.ToInt16 throws on non-numeric text. Both
                            // cases end in the catch.
                            int majorRelease = Convert.ToInt16(arr[0].Substring(0, 2)) + 10;
                             //the file version number rule does not follow the convention for pre-QBSE2009
                             if (majorRelease > 20)
                             {
                                 // A dot in the slice marks an enterprise file. GetVersion then
                                 // formats majorRelease minus 10 instead of using the year table.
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
                            // A slice that has a dot but gives fewer than two parts cannot be
                            // read, so the file is marked unknown.
                            SetVersionToDefaultUnknown(fileInfo);
                        }
                    }
                    else
                    {
                        // Without a dot, the digits are taken from positions 2 and 3 of the slice.
                        // If those positions hold "13", the result is 13 + 10 = 23, which
                        // GetVersion maps to the 2013 resource.
                        int majorRelease = Convert.ToInt16(version.Substring(2, 2)) + 10;
                        //the file version number rule does not follow the convention for pre-QBSE2009
                        if (majorRelease > 20)
                        {
                            // This branch is reached only for values above 20. A value of exactly
                            // 21 still comes back unknown, because GetVersion's switch has no case
                            // 21.
                            fileInfo.MajorRelease = majorRelease.ToString();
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
                    // Unknown is also the result when the product name is absent, so callers
                    // always get all three fields set.
                    SetVersionToDefaultUnknown(fileInfo);
                }
            }
            catch (Exception ex)
            {
                // Catches every exception type, including out-of-range Substring calls and failed
                // number conversions, so this method never throws to its caller. The error is
                // logged, and the file is marked unknown instead.
                QfmLogger.LogException(ex);
                SetVersionToDefaultUnknown(fileInfo);
            }
        }

        /// <summary>
        /// Get version from File based on its Major version in QBX
        /// </summary>
        /// <param name="majorVersion">Major version in QBX header</param>
        /// <param name="stratum">QBX stratum value</param>
        public string GetVersion(int majorVersion, string stratum)
        {
            string version;
            // Uses string equality on the value, so the stratum must match the enterprise resource
            // text exactly for the year table to be skipped.
            if (stratum == QBResource.InstanceFinderEnterpriseStratum)
            {
                // When called from the enterprise branch, majorVersion is always above 20, so this
                // value is at least 11 there. Callers that pass 10 or less get the unknown
                // version. For example, majorVersion 23 formats with the value 13.
                int enterpriseYearValue = majorVersion - 10;
                if (enterpriseYearValue > 0)
                {
                    version = string.Format(QBResource.QuickBooksBelVersionFormat, enterpriseYearValue);
                }
                else
                {
                    version = QBResource.QBUnknownVersion;
                }
                return version;
            }
            // Standard stratum, and any stratum text that is not the enterprise value, goes
            // through this table of major release to year resource.
            switch (majorVersion)
            {
                case 1:
                    version = QBResource.QB1992;
                    break;
                case 2:
                    version = QBResource.QB1993;
                    break;
                case 3:
                    version = QBResource.QB1994;
                    break;
                case 4:
                    version = QBResource.QB1995;
                    break;
                case 5:
                    version = QBResource.QB1996;
                    break;
                case 6:
                    version = QBResource.QB1997;
                    break;
                case 7:
                    version = QBResource.QB1998;
                    break;
                case 8:
                    version = QBResource.QB1999;
                    break;
                case 9:
                    version = QBResource.QB2000;
                    break;
                case 10:
                    version = QBResource.QB2001;
                    break;
                case 11:
                    version = QBResource.QB2002;
                    break;
                case 12:
                    version = QBResource.QB2003;
                    break;
                case 13:
                    version = QBResource.QB2004;
                    break;
                case 14:
                    version = QBResource.QB2005;
                    break;
                case 15:
                    version = QBResource.QB2006;
                    break;
                case 16:
                    version = QBResource.QB2007;
                    break;
                case 17:
                    version = QBResource.QB2008;
                    break;
                case 18:
                    version = QBResource.QB2009;
                    break;
                case 19:
                    version = QBResource.QB2010;
                    break;
                case 20:
                    version = QBResource.QB2011;
                    break;
                // Case 21 is absent, so 21 falls to the default and yields the unknown version.
                case 22:
                    version = QBResource.QB2012;
                    break;
                case 23:
                    version = QBResource.QB2013;
                    break;
                case 24:
                    version = QBResource.QB2014;
                    break;
                case 25:
                    version = QBResource.QB2015;
                    break;
                case 26:
                    version = QBResource.QB2016;
                    break;
                case 27:
                    version = QBResource.QB2017;
                    break;
                case 28:
                    version = QBResource.QB2018;
                    break;
                case 29:
                    version = QBResource.QB2019;
                    break;
                // Zero, negative numbers, 21 and anything above 29 all end here.
                default:
                    version = QBResource.QBUnknownVersion;
                    break;
            }
            return version;
        }

        /// <summary>
        /// Determine if the version is AT, TCU.
        /// </summary>
        /// <param name="majorVersion">File's version date</param>
        public bool IsUpgradeableVersion(string majorVersion)
        {
            // Only the exact strings "28" and "29" match, compared by ordinal value, so null
            // returns false and so does text with extra spaces, such as "28 ".
            return (string.Equals(majorVersion, _release2018, StringComparison.Ordinal) ||
                string.Equals(majorVersion, _release2019, StringComparison.Ordinal));
        }
        #endregion
    }
}
