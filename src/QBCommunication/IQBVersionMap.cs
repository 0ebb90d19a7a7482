/*
 * Describes a lookup of version strings for each yearly release, with methods that map a major
 * version and stratum to a version string and test whether a major version can be upgraded.
 */
using QfmCommon;

namespace QfmExternalCommunication.QBCommunication
{
    public interface IQBVersionMap
    {
        #region Public Properties
        string Release2019 { get; }
        string Release2018 { get; }
        string Release2017 { get; }
        string Release2016 { get; }
        string Release2015 { get; }
        string Release2014 { get; }
        string Release2013 { get; }
        string Release2012 { get; }
        string Release2011 { get; }
        string Release2010 { get; }
        string Release2009 { get; }
        #endregion

        #region Public Methods

        bool IsUpgradeableVersion(string majorVersion);
        string GetVersion(int majorVersion, string stratum);
        /// <summary>
        /// Returns nothing, so any version details read from the file name can only be written into
        /// the passed QfmFileInfo.
        /// </summary>
        void GetQbxFileVersionInfoFromFileName(QfmFileInfo fileInfo);
        #endregion
    }
}
