using System;
using System.IO;
using System.Xml;

namespace AgtAppUtilClass.Utilities
{
    /// <summary>
    /// File helpers: XML elements of the preference files, path lengths of copied folders.
    /// </summary>
    public static class FileUtils
    {
        /// <summary>Writes &lt;name&gt;value&lt;/name&gt;.</summary>
        public static void WriteXmlElement(XmlTextWriter xml, string name, string value)
        {
            xml.WriteElementString(name, value);
        }

        /// <summary>
        /// The length of the longest full path that a file of the folder src gets when the
        /// folder's contents are copied into dst; 0 when src holds no file.
        /// </summary>
        public static int GetLongestCopiedFileFullPath(string src, string dst)
        {
            string source = Path.GetFullPath(Utils.LocalPath(src)).TrimEnd(Path.DirectorySeparatorChar);
            string target = Path.GetFullPath(Utils.LocalPath(dst)).TrimEnd(Path.DirectorySeparatorChar);
            int longest = 0;
            if (!Directory.Exists(source)) return 0;
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                longest = Math.Max(longest, target.Length + file.Length - source.Length);
            }
            return longest;
        }
    }
}
