namespace Agilent.SA.Graph.DrawEngine
{
	using System.Drawing;

	public partial class VsaDrawEngineCtl
	{
		private ScaleConvert m_scaleConvert;

		/// <summary>
		/// The VSA-style annotation is drawn over the grid once the markers are drawn: the Y top
		/// value, coordinate name and scale per division at the top left, the Y bottom value above
		/// the X start at the bottom left, and the X stop at the bottom right.
		/// </summary>
		protected override void OnDrawAfterMarker(DrawTraceEventArgs e)
		{
			DrawVsaAnnotation(e);
			base.OnDrawAfterMarker(e);
		}

		private void DrawVsaAnnotation(DrawTraceEventArgs e)
		{
			if (m_scaleConvert == null)
				m_scaleConvert = new ScaleConvert(this);
			_graphics = e.Graphics;
			_font = e.Font;
			_isPrinting = e.IsPrinting;
			Rectangle grid = CGrid.GridRectangle;
			Rectangle clip = ClientRectangle;
			int lineHeight = _font.Height;
			using (_brush = new SolidBrush(ForeColor))
			{
				if (AnnYVisible)
				{
					double top = m_scaleConvert.YAtPix(grid.Top);
					double bottom = m_scaleConvert.YAtPix(grid.Bottom);
					double perDiv = (top - bottom) / (GridYTicks < 1 ? 1 : GridYTicks);
					string unit = DataYUnit ?? "";
					CAnnotation.TextGroupBegin(TextType.YTop);
					DrawLeftString(TraceUtil.FormatX(top, perDiv / 100, unit), new Point(grid.Left + 2, grid.Top + 2), clip, TextType.YTop);
					CAnnotation.TextGroupBegin(TextType.YCoord);
					DrawLeftString(YCoordinateName, new Point(grid.Left + 2, grid.Top + 2 + lineHeight), clip, TextType.YCoord);
					CAnnotation.TextGroupBegin(TextType.YPerDiv);
					DrawLeftString(TraceUtil.FormatX(perDiv, perDiv / 100, unit) + "/div", new Point(grid.Left + 2, grid.Top + 2 + 2 * lineHeight), clip, TextType.YPerDiv);
					CAnnotation.TextGroupBegin(TextType.YBottom);
					DrawLeftString(TraceUtil.FormatX(bottom, perDiv / 100, unit), new Point(grid.Left + 2, grid.Bottom - 2 * lineHeight - 2), clip, TextType.YBottom);
				}
				if (AnnXVisible)
				{
					double start = m_scaleConvert.XAtPix(grid.Left);
					double stop = m_scaleConvert.XAtPix(grid.Right);
					double res = (stop - start) / 1000;
					string unit = DataXUnit ?? "";
					CAnnotation.TextGroupBegin(TextType.XLeft);
					DrawLeftString(TraceUtil.FormatX(start, res, unit), new Point(grid.Left + 2, grid.Bottom - lineHeight - 2), clip, TextType.XLeft);
					CAnnotation.TextGroupBegin(TextType.XRight);
					DrawRightString(TraceUtil.FormatX(stop, res, unit), new Point(grid.Right - 2, grid.Bottom - lineHeight - 2), clip, TextType.XRight);
				}
				CAnnotation.TextGroupEnd();
			}
			_brush = null;
			_graphics = null;
			_font = null;
		}
	}
}
