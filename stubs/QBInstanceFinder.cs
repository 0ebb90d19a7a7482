// Stand-in for the accounting program's instance finder (QBInstanceFinder), which can't be had
// here. It reads a data file's header from a stand-in file: the root element's majorVersion and
// stratum attributes. It closes the program's background processes by their names.
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;

namespace QBInstanceFinder
{
    public struct FileVersionInfo
    {
        public short majorVersion;
        public string stratum;
    }

    public class InstanceFinderUtilClass
    {
        public FileVersionInfo GetDataFileVersionInfo(string path)
        {
            return ReadHeader(path);
        }

        public FileVersionInfo GetPortFileVersionInfo(string path)
        {
            return ReadHeader(path);
        }

        public FileVersionInfo GetBackupFileVersionInfo(string path)
        {
            return ReadHeader(path);
        }

        /// <summary>
        /// Ends every process named QBW and the version; 1 where one was ended, else 0.
        /// </summary>
        public uint CloseQBInBackground(int version)
        {
            uint closed = 0;
            foreach (Process process in Process.GetProcessesByName("QBW" + version.ToString(CultureInfo.InvariantCulture)))
            {
                using (process)
                {
                    process.Kill();
                    process.WaitForExit();
                    closed = 1;
                }
            }
            return closed;
        }

        /// <summary>
        /// A missing file, one that is not XML, or one whose root lacks the header throws.
        /// </summary>
        private static FileVersionInfo ReadHeader(string path)
        {
            using (XmlReader reader = XmlReader.Create(path))
            {
                reader.MoveToContent();
                string majorVersion = reader.GetAttribute("majorVersion");
                string stratum = reader.GetAttribute("stratum");
                if (majorVersion == null || stratum == null)
                {
                    throw new COMException("The file has no version header: " + path);
                }
                return new FileVersionInfo
                {
                    majorVersion = short.Parse(majorVersion, CultureInfo.InvariantCulture),
                    stratum = stratum
                };
            }
        }
    }
}
