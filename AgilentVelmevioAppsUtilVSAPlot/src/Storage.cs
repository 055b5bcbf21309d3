/*
 * Saves plot data under one base name, Filename, to which each method appends its own extension:
 * an image in a chosen format, a one-column text file, or a two-column CSV, which LoadCSV can read
 * back. Each save deletes any existing file of that name first and reports success as a bool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

namespace Agilent.Velmevio.Apps.Util.VSAPlot
{
	public class Storage
	{
		private string m_Filename = "Untitled";
		private bool m_DeleteOriginal = true;

		public string Filename
		{
			get {return m_Filename;}
			set {m_Filename = value;}
		}

		public bool DeleteOriginal
		{
			get {return m_DeleteOriginal;}
			set {m_DeleteOriginal = value;}
		}

		public bool SaveImage(System.Drawing.Image picture, System.Drawing.Imaging.ImageFormat type)
		{
			bool result = false;

			// The extension is the format's name in lower case, so base "Untitled" with Png gives
			// "Untitled.png".
			String filename = Filename + "." + type.ToString().ToLower();

			try
			{
				if (File.Exists(filename))
					File.Delete(filename);

				picture.Save(filename, type);
				// The image is disposed only after a successful save, so the caller must not use
				// it afterwards.
				picture.Dispose();
				result = true;
			}
			catch
			{
				result = false;
			}

			return result;
		}

		public bool SaveTxt(string title, double[] data)
		{
			bool result = false;

			String filename = Filename + ".txt";

			StreamWriter stream = null;

			try
			{
				if (File.Exists(filename))
					File.Delete(filename);

				// write out the file into a delimited ASCII format
				stream = new StreamWriter(filename);

				// print out the graph title
				stream.WriteLine(title);

				// print out the data
				for (int i = 0; i < data.Length; i++)
				{
					stream.WriteLine(data[i]);
				}

				result = true;
			}
			catch (NullReferenceException)
			{
			}
			catch (IOException)
			{
			}
			finally
			{
				// Closing in finally releases the file even when writing fails partway.
				if (stream != null)
					stream.Close();
			}

			return result;
		}

		public bool SaveCSV(string column1Title, double[] column1, string column2Title, double[] column2)
		{
			bool result = false;

			String filename = Filename + ".csv";
			StreamWriter stream = null;

			try
			{
				if (File.Exists(filename))
					File.Delete(filename);

				// write out the file into a delimited ASCII format
				stream = new StreamWriter(filename);

				// print out the column titles
				stream.WriteLine(column1Title + "," + column2Title);

				// print out the data
				for (int i = 0; i < column1.Length; i++)
				{
					// Invariant culture keeps '.' as the decimal separator, so commas only
					// separate columns; the row count follows column1.
					stream.WriteLine(column1[i].ToString(CultureInfo.InvariantCulture) + "," + column2[i].ToString(CultureInfo.InvariantCulture));
				}

				result = true;
			}
			catch (NullReferenceException)
			{
			}
			catch (IOException)
			{
			}
			finally
			{
				if (stream != null)
					stream.Close();
			}

			return result;
		}

		/// <summary>
		/// Both columns come back flattened row by row: rows "1,2" and "3,4" give {1, 2, 3, 4}. If
		/// the file is absent, it returns false and value stays null.
		/// </summary>
		public bool LoadCSV(out double[] value)
		{
			bool result = false;

			String filename = Filename + ".csv";
			List<double> list = new List<double>();

			StreamReader stream = null;
			value = null;
			try
			{
				if (File.Exists(filename))
				{
					stream = new StreamReader(filename);

					// The first line holds the column titles that SaveCSV writes.
					stream.ReadLine();

					while (!stream.EndOfStream)
					{
						String readdata = stream.ReadLine();
						String[] actualdata = readdata.Split(',');

						list.Add(Double.Parse(actualdata[0], CultureInfo.InvariantCulture));
						list.Add(Double.Parse(actualdata[1], CultureInfo.InvariantCulture));
					}

					value = list.ToArray();

					result = true;
				}
			}
			catch (IOException)
			{
			}
			finally
			{
				if (stream != null)
					stream.Close();
			}
			return result;
		}
	}
}
