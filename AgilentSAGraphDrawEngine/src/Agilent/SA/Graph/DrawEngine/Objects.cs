using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Agilent.SA.Graph.DrawEngine
{
	//*********************************************************************************************************
	// DrawTraceEventArgs
	//*********************************************************************************************************
	/// <summary>
	/// Arguments of the Draw* events: a Graphics over the plot's device context, the plot font, the
	/// font scale, whether the drawing is for a printer, and the index of the trace being drawn.
	/// </summary>
	public class DrawTraceEventArgs : EventArgs, IDisposable
	{
		private Graphics m_graphics;
		private Font m_font;
		private double m_scaleFont;
		private bool m_isPrinting;
		private int m_traceIndex;

		public DrawTraceEventArgs(Graphics graphics, Font font, double scaleFont, bool isPrinting, int traceIndex)
		{
			m_graphics = graphics;
			m_font = font;
			m_scaleFont = scaleFont;
			m_isPrinting = isPrinting;
			m_traceIndex = traceIndex;
		}

		public Graphics Graphics { get { return m_graphics; } }
		public Font Font { get { return m_font; } }
		public double ScaleFont { get { return m_scaleFont; } }
		public bool IsPrinting { get { return m_isPrinting; } }
		public int TraceIndex { get { return m_traceIndex; } }

		void IDisposable.Dispose()
		{
			m_graphics = null;
			m_font = null;
		}
	}

	//*********************************************************************************************************
	// Perimeter
	//*********************************************************************************************************
	/// <summary>
	/// A perimeter around the grid or the text: its four sides in the given unit.
	/// </summary>
	public class Perimeter
	{
		private PerimeterUnit m_unit;
		private double m_left, m_top, m_right, m_bottom;

		public Perimeter(PerimeterUnit unit, double left, double top, double right, double bottom)
		{
			m_unit = unit;
			m_left = left;
			m_top = top;
			m_right = right;
			m_bottom = bottom;
		}

		public PerimeterUnit Unit { get { return m_unit; } }
		public double Left { get { return m_left; } }
		public double Top { get { return m_top; } }
		public double Right { get { return m_right; } }
		public double Bottom { get { return m_bottom; } }
	}

	//*********************************************************************************************************
	// Scale
	//*********************************************************************************************************
	public class Scale
	{
		private DrawEngineCtl m_trcCtl;
		unsafe private TraceStruct* m_trc;

		protected internal unsafe Scale(DrawEngineCtl trcCtl)
		{
			m_trcCtl = trcCtl;
			m_trc = (TraceStruct*)trcCtl.Trace.ToPointer();
		}

		unsafe public XCoordType XCoordinate
		{
			get { return (XCoordType)m_trc->tType; }
			set
			{
				if (m_trc->tType != (int)value)
				{
					m_trc->tType = (int)value;
					m_trc->bTlChged = 1;
					m_trcCtl.InvalidateControl();
				}
			}
		}

		unsafe public XAxisType XStyle
		{
			get { return (XAxisType)m_trc->xStyle; }
			set
			{
				if (m_trc->xStyle != (int)value)
				{
					m_trc->xStyle = (int)value;
					m_trc->m_dataUpdate = true;
					m_trcCtl.InvalidateControl();
				}
			}
		}

		/// <summary>
		/// Lowest X shown. With XDataMax above XDataMin the pair fixes the X range; otherwise the
		/// range follows XStyle.
		/// </summary>
		unsafe public double XDataMin
		{
			get { return m_trc->xDataMin; }
			set { if (m_trc->xDataMin != value) { m_trc->xDataMin = value; m_trcCtl.InvalidateControl(); } }
		}

		unsafe public double XDataMax
		{
			get { return m_trc->xDataMax; }
			set { if (m_trc->xDataMax != value) { m_trc->xDataMax = value; m_trcCtl.InvalidateControl(); } }
		}

		unsafe public YCoordType YCoordinate
		{
			get { return (YCoordType)m_trc->yCord.cordTyp; }
			set
			{
				if (m_trc->yCord.cordTyp != (int)value)
				{
					m_trc->yCord.cordTyp = (int)value;
					// The plotted points are converted again for the new coordinate.
					m_trc->m_dataUpdate = true;
					m_trc->m_annDefaultUpdate = true;
					m_trcCtl.InvalidateControl();
				}
			}
		}

		unsafe public YAxisType YStyle
		{
			get { return (YAxisType)m_trc->yStyle; }
			set { if (m_trc->yStyle != (int)value) { m_trc->yStyle = (int)value; m_trcCtl.InvalidateControl(); } }
		}

		unsafe public double YMax
		{
			get { return m_trc->yMax; }
			set { if (m_trc->yMax != value) { m_trc->yMax = value; m_trcCtl.InvalidateControl(); } }
		}

		unsafe public double YMin
		{
			get { return m_trc->yMin; }
			set { if (m_trc->yMin != value) { m_trc->yMin = value; m_trcCtl.InvalidateControl(); } }
		}
	}

	//*********************************************************************************************************
	// Markers
	//*********************************************************************************************************
	public class Markers
	{
		private DrawEngineCtl m_trcCtl;
		unsafe private TraceStruct* m_trc;
		private ArrayList m_markers = new ArrayList();

		protected internal unsafe Markers(DrawEngineCtl trcCtl)
		{
			m_trcCtl = trcCtl;
			m_trc = (TraceStruct*)trcCtl.Trace.ToPointer();
		}

		public Marker this[int inx]
		{
			get { return (Marker)m_markers[inx]; }
		}

		/// <summary>
		/// Number of markers. The native array (MarkerProp, 256 bytes each) is reallocated; markers
		/// that stay keep their state, new ones start on trace 0 at point 0.
		/// </summary>
		unsafe public int Count
		{
			get { return m_trc->numMarkers; }
			set
			{
				if (value < 0)
					value = 0;
				int old = m_trc->numMarkers;
				if (value == old)
					return;
				MarkerProp* arr = (MarkerProp*)Module1.malloc((uint)(value * sizeof(MarkerProp) + 1));
				MarkerProp* oldArr = m_trc->mkr;
				for (int i = 0; i < value; i++)
				{
					if (i < old)
						arr[i] = oldArr[i];
					else
						Module1.initMarker(arr + i, i);
				}
				for (int i = value; i < old; i++)
					Module1.freeOneMarker(oldArr + i, false);
				if (oldArr != null)
					Module1.free(oldArr);
				m_trc->markersStruct.mkrArr = (int)arr;
				m_trc->numMarkers = value;
				if (m_trc->iActiveMkr >= value)
					m_trc->iActiveMkr = (short)(value - 1 < 0 ? 0 : value - 1);

				Color[] colors = m_trcCtl.m_markerColors;
				if (colors.Length < value)
				{
					Color[] grown = new Color[value];
					for (int i = 0; i < value; i++)
						grown[i] = i < colors.Length ? colors[i] : (colors.Length > 0 ? colors[colors.Length - 1] : Color.Red);
					m_trcCtl.m_markerColors = grown;
				}
				for (int i = 0; i < value; i++)
					arr[i].color = ColorRef(m_trcCtl.m_markerColors[i]);
				while (m_markers.Count > value)
					m_markers.RemoveAt(m_markers.Count - 1);
				while (m_markers.Count < value)
					m_markers.Add(new Marker(m_trcCtl, m_markers.Count));
				m_trcCtl.InvalidateControl();
			}
		}

		internal static int ColorRef(Color c)
		{
			return (c.B << 8 | c.G) << 8 | c.R;
		}

		/// <summary>Colour of every marker.</summary>
		unsafe public Color Color
		{
			set
			{
				Color[] colors = new Color[Math.Max(1, Count)];
				for (int i = 0; i < colors.Length; i++)
					colors[i] = value;
				m_trcCtl.m_markerColors = colors;
				for (int i = 0; i < Count; i++)
					m_trc->mkr[i].color = ColorRef(value);
				m_trcCtl.InvalidateControl();
			}
		}

		unsafe public bool IsAnnotVisible
		{
			get { return m_trc->isAnnotVisible != 0; }
			set { if ((m_trc->isAnnotVisible != 0) != value) { m_trc->isAnnotVisible = (byte)(value ? 1 : 0); m_trcCtl.InvalidateControl(); } }
		}

		unsafe public bool IsCustom
		{
			get { return m_trc->isCustom != 0; }
			set { if ((m_trc->isCustom != 0) != value) { m_trc->isCustom = (byte)(value ? 1 : 0); m_trcCtl.InvalidateControl(); } }
		}

		/// <summary>Arrow keys and Tab move the markers (the byte at offset 1).</summary>
		unsafe public bool IsKeyEnable
		{
			get { return m_trc->isKeyEnable != 0; }
			set { m_trc->isKeyEnable = (byte)(value ? 1 : 0); }
		}

		/// <summary>The mouse wheel and clicks move the markers (the byte at offset 0).</summary>
		unsafe public bool IsMouseEnable
		{
			get { return m_trc->isMouseEnable != 0; }
			set { m_trc->isMouseEnable = (byte)(value ? 1 : 0); }
		}

		/// <summary>Marker line width in pixels, stored in tenths.</summary>
		unsafe public float LineWidth
		{
			get { return (float)(m_trc->mkrLineWidth / 10.0); }
			set
			{
				int tenths = (int)Math.Round(value * 10.0);
				if (m_trc->mkrLineWidth != tenths) { m_trc->mkrLineWidth = tenths; m_trcCtl.InvalidateControl(); }
			}
		}

		/// <summary>
		/// Left/Right move the active marker one point (ten with Ctrl), Up/Down move it to the next
		/// larger/smaller peak, Tab makes the next visible marker active.
		/// </summary>
		unsafe public void KeyDown(Keys key, bool ctrl)
		{
			TraceStruct* trc = m_trc;
			int count = trc->numMarkers;
			if (count < 1)
				return;
			int inx = trc->iActiveMkr;
			if (inx < 0 || inx >= count)
				inx = 0;
			Marker mkr = this[inx];
			switch (key)
			{
				case Keys.Left:
					mkr.Position = mkr.Position - (ctrl ? 10 : 1);
					break;
				case Keys.Right:
					mkr.Position = mkr.Position + (ctrl ? 10 : 1);
					break;
				case Keys.Up:
					mkr.MoveTo(MkrMoveType.NextLargerPeak);
					break;
				case Keys.Down:
					mkr.MoveTo(MkrMoveType.NextSmallerPeak);
					break;
				case Keys.Tab:
					for (int i = 1; i <= count; i++)
					{
						int next = (inx + i) % count;
						if (trc->mkr[next].active != 0)
						{
							trc->iActiveMkr = (short)next;
							break;
						}
					}
					m_trcCtl.InvalidateControl();
					break;
			}
		}
	}

	//*********************************************************************************************************
	// Members of the wrapper classes that the control's properties read
	//*********************************************************************************************************
	public partial class Marker
	{
		unsafe private MarkerProp* Prop
		{
			get { return m_inx < m_trc->numMarkerChannels ? m_trc->mkr + m_inx : null; }
		}

		/// <summary>The marker snaps to data points (true) or moves freely along X.</summary>
		public unsafe bool IsOnDataPoint
		{
			get { MarkerProp* p = Prop; return p == null || p->isOnDataPoint != 0; }
			set { MarkerProp* p = Prop; if (p != null && (p->isOnDataPoint != 0) != value) { p->isOnDataPoint = (byte)(value ? 1 : 0); m_trcCtl.InvalidateControl(); } }
		}

		public unsafe MkrShapeType Shape
		{
			// The shape is the marker's style: Auto draws shape number = marker number, None no symbol.
			get { MarkerProp* p = Prop; return p == null ? MkrShapeType.Auto : (MkrShapeType)p->style; }
			set { MarkerProp* p = Prop; if (p != null && p->style != (int)value) { p->style = (int)value; m_trcCtl.InvalidateControl(); } }
		}

		public unsafe bool Visible
		{
			get { MarkerProp* p = Prop; return p != null && p->active != 0; }
			set { MarkerProp* p = Prop; if (p != null && (p->active != 0) != value) { p->active = value ? 1 : 0; m_trcCtl.InvalidateControl(); } }
		}
	}

	public partial class Annotation
	{
		unsafe public string XTitle
		{
			get { return Module1.BstrSlotGet(&m_trc->xTitle); }
			set { Module1.BstrSlotSet(&m_trc->xTitle, value); m_trc->m_annDefaultUpdate = true; m_trcCtl.InvalidateControl(); }
		}

		unsafe public string YTitle
		{
			get { return Module1.BstrSlotGet(&m_trc->yTitle); }
			set { Module1.BstrSlotSet(&m_trc->yTitle, value); m_trc->m_annDefaultUpdate = true; m_trcCtl.InvalidateControl(); }
		}
	}

	public partial class Data
	{
		/// <summary>X unit name, kept in the _bstr_t slot at offset 1404.</summary>
		unsafe public string XUnit
		{
			get { return Module1.BstrSlotGet(&m_trc->xUnit); }
			set { Module1.BstrSlotSet(&m_trc->xUnit, value); m_trc->m_annDefaultUpdate = true; m_trcCtl.InvalidateControl(); }
		}

		/// <summary>Y unit name, kept in the _bstr_t slot at offset 1408.</summary>
		unsafe public string YUnit
		{
			get { return Module1.BstrSlotGet(&m_trc->yUnit); }
			set { Module1.BstrSlotSet(&m_trc->yUnit, value); m_trc->m_annDefaultUpdate = true; m_trcCtl.InvalidateControl(); }
		}
	}

	public partial class Draw
	{
		public GraphDrawType[] GraphType
		{
			get { return (GraphDrawType[])m_trcCtl.m_drawGraphType.Clone(); }
			set
			{
				if (value == null || value.Length == 0)
					return;
				m_trcCtl.m_drawGraphType = (GraphDrawType[])value.Clone();
				m_trcCtl.InvalidateControl();
			}
		}

		public float[] LineWidth
		{
			get { return (float[])m_trcCtl.m_drawLineWidth.Clone(); }
			set
			{
				if (value == null || value.Length == 0)
					return;
				m_trcCtl.m_drawLineWidth = (float[])value.Clone();
				m_trcCtl.InvalidateControl();
			}
		}

		public unsafe SymbolDrawType SymType
		{
			get { return (SymbolDrawType)m_trc->symType; }
			set { if (m_trc->symType != (int)value) { m_trc->symType = (int)value; m_trcCtl.InvalidateControl(); } }
		}
	}

	public partial class Grid
	{
		/// <summary>Texts drawn in the grid, one per line from the top left.</summary>
		public string[] Text
		{
			get { return (string[])m_trcCtl.m_gridText.Clone(); }
			set
			{
				m_trcCtl.m_gridText = value == null ? new string[0] : (string[])value.Clone();
				m_trcCtl.InvalidateControl();
			}
		}
	}

	public partial class TraceUtil
	{
		/// <summary>
		/// Formats an X value with its unit: metric prefix when bMetric, otherwise the number with
		/// as many digits as the resolution needs.
		/// </summary>
		public static string FormatX(double x, double resolution, string unit, bool bMetric)
		{
			if (unit == null)
				unit = "";
			if (bMetric)
				return Module1.FormatMetric(x, resolution, unit);
			int digits = Module1.digits_res(x, resolution, false);
			return x.ToString("F" + digits, System.Globalization.CultureInfo.InvariantCulture) + (unit.Length > 0 ? " " + unit : "");
		}
	}
}
