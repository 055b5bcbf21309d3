/*
 * Connects the control to a natively allocated TraceStruct and moves data into it.
 * InitializeControl allocates and initialises the record, registers the control in the shared
 * s_myTraceCtls list, and fills default colours and helper objects. It then copies the colours
 * into the record as colour refs. InvalidateControl marks the record stale and forwards the
 * invalidation up the m_oTrcAbove chain. OnPaint hands the Graphics to Module1.TracePaint. Each
 * Trace reads and writes one data trace at index m_inx in that record; its DataSet overloads end
 * in Store, which repaints at once or later depending on m_drawOnDataSet.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace Agilent.SA.Graph.DrawEngine
{
	/// <summary>
	/// The control's life cycle: the native trace record is made in InitializeControl, drawn in
	/// OnPaint through Module1.TraceRefreshRaw and freed in Dispose.
	/// </summary>
	public partial class DrawEngineCtl
	{
		/// <summary>
		/// Per-trace style arrays; drawing picks entry iTrc % Length, so a one-element array
		/// applies to every trace.
		/// </summary>
		internal GraphDrawType[] m_drawGraphType;
		internal float[] m_drawLineWidth;
		internal string[] m_gridText = new string[0];

		unsafe private void InitializeControl()
		{
			// With UserPaint and AllPaintingInWmPaint, every drawing step runs in OnPaint;
			// Selectable lets the Focus call in OnMouseDown take keyboard focus.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Selectable, true);
			m_bMapRefreshLock = new Hashtable();
			m_reflectToObj = ReflectToObjectsType.All;

			// TraceInit must run on the fresh block before any field of the record is written.
			m_trc = (TraceStruct*)Module1.malloc((uint)sizeof(TraceStruct));
			Module1.TraceInit(m_trc);
			*(int*)((byte*)m_trc + 12) = s_myTraceCtls.Add(this);

			m_annXColor = ForeColor;
			m_annYColor = ForeColor;
			m_drawAvgColor = Color.Gray;
			m_gridColor = Color.Gray;
			m_gridBoxColor = Color.Black;
			m_gridBackColor = Color.White;
			m_mapMkrColor = Color.White;
			m_mapScanColor = Color.White;
			m_markerColors = new Color[] { Color.Red };
			m_drawSymColors = new Color[] { Color.Blue };
			// Six default trace colours.
			m_drawColor = new Color[] { Color.Blue, Color.Red, Color.Green, Color.Magenta, Color.DarkCyan, Color.Orange };
			m_drawAltColor = new Color[] { Color.Gray };
			m_drawMgnColor = new Color[] { Color.Gray };
			m_drawGraphType = new GraphDrawType[] { GraphDrawType.Lines };
			m_drawLineWidth = new float[] { 1.0f };

			m_data = new Data(this);
			m_markers = new Markers(this);
			m_draw = new Draw(this);
			m_scale = new Scale(this);
			m_ann = new Annotation(this);
			m_grid = new Grid(this);
			m_map = new Map(this);

			// The colours are copied into the native record so that native drawing code can read
			// them without going back to the managed fields.
			m_trc->gridColor = Markers.ColorRef(m_gridColor);
			m_trc->boxColor = Markers.ColorRef(m_gridBoxColor);
			m_trc->bkColor = Markers.ColorRef(m_gridBackColor);
			m_trc->m_annXColor = Markers.ColorRef(m_annXColor);
			m_trc->m_annYColor = Markers.ColorRef(m_annYColor);
			m_trc->avgColor = Markers.ColorRef(m_drawAvgColor);
			*(int*)((byte*)m_trc + 1228) = Markers.ColorRef(BackColor);
			*(int*)((byte*)m_trc + 1232) = Markers.ColorRef(ForeColor);
		}

		/// <summary>
		/// Marks the picture stale; the next paint draws everything again.
		/// </summary>
		unsafe internal void InvalidateControl()
		{
			// Does nothing until InitializeControl has created the record.
			if (m_trc == null)
				return;
			*((byte*)m_trc + 860) = 1;
			*((byte*)m_trc + 865) = 1;
			// A control linked under another one does not repaint itself; the call is passed up
			// recursively so the topmost control repaints.
			if (m_oTrcAbove != null)
				m_oTrcAbove.InvalidateControl();
			else
				Invalidate();
		}

		unsafe protected override void OnPaint(PaintEventArgs e)
		{
			if (m_trc != null && IsOnDrawEnable)
			{
				// TracePaint makes e.Graphics the target and runs the full TraceRefreshRaw
				// pipeline.
				Module1.TracePaint(m_trc, GetHandle().ToInt32(), e.Graphics);
			}
			base.OnPaint(e);
		}

		unsafe protected override void OnResize(EventArgs e)
		{
			// Tells the native record its size changed before the repaint.
			if (m_trc != null)
				Module1.TraceChanged(m_trc);
			Invalidate();
			base.OnResize(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			// Skipped when m_bDisposed is already set.
			if (!m_bDisposed)
			{
				// Frees the marker array, then the trace.
				if (m_markers != null)
					m_markers.Count = 0;
				DisposeControl();
			}
			base.Dispose(disposing);
		}

		/// <summary>Arrows and Tab reach OnKeyDown, where they move the markers.</summary>
		protected override bool IsInputKey(Keys keyData)
		{
			// Modifier bits are masked off, so Shift+Tab or Ctrl+Left also count as input keys.
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
				case Keys.Tab:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		unsafe protected override void OnMouseDown(MouseEventArgs e)
		{
			Focus();
			if (MouseButtons.Left == e.Button)
			{
				m_bMouseDown = true;
				// A click in the data area moves the active marker to the clicked column.
				if (0 != *(byte*)m_trc && m_markers.Count > 0 && Module1.TraceInData(m_trc, e.X, e.Y))
				{
					// The index read from the record falls back to marker 0 when it is out of
					// range; for example, -1 or 5 with three markers gives 0.
					int inx = *(short*)((byte*)m_trc + 758);
					if (inx < 0 || inx >= m_markers.Count)
						inx = 0;
					m_markers[inx].Position = Module1.TraceXYPixToPnt(m_trc, e.X, e.Y, -1);
				}
			}
			base.OnMouseDown(e);
		}

		/// <summary>Converts a marker position relative to marker 0 into an absolute one.</summary>
		unsafe private double MkrRelToAbs(double zPos)
		{
			return zPos;
		}

		/// <summary>Redraws this control's markers after a linked control moved them.</summary>
		unsafe private void RefreshTrcMoveMarker(bool bAll)
		{
			if (m_trc != null)
				InvalidateControl();
		}

		/// <summary>Lets the control linked below draw its data into the same device context.</summary>
		internal void CtlChainDrawData(IntPtr trc, IntPtr hdc, IntPtr hdcQuery)
		{
			// Reads the field once, so the null check and the call use the same object.
			ITraceBelow below = m_oTrcBelow;
			if (below != null)
			{
				below.DrawData(hdc, hdcQuery, false, ClientRectangle, 1.0);
			}
		}

		internal static Perimeter PerimeterFromPerim(PERIM perim)
		{
			// The native unit value is cast straight to PerimeterUnit, and the edges are passed in
			// left, top, right, bottom order.
			return new Perimeter((PerimeterUnit)perim.unit, perim.left, perim.top, perim.right, perim.bottom);
		}

		unsafe void ITraceBelow.DrawData(IntPtr hdc, IntPtr hdcQuery, bool bPrinting, Rectangle rc, double dSclFont)
		{
			// Draws only the data traces, without grid or markers; rc, bPrinting and dSclFont are
			// not used.
			if (m_trc != null)
				Module1.TraceDrawDataTo(m_trc, hdc.ToInt32());
		}

		unsafe void IMarkerLink.MoveMarker(int iMkr, double zPos, string zUnit, double segPos, string segUnit)
		{
			// An out-of-range marker index is ignored; the unit and segment arguments are not
			// used.
			if (m_trc != null && iMkr >= 0 && iMkr < m_markers.Count)
			{
				m_markers[iMkr].Z = zPos;
			}
		}
	}

	//*********************************************************************************************************
	// Trace: setting and clearing the data
	//*********************************************************************************************************
	public partial class Trace
	{
		unsafe private DataTrace* Native
		{
			// Returns null when m_inx is past the native trace count, so Count, IsComplex, IsX,
			// Clear and Store treat the missing trace as empty.
			get { return m_inx < m_trc->m_dataTraceCount ? (DataTrace*)m_trc->m_dataTraces + m_inx : null; }
		}

		/// <summary>Number of points of this trace.</summary>
		unsafe public int Count
		{
			get { return Native == null ? 0 : Module1.tracePoints(m_trc, m_inx); }
		}

		unsafe public bool IsComplex
		{
			get { return Native != null && Module1.isComplexData(m_trc, m_inx); }
		}

		unsafe public bool IsX
		{
			get { DataTrace* d = Native; return d != null && d->isX != 0; }
		}

		unsafe public void Clear()
		{
			DataTrace* d = Native;
			if (d != null)
			{
				Module1.DataTraceClear(d);
				m_trc->m_dataUpdate = true;
				m_trcCtl.InvalidateControl();
			}
		}

		/// <summary>
		/// Sets nCnt points from nOffset. arrData holds Y values, or (re, im) pairs when bComplex;
		/// with bX each point is preceded by its X value.
		/// </summary>
		unsafe public void DataSet(float[] arrData, bool bComplex, bool bX, int nCnt, int nOffset)
		{
			// Widens the values to double and delegates with the same count and offset.
			double[] d = new double[arrData.Length];
			for (int i = 0; i < d.Length; i++)
				d[i] = arrData[i];
			DataSet(d, bComplex, bX, nCnt, nOffset);
		}

		unsafe public void DataSet(double[] arrData, bool bComplex, bool bX, int nCnt, int nOffset)
		{
			// Doubles per point. For example, complex data with X gives a stride of 3 (x, re, im).
			// An array of 9 with nCnt 5 needs 15, so nCnt becomes 9 / 3 = 3.
			int stride = (bComplex ? 2 : 1) + (bX ? 1 : 0);
			if (nCnt < 0 || nCnt * stride > arrData.Length)
				nCnt = arrData.Length / stride;
			double[] x = bX ? new double[nCnt] : null;
			double[] re = new double[nCnt];
			double[] im = bComplex ? new double[nCnt] : null;
			for (int i = 0; i < nCnt; i++)
			{
				int k = i * stride;
				if (bX)
					x[i] = arrData[k++];
				re[i] = arrData[k++];
				if (bComplex)
					im[i] = arrData[k];
			}
			Store(x, re, im, nCnt, nOffset);
		}

		unsafe public void DataXYSet(double[] arrX, float[] arrYReal, float[] arrYImag, int nCnt, int nOffset)
		{
			double[] re = arrYReal == null ? null : Array.ConvertAll(arrYReal, v => (double)v);
			double[] im = arrYImag == null ? null : Array.ConvertAll(arrYImag, v => (double)v);
			DataXYSet(arrX, re, im, nCnt, nOffset);
		}

		unsafe public void DataXYSet(double[] arrX, double[] arrYReal, double[] arrYImag, int nCnt, int nOffset)
		{
			// Only the real array limits nCnt; the lengths of arrX and arrYImag are not checked
			// here.
			if (nCnt < 0 || nCnt > arrYReal.Length)
				nCnt = arrYReal.Length;
			Store(arrX, arrYReal, arrYImag, nCnt, nOffset);
		}

		unsafe private void Store(double[] x, double[] re, double[] im, int nCnt, int nOffset)
		{
			DataTrace* d = Native;
			if (d == null)
				return;
			// A null array in fixed yields a null pointer, so a missing X or imaginary part
			// reaches DataTraceStore as null.
			fixed (double* px = x, pre = re, pim = im)
			{
				Module1.DataTraceStore(m_trc, d, px, pre, pim, nCnt, nOffset);
			}
			m_trc->m_dataUpdate = true;
			*((byte*)m_trc + 865) = 1;
			// A nonzero m_drawOnDataSet redraws the data at once; otherwise the repaint is
			// deferred through InvalidateControl.
			if (m_trc->m_drawOnDataSet != 0)
				m_trcCtl.Refresh(RefreshType.Data);
			else
				m_trcCtl.InvalidateControl();
		}
	}
}
