using System;
using System.Drawing;

namespace Agilent.SA.Graph.DrawEngine
{
	public partial class TextTable
	{
		/// <summary>One text of the table: id, text, column/row, the rectangle it was drawn in, colours.</summary>
		internal class TextItem
		{
			internal int id;
			internal string text = "";
			internal Point pt;
			internal Rectangle rcText;
			internal Color backColor;
			internal Color foreColor;
			internal bool isBorder;
			internal double textRatio = 1.0;
		}

		/// <summary>
		/// Draws the table into scaleBounds: the background, then each text at its column and row
		/// (character cells of the scaled font), optionally boxed. With useBitmap the picture is
		/// built in a bitmap first and copied in one go.
		/// </summary>
		public void DrawTo(Graphics graphics, Rectangle scaleBounds, double scaleFont, bool printing, bool useBitmap)
		{
			Graphics g = graphics;
			Rectangle rc = scaleBounds;
			if (rc.Width <= 0 || rc.Height <= 0)
				return;
			if (useBitmap)
			{
				if (BitmapChanged(rc))
					BitmapCreate(graphics, rc);
				g = m_graBitmap;
				rc = new Rectangle(0, 0, rc.Width, rc.Height);
			}
			SelectFont(g, scaleFont);
			Color back = m_tblBackColor;
			if (printing)
				PrinterColor(ref back);
			using (SolidBrush brush = new SolidBrush(back))
				g.FillRectangle(brush, rc);
			SizeF cell = g.MeasureString("0", m_selFont);
			m_szChar = new Size(Math.Max(1, (int)(cell.Width * 0.75)), Math.Max(1, (int)cell.Height));
			m_rcTable = rc;
			foreach (TextItem text in m_textList)
			{
				int height = (int)(m_szChar.Height * text.textRatio);
				int x = rc.Left + m_szChar.Height / 2 + text.pt.X * m_szChar.Width;
				int y = rc.Top + m_szChar.Height / 2 + text.pt.Y * m_szChar.Height;
				SizeF size = g.MeasureString(text.text, m_selFont);
				text.rcText = new Rectangle(x, y, (int)size.Width, height);
				Color fore = text.foreColor, tback = text.backColor;
				if (printing)
				{
					PrinterColor(ref fore);
					PrinterColor(ref tback);
				}
				using (SolidBrush b = new SolidBrush(tback))
					g.FillRectangle(b, text.rcText);
				using (SolidBrush f = new SolidBrush(fore))
					g.DrawString(text.text, m_selFont, f, x, y);
				if (text.isBorder)
				{
					using (Pen p = new Pen(fore))
						g.DrawRectangle(p, text.rcText);
				}
			}
			if (m_borderStyle == TextBorderType.Fixed3D)
				System.Windows.Forms.ControlPaint.DrawBorder3D(g, rc);
			else
				System.Windows.Forms.ControlPaint.DrawBorder(g, rc, ForeColor, System.Windows.Forms.ButtonBorderStyle.Solid);
			if (useBitmap)
				BitmapRelease(graphics);
		}
	}
}
