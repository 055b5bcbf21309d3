/*
 * Runs a 3×3 weighted-sum kernel over a bitmap in place, reading from a copy. Smooth builds a box
 * kernel and passes it to Conv3x3.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace ZenriVio
{
	/// <summary>
	/// 3×3 convolution filters on 24bpp bitmaps, with ConvMatrix as the kernel.
	/// </summary>
	public static class BitmapFilter
	{
		/// <summary>
		/// Box smoothing: every neighbour weighs 1, the pixel itself nWeight.
		/// </summary>
		public static bool Smooth(Bitmap b, int nWeight)
		{
			ConvMatrix m = new ConvMatrix();
			m.SetAll(1);
			m.Pixel = nWeight;
			// Factor is the sum of the nine weights, so nWeight 1 gives the plain mean of the nine
			// pixels, with factor 9.
			m.Factor = nWeight + 8;
			return Conv3x3(b, m);
		}

		public static unsafe bool Conv3x3(Bitmap b, ConvMatrix m)
		{
			// A zero Factor would divide by zero, so the bitmap is left as it is and false is
			// returned.
			if (m.Factor == 0)
			{
				return false;
			}
			// Reading from the copy keeps pixels that are already filtered out of their
			// neighbours' sums.
			Bitmap src = (Bitmap)b.Clone();
			Rectangle rect = new Rectangle(0, 0, b.Width, b.Height);
			BitmapData bd = b.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
			BitmapData bs = src.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
			int stride = bd.Stride;
			byte* dst = (byte*)(void*)bd.Scan0;
			byte* s = (byte*)(void*)bs.Scan0;
			int[] k = { m.TopLeft, m.TopMid, m.TopRight, m.MidLeft, m.Pixel, m.MidRight, m.BottomLeft, m.BottomMid, m.BottomRight };
			// The outer rows and columns are skipped, so border pixels keep their values.
			for (int y = 1; y < b.Height - 1; y++)
			{
				for (int x = 1; x < b.Width - 1; x++)
				{
					for (int c = 0; c < 3; c++)
					{
						int sum = 0;
						int ki = 0;
						for (int dy = -1; dy <= 1; dy++)
						{
							for (int dx = -1; dx <= 1; dx++)
							{
								sum += k[ki++] * s[(y + dy) * stride + (x + dx) * 3 + c];
							}
						}
						// The sum is divided as an integer, the offset is added, then the value is
						// clamped: sum -40 with Factor 9 and Offset 0 gives -4, which is stored as
						// 0.
						int v = sum / m.Factor + m.Offset;
						dst[y * stride + x * 3 + c] = (byte)Math.Max(0, Math.Min(255, v));
					}
				}
			}
			b.UnlockBits(bd);
			src.UnlockBits(bs);
			src.Dispose();
			return true;
		}
	}
}
