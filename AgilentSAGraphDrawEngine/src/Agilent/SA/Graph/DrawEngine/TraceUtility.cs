/*
 * Static formatting helpers that turn numbers into display text by calling Module1 routines and
 * copying their character-pointer results into managed strings. The private constructor prevents
 * instances.
 */
namespace Agilent.SA.Graph.DrawEngine
{
	public partial class TraceUtil
	{	
		#region Private members.
		// private constructor 
		private TraceUtil()
		{
		}
		#endregion


		#region Format functions.
		public static unsafe string FormatFloat(double value, int len)
		{
			// new string(char*) copies characters up to the first null character.
			return new string(Module1.str_float(value, len));
		}

		public static unsafe string FormatDb(double value)
		{
			return new string(Module1.str_db(value));
		}
		
		public static int DigitsOfResolution(double value, double resolution, bool isFrequency)
		{
			return Module1.digits_res(value, resolution, isFrequency);
		}

		/// <summary>
		/// Forwards to the four-argument FormatX, passing true as its last argument.
		/// </summary>
		public static string FormatX(double value, double dRes, string sUnit)
		{
			return FormatX( value, dRes, sUnit, true);
		}
		#endregion
	}
}
