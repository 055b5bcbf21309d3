/*
 * Shows a report file in a browser control and packs it into one MIME multipart/related file. The
 * HTML goes first as a base64 part, then one base64 part for each local file the page names in a
 * double-quoted src or href attribute. SetReport stores the path that NavigateToReport,
 * PromptSaveMHT and SaveMHT all read, so it has to be called first. PromptSaveMHT checks that the
 * file exists before handing the chosen path to SaveMHT.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TestStepLib
{
    /// <summary>
    /// Shows an HTML report in a WebBrowser control and saves it as a single-file web archive
    /// (.mht: the page and the files it refers to in one MIME multipart/related message).
    /// </summary>
    public class WebReport
    {
        private WebBrowser mBrowser;
        private Evaluator mEvaluator;
        private string mReportFile;

        public WebReport(WebBrowser browser, Evaluator evaluator)
        {
            mBrowser = browser;
            mEvaluator = evaluator;
        }

        /// <summary>The file to show; null shows nothing.</summary>
        public void SetReport(string file)
        {
            mReportFile = file;
        }

        public void NavigateToReport()
        {
            if (mBrowser == null)
                return;
            // An unset or missing file shows a blank page, so an older report no longer stays on
            // screen.
            if (mReportFile != null && File.Exists(mReportFile))
                mBrowser.Navigate(new Uri(Path.GetFullPath(mReportFile)));
            else
                mBrowser.Navigate("about:blank");
        }

        public void PromptSaveMHT()
        {
            if (mReportFile == null || !File.Exists(mReportFile))
                return;
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "Web Archive, single file (*.mht)|*.mht";
                dlg.DefaultExt = "mht";
                dlg.FileName = Path.GetFileNameWithoutExtension(mReportFile) + ".mht";
                // With no browser the dialog gets no owner; otherwise the browser's form owns it.
                if (dlg.ShowDialog(mBrowser == null ? null : mBrowser.FindForm()) == DialogResult.OK)
                    SaveMHT(dlg.FileName);
            }
        }

        /// <summary>Writes the report and the local files it refers to into one .mht file.</summary>
        public void SaveMHT(string mhtFile)
        {
            const string boundary = "----=_NextPart_WebReport";
            // mReportFile is read with no check here, so callers must have set an existing report
            // first, as PromptSaveMHT makes sure.
            string html = File.ReadAllText(mReportFile);
            string dir = Path.GetDirectoryName(Path.GetFullPath(mReportFile));
            StringBuilder sb = new StringBuilder();
            sb.Append("MIME-Version: 1.0\r\n");
            sb.Append("Content-Type: multipart/related; boundary=\"" + boundary + "\"; type=\"text/html\"\r\n\r\n");
            mAppendPart(sb, boundary, "text/html; charset=\"utf-8\"", Path.GetFileName(mReportFile), Encoding.UTF8.GetBytes(html));

            List<string> done = new List<string>();
            foreach (Match m in Regex.Matches(html, "(?:src|href)=\"([^\"#:]+)\"", RegexOptions.IgnoreCase))
            {
                string rel = m.Groups[1].Value;
                // Relative paths resolve against the report's own folder, so "img\logo.png" is
                // looked for in an img folder beside the report.
                string file = Path.Combine(dir, rel.Replace('\\', '/'));
                // done holds the attribute text as written, so a file named twice in the same way
                // is stored once; references to missing files are skipped.
                if (done.Contains(rel) || !File.Exists(file))
                    continue;
                done.Add(rel);
                // Content-Location keeps the path as the page wrote it, which ties the part back
                // to its reference in the HTML.
                mAppendPart(sb, boundary, mContentType(file), rel, File.ReadAllBytes(file));
            }
            sb.Append("--" + boundary + "--\r\n");
            // The HTML and every file are already base64 here, so ASCII bears only on the header
            // text, such as the paths.
            File.WriteAllText(mhtFile, sb.ToString(), Encoding.ASCII);
        }

        private static void mAppendPart(StringBuilder sb, string boundary, string contentType, string location, byte[] data)
        {
            sb.Append("--" + boundary + "\r\n");
            sb.Append("Content-Type: " + contentType + "\r\n");
            sb.Append("Content-Transfer-Encoding: base64\r\n");
            sb.Append("Content-Location: " + location + "\r\n\r\n");
            // InsertLineBreaks splits the base64 into lines of 76 characters, which keeps the
            // message's lines short.
            sb.Append(Convert.ToBase64String(data, Base64FormattingOptions.InsertLineBreaks));
            sb.Append("\r\n\r\n");
        }

        private static string mContentType(string file)
        {
            // The check ignores case, so "A.PNG" gives image/png; unknown extensions fall back to
            // application/octet-stream.
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".gif": return "image/gif";
                case ".bmp": return "image/bmp";
                case ".css": return "text/css";
                case ".htm":
                case ".html": return "text/html";
                default: return "application/octet-stream";
            }
        }
    }
}
