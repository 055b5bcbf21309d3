/*
 * Saves the scope's screen image as a PNG in the report files folder for a compliance step's next
 * result. ReportImage picks an unused name under the test and trial prefix, reads the image block
 * with mReadScreenImage, and, when asked, marks red pixels with mCircleRedPoints. It then writes
 * the file, registers it with AteFileManager as a file of the test's current trial, and points the
 * step's Imagefile at it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using AgtAppUtilClass;
using TestStepLib.Steps;

namespace TestStepLib
{
    public partial class ComplianceReporter
    {
        /// <summary>
        /// Saves the scope's screen image for the step's next result into the report files folder
        /// (as a file of the test's current trial) and names it in the step's Imagefile, relative
        /// to the report folder. With circleRedPoints the red points on the screen (failures) are
        /// circled.
        /// </summary>
        public void ReportImage(ComplianceStep cstep, Test test, string caption, bool circleRedPoints)
        {
            Settings settings = Settings.GetInstance();
            Directory.CreateDirectory(settings.ReportFilesDir);
            string prefix = AteFileManager.Instance.MakeTestTrialPrefix(test) + "image";
            // Numbering starts at 1 and skips every existing file, so with image1 and image2 of
            // this trial present n ends at 3, and earlier images are never overwritten.
            int n = 1;
            while (File.Exists(Path.Combine(settings.ReportFilesDir, prefix + n + ".png")))
                n++;
            string file = Path.Combine(settings.ReportFilesDir, prefix + n + ".png");

            byte[] png = mReadScreenImage(IOManager.I.Scope);
            if (circleRedPoints)
                png = mCircleRedPoints(png);
            File.WriteAllBytes(file, png);
            AteFileManager.Instance.AddFile(test, file);

            // Only the last folder name and the file name are joined with "/", giving
            // "<folder>/<prefix>image3.png".
            cstep.Imagefile = Path.GetFileName(settings.ReportFilesDir) + "/" + Path.GetFileName(file);
            // A null caption leaves the step's existing ImageCaption as it is.
            if (caption != null)
                cstep.ImageCaption = caption;
        }

        /// <summary>The reply of :DISPlay:DATA? PNG, a definite-length block.</summary>
        private static byte[] mReadScreenImage(Sicl scope)
        {
            scope.Output(":DISPlay:DATA? PNG");
            // The reply is an IEEE 488.2 definite-length block: '#', one digit N, N digits giving
            // the byte count, then the data; "#45000" means 4 length digits and 5000 bytes.
            if (scope.ReadByte() != (byte)'#')
                throw new Sicl.SiclIOException("The scope sent no image block.");
            int digits = int.Parse(scope.ReadString(1));
            int length = int.Parse(scope.ReadString(digits));
            return scope.ReadBinary(length);
        }

        private static byte[] mCircleRedPoints(byte[] png)
        {
            using (MemoryStream source = new MemoryStream(png))
            using (Bitmap bmp = new Bitmap(source))
            {
                Rectangle box = Rectangle.Empty;
                for (int y = 0; y < bmp.Height; y++)
                {
                    for (int x = 0; x < bmp.Width; x++)
                    {
                        Color c = bmp.GetPixel(x, y);
                        if (c.R > 200 && c.G < 80 && c.B < 80)
                            box = box.IsEmpty ? new Rectangle(x, y, 1, 1) : Rectangle.Union(box, new Rectangle(x, y, 1, 1));
                    }
                }
                if (!box.IsEmpty)
                {
                    // The box grows by 12 pixels on each side, so a lone red pixel at (100,50)
                    // gives an ellipse in (88,38,25,25).
                    box.Inflate(12, 12);
                    using (Graphics g = Graphics.FromImage(bmp))
                    using (Pen pen = new Pen(Color.Red, 3))
                    {
                        g.DrawEllipse(pen, box);
                    }
                }
                // The bitmap is re-encoded as PNG even when no ellipse was drawn.
                using (MemoryStream ms = new MemoryStream())
                {
                    bmp.Save(ms, ImageFormat.Png);
                    return ms.ToArray();
                }
            }
        }
    }
}
