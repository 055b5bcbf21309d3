/*
 * Saves a bitmap, a text trace and a two-column CSV through Storage into a fresh folder, then
 * reads the CSV back. Filename carries no extension, and each save appends its own (.png, .txt). A
 * missing CSV makes LoadCSV return false with a null array.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Agilent.Velmevio.Apps.Util.VSAPlot;
using Xunit;

namespace ZenriVio.Tests
{
    public class StorageTests
    {
        [Fact]
        public void SavesImageTextAndCsvAndLoadsTheCsvBack()
        {
            string dir = TestDirs.Fresh("storage");
            Storage storage = new Storage();
            storage.Filename = Path.Combine(dir, "plot");

            Assert.True(storage.SaveImage(new Bitmap(8, 8), ImageFormat.Png));
            Assert.True(File.Exists(storage.Filename + ".png"));

            Assert.True(storage.SaveTxt("Trace", new double[] { 1.5, -2 }));
            // The text file has the heading on its first line, then one value per line.
            Assert.Equal(new[] { "Trace", "1.5", "-2" }, File.ReadAllLines(storage.Filename + ".txt"));

            Assert.True(storage.SaveCSV("Time", new double[] { 0, 1e-9 }, "Volts", new double[] { 0.25, -0.5 }));
            double[] values;
            Assert.True(storage.LoadCSV(out values));
            // LoadCSV flattens the file row by row, each row giving time then volts: 0, 0.25, then
            // 1e-9, -0.5.
            Assert.Equal(new double[] { 0, 0.25, 1e-9, -0.5 }, values);
        }

        [Fact]
        public void LoadCsvOfAMissingFileGivesNothing()
        {
            Storage storage = new Storage();
            storage.Filename = Path.Combine(TestDirs.Fresh("storage-missing"), "none");
            double[] values;
            // The folder is new and empty, so there is nothing to load.
            Assert.False(storage.LoadCSV(out values));
            Assert.Null(values);
        }
    }
}
