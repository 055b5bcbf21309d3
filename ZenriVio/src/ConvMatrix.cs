/*
 * Holds nine integer weights in a 3x3 grid, plus Factor and Offset; defaults are centre 1, others
 * 0, and SetAll overwrites only the nine weights.
 */
namespace ZenriVio
{
	public class ConvMatrix
	{
		public int TopLeft		= 0;
		public int TopMid		= 0;
		public int TopRight		= 0;
		public int MidLeft		= 0;
		public int Pixel		= 1;
		public int MidRight		= 0;
		public int BottomLeft	= 0;
		public int BottomMid	= 0;
		public int BottomRight	= 0;
		public int Factor		= 1;
		public int Offset		= 0;

		public void SetAll(int nVal)
		{
			TopLeft = 
			TopMid = 
			TopRight =
			MidLeft =
			Pixel =
			MidRight =
			BottomLeft =
			BottomMid =
			BottomRight = nVal;

		}
	}
}
