// Stand-in for the Win32 GDI/USER calls of the graph control's native code (GetDC, pens, brushes,
// regions, clip, LineTo, Polygon, text, BitBlt, text metrics) over System.Drawing. Handles are small
// integers from a handle table so that the engine's 4-byte slots hold them. A device context draws
// into a back-buffer Bitmap of the window; ReleaseDC copies it to the window.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Agilent.SA.Graph.DrawEngine
{
	/// <summary>A device context: Graphics over a bitmap with the selected objects and text state.</summary>
	internal class GdiDC
	{
		internal Bitmap bitmap;
		internal Graphics g;
		internal int hwnd;
		internal int hPen, hBrush, hFont, hBitmap;
		internal int curX, curY;
		internal int textColor, bkColor = 0xFFFFFF, bkMode = 2;
	}

	/// <summary>A pen: style, width and COLORREF.</summary>
	internal class GdiPen { internal int style, width, color; }
	internal class GdiBrush { internal int color; }
	internal class GdiRegion { internal Rectangle rect; internal bool none; }

	internal unsafe partial class Module1
	{
		internal const int LOGPIXELSX = 88;
		internal const int LOGPIXELSY = 90;
		internal const int OPAQUE = 2;
		internal const int TRANSPARENT = 1;
		internal const int PS_SOLID = 0;

		private static readonly List<object> s_gdiObjects = new List<object>();
		private static readonly Dictionary<int, Bitmap> s_backBuffers = new Dictionary<int, Bitmap>();
		[ThreadStatic] internal static Graphics s_presentTo;

		/// <summary>Stores obj in the handle table and returns its handle (index + 16).</summary>
		internal static int GdiAlloc(object obj)
		{
			lock (s_gdiObjects)
			{
				int i = s_gdiObjects.IndexOf(null);
				if (i < 0) { s_gdiObjects.Add(obj); i = s_gdiObjects.Count - 1; }
				else s_gdiObjects[i] = obj;
				return i + 16;
			}
		}

		internal static object GdiGet(int h)
		{
			lock (s_gdiObjects)
			{
				int i = h - 16;
				return (i >= 0 && i < s_gdiObjects.Count) ? s_gdiObjects[i] : null;
			}
		}

		private static void GdiFree(int h)
		{
			lock (s_gdiObjects)
			{
				int i = h - 16;
				if (i >= 0 && i < s_gdiObjects.Count) s_gdiObjects[i] = null;
			}
		}

		internal static Color ColorOf(int colorRef)
		{
			return Color.FromArgb(colorRef & 0xFF, (colorRef >> 8) & 0xFF, (colorRef >> 16) & 0xFF);
		}

		private static GdiDC DC(int hdc) { return GdiGet(hdc) as GdiDC; }

		internal static HDC__* GetDC(int hwnd)
		{
			Control ctl = Control.FromHandle(new IntPtr(hwnd));
			Size size = ctl != null ? ctl.ClientSize : new Size(1, 1);
			if (size.Width < 1) size.Width = 1;
			if (size.Height < 1) size.Height = 1;
			Bitmap bmp;
			lock (s_backBuffers)
			{
				if (!s_backBuffers.TryGetValue(hwnd, out bmp) || bmp.Size != size)
				{
					if (bmp != null) bmp.Dispose();
					bmp = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
					s_backBuffers[hwnd] = bmp;
				}
			}
			GdiDC dc = new GdiDC { bitmap = bmp, g = Graphics.FromImage(bmp), hwnd = hwnd };
			dc.hFont = 0;
			return (HDC__*)GdiAlloc(dc);
		}

		/// <summary>Copies the back buffer to the window (or to the Graphics of the paint in progress) and frees the DC.</summary>
		internal static int ReleaseDC(int hwnd, int hdc)
		{
			GdiDC dc = DC(hdc);
			if (dc == null) return 0;
			dc.g.Dispose();
			Graphics target = s_presentTo;
			if (target != null)
				target.DrawImageUnscaled(dc.bitmap, 0, 0);
			else
			{
				Control ctl = Control.FromHandle(new IntPtr(hwnd));
				if (ctl != null && ctl.IsHandleCreated && ctl.Visible)
				{
					using (Graphics g = ctl.CreateGraphics())
						g.DrawImageUnscaled(dc.bitmap, 0, 0);
				}
			}
			GdiFree(hdc);
			return 1;
		}

		internal static int CreateCompatibleDC(int hdc)
		{
			GdiDC src = DC(hdc);
			Bitmap bmp = new Bitmap(1, 1, PixelFormat.Format32bppArgb);
			return GdiAlloc(new GdiDC { bitmap = bmp, g = Graphics.FromImage(bmp), hwnd = src != null ? src.hwnd : 0 });
		}

		/// <summary>Graphics over a DC's bitmap with the DC's clip, for the Draw* events.</summary>
		internal static Graphics GraphicsFromHdc(IntPtr hdc)
		{
			GdiDC dc = DC(hdc.ToInt32());
			if (dc == null) return Graphics.FromImage(new Bitmap(1, 1));
			Graphics g = Graphics.FromImage(dc.bitmap);
			g.Clip = dc.g.Clip;
			return g;
		}

		internal static HPEN__* CreatePen(int style, int width, uint color) { return (HPEN__*)GdiAlloc(new GdiPen { style = style, width = width, color = (int)color }); }
		internal static HPEN__* CreatePen(int style, int width, int color) { return CreatePen(style, width, (uint)color); }
		internal static void* CreateSolidBrush(int color) { return (void*)GdiAlloc(new GdiBrush { color = color }); }

		internal static int SelectObject(int hdc, int h)
		{
			GdiDC dc = DC(hdc);
			object o = GdiGet(h);
			if (dc == null || o == null) return 0;
			int old = 0;
			if (o is GdiPen) { old = dc.hPen; dc.hPen = h; }
			else if (o is GdiBrush) { old = dc.hBrush; dc.hBrush = h; }
			else if (o is Font) { old = dc.hFont; dc.hFont = h; }
			else if (o is Bitmap)
			{
				old = dc.hBitmap; dc.hBitmap = h;
				dc.g.Dispose(); dc.bitmap = (Bitmap)o; dc.g = Graphics.FromImage(dc.bitmap);
			}
			return old;
		}
		internal static int SelectObject(int hdc, uint h) { return SelectObject(hdc, (int)h); }
		internal static int SelectObject(int hdc, void* h) { return SelectObject(hdc, (int)h); }
		internal static int SelectObject(int hdc, IntPtr h) { return SelectObject(hdc, h.ToInt32()); }

		internal static int DeleteObject(int h)
		{
			object o = GdiGet(h);
			if (o == null || o is GdiDC) return 0;
			IDisposable d = o as IDisposable;
			if (d != null) d.Dispose();
			GdiFree(h);
			return 1;
		}
		internal static int DeleteObject(uint h) { return DeleteObject((int)h); }
		internal static int DeleteObject(void* h) { return DeleteObject((int)h); }

		private static Pen PenOf(GdiDC dc)
		{
			GdiPen p = GdiGet(dc.hPen) as GdiPen;
			if (p == null) return new Pen(Color.Black, 1);
			Pen pen = new Pen(ColorOf(p.color), Math.Max(1, p.width));
			if (p.style == 2) pen.DashStyle = DashStyle.Dot;
			else if (p.style == 1) pen.DashStyle = DashStyle.Dash;
			return pen;
		}

		internal static int MoveToEx(int hdc, int x, int y)
		{
			GdiDC dc = DC(hdc);
			if (dc == null) return 0;
			dc.curX = x; dc.curY = y;
			return 1;
		}

		/// <summary>
		/// Line from the current position to (x, y), the end point excluded as in GDI; a one-pixel
		/// step sets its start pixel (libgdiplus draws nothing for a zero-length line).
		/// </summary>
		internal static int LineTo(int hdc, int x, int y)
		{
			GdiDC dc = DC(hdc);
			if (dc == null) return 0;
			using (Pen pen = PenOf(dc))
			{
				if (dc.curX == x && dc.curY == y) { }
				else if (pen.Width <= 1 && (dc.curX == x || dc.curY == y))
				{
					int dx = Math.Sign(x - dc.curX), dy = Math.Sign(y - dc.curY);
					if (x - dx == dc.curX && y - dy == dc.curY)
						using (SolidBrush brush = new SolidBrush(pen.Color)) dc.g.FillRectangle(brush, dc.curX, dc.curY, 1, 1);
					else
						dc.g.DrawLine(pen, dc.curX, dc.curY, x - dx, y - dy);
				}
				else
					dc.g.DrawLine(pen, dc.curX, dc.curY, x, y);
			}
			dc.curX = x; dc.curY = y;
			return 1;
		}

		internal static int Polygon(int hdc, tagPOINT* pt, int n)
		{
			GdiDC dc = DC(hdc);
			if (dc == null || n < 2) return 0;
			Point[] pts = new Point[n];
			for (int i = 0; i < n; i++) pts[i] = new Point(pt[i].x, pt[i].y);
			GdiBrush b = GdiGet(dc.hBrush) as GdiBrush;
			if (b != null)
				using (SolidBrush brush = new SolidBrush(ColorOf(b.color))) dc.g.FillPolygon(brush, pts);
			using (Pen pen = PenOf(dc)) dc.g.DrawPolygon(pen, pts);
			return 1;
		}

		/// <summary>Fills a rectangle (right and bottom excluded) with a colour.</summary>
		internal static void FillRectColor(int hdc, int l, int t, int r, int b, int color)
		{
			GdiDC dc = DC(hdc);
			if (dc == null) return;
			if (r < l) { int s = l; l = r; r = s; }
			if (b < t) { int s = t; t = b; b = s; }
			using (SolidBrush brush = new SolidBrush(ColorOf(color))) dc.g.FillRectangle(brush, l, t, r - l, b - t);
		}

		internal static HRGN__* CreateRectRgn(int l, int t, int r, int b)
		{
			return (HRGN__*)GdiAlloc(new GdiRegion { rect = Rectangle.FromLTRB(Math.Min(l, r), Math.Min(t, b), Math.Max(l, r), Math.Max(t, b)) });
		}

		/// <summary>Copies the DC's clip into rgn: 1 when there is a clip, 0 when none.</summary>
		internal static int GetClipRgn(int hdc, HRGN__* rgn)
		{
			GdiDC dc = DC(hdc);
			GdiRegion r = GdiGet((int)rgn) as GdiRegion;
			if (dc == null || r == null) return -1;
			if (dc.g.IsClipEmpty || dc.g.Clip.IsInfinite(dc.g)) { r.none = true; return 0; }
			RectangleF b = dc.g.ClipBounds;
			r.rect = Rectangle.Round(b); r.none = false;
			return 1;
		}

		internal static int SelectClipRgn(int hdc, int rgn)
		{
			GdiDC dc = DC(hdc);
			if (dc == null) return 0;
			GdiRegion r = GdiGet(rgn) as GdiRegion;
			if (r == null || r.none) dc.g.ResetClip();
			else dc.g.SetClip(r.rect);
			return 1;
		}
		internal static int SelectClipRgn(int hdc, HRGN__* rgn) { return SelectClipRgn(hdc, (int)rgn); }

		internal static int IntersectClipRect(int hdc, int l, int t, int r, int b)
		{
			GdiDC dc = DC(hdc);
			if (dc == null) return 0;
			dc.g.IntersectClip(Rectangle.FromLTRB(Math.Min(l, r), Math.Min(t, b), Math.Max(l, r), Math.Max(t, b)));
			return 1;
		}

		/// <summary>BitBlt; only the raster operations the engine uses: DSTINVERT (0x550009) and SRCCOPY.</summary>
		internal static int BitBlt(int hdc, int x, int y, int w, int h, int hdcSrc, int xSrc, int ySrc, uint rop)
		{
			GdiDC dc = DC(hdc);
			if (dc == null) return 0;
			if (rop == 0x550009u)
			{
				Rectangle rc = Rectangle.Intersect(new Rectangle(x, y, w, h), new Rectangle(Point.Empty, dc.bitmap.Size));
				if (rc.Width <= 0 || rc.Height <= 0) return 1;
				dc.g.Flush();
				BitmapData data = dc.bitmap.LockBits(rc, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
				for (int row = 0; row < rc.Height; row++)
				{
					uint* p = (uint*)((byte*)data.Scan0 + row * data.Stride);
					for (int col = 0; col < rc.Width; col++) p[col] ^= 0x00FFFFFFu;
				}
				dc.bitmap.UnlockBits(data);
				return 1;
			}
			GdiDC src = DC(hdcSrc);
			if (src != null)
				dc.g.DrawImage(src.bitmap, new Rectangle(x, y, w, h), new Rectangle(xSrc, ySrc, w, h), GraphicsUnit.Pixel);
			return 1;
		}

		internal static int GetDeviceCaps(int hdc, int index)
		{
			GdiDC dc = DC(hdc);
			if (dc == null) return 96;
			return (int)(index == LOGPIXELSY ? dc.g.DpiY : dc.g.DpiX);
		}

		internal static int SetBkMode(int hdc, int mode) { GdiDC dc = DC(hdc); if (dc == null) return 0; int old = dc.bkMode; dc.bkMode = mode; return old; }
		internal static uint SetTextColor(int hdc, uint color) { GdiDC dc = DC(hdc); if (dc == null) return 0; int old = dc.textColor; dc.textColor = (int)color; return (uint)old; }
		internal static uint SetTextColor(int hdc, int color) { return SetTextColor(hdc, (uint)color); }
		internal static uint SetBkColor(int hdc, uint color) { GdiDC dc = DC(hdc); if (dc == null) return 0; int old = dc.bkColor; dc.bkColor = (int)color; return (uint)old; }
		internal static uint GetTextColor(int hdc) { GdiDC dc = DC(hdc); return dc == null ? 0 : (uint)dc.textColor; }

		private static Font FontOf(GdiDC dc)
		{
			Font f = GdiGet(dc.hFont) as Font;
			return f ?? Control.DefaultFont;
		}

		/// <summary>Size in pixels of a text in the DC's font.</summary>
		internal static Size TextExtent(int hdc, string s)
		{
			GdiDC dc = DC(hdc);
			if (dc == null) return Size.Empty;
			Size sz = TextRenderer.MeasureText(dc.g, s, FontOf(dc), Size.Empty, TextFormatFlags.NoPadding);
			return sz;
		}

		/// <summary>Draws a text at (x, y) (top left) in the text colour, on the background colour when OPAQUE.</summary>
		internal static int TextOut(int hdc, int x, int y, string s)
		{
			GdiDC dc = DC(hdc);
			if (dc == null) return 0;
			Font font = FontOf(dc);
			Size sz = TextExtent(hdc, s);
			if (dc.bkMode == OPAQUE)
				using (SolidBrush b = new SolidBrush(ColorOf(dc.bkColor))) dc.g.FillRectangle(b, x, y, sz.Width, sz.Height);
			TextRenderer.DrawText(dc.g, s, font, new Point(x, y), ColorOf(dc.textColor), TextFormatFlags.NoPadding);
			return 1;
		}

		internal static int GetTextMetricsA(HDC__* hdc, tagTEXTMETRICA* tm)
		{
			GdiDC dc = DC((int)hdc);
			if (dc == null) return 0;
			Font f = FontOf(dc);
			FontFamily ff = f.FontFamily;
			float em = ff.GetEmHeight(f.Style);
			float px = f.GetHeight(dc.g);
			tm->tmHeight = (int)Math.Ceiling(px);
			tm->tmAscent = (int)Math.Ceiling(px * ff.GetCellAscent(f.Style) / ff.GetLineSpacing(f.Style));
			tm->tmDescent = tm->tmHeight - tm->tmAscent;
			tm->tmAveCharWidth = TextExtent((int)hdc, "x").Width;
			tm->tmMaxCharWidth = TextExtent((int)hdc, "W").Width;
			return 1;
		}

		/// <summary>GetObjectA for a font handle: its height in pixels in the first int (LOGFONT.lfHeight).</summary>
		internal static int GetObjectA(void* h, int c, void* pv)
		{
			Font f = GdiGet((int)h) as Font;
			if (f == null || c < 4) return 0;
			*(int*)pv = -(int)Math.Round(f.SizeInPoints * 96 / 72);
			return c;
		}

		/// <summary>Font handle for a managed font (a copy is kept in the handle table).</summary>
		internal static int CreateFontHandle(Font font)
		{
			return GdiAlloc((Font)font.Clone());
		}

		/// <summary>A copy of the font behind a handle, or null.</summary>
		internal static Font FontFromHandle(int h)
		{
			Font f = GdiGet(h) as Font;
			return f == null ? null : (Font)f.Clone();
		}

		internal static int PostMessageA(int hwnd, uint msg, uint wParam, int lParam) { return 0; }
		internal static int CallNextHookEx(HHOOK__* hook, int code, uint wParam, int lParam) { return 0; }
	}
}
