namespace QfmCommon
{
    /// <summary>
    /// Meta data of a file that the file manager shows.
    /// </summary>
    public class QfmFileInfo
    {
        public string FullPath { get; set; }

        public string Extension { get; set; }

        public string Version { get; set; }

        public string Stratum { get; set; }

        public string MajorRelease { get; set; }
    }
}
