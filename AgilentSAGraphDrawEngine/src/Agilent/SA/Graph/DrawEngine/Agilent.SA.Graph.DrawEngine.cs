/*
 * Exposes annotation and text-placement settings of a drawing control by reading and writing
 * fields of its native TraceStruct through a raw pointer taken when the object is built. Property
 * setters compare the new value with the stored field and write only on a change. After a write
 * they call InvalidateControl so the control repaints, and some also raise m_annDefaultUpdate. The
 * text-block methods pass the same pointer to Module1 helpers, which register, hit-test and look
 * up text rectangles. Title, Font and the two plain colours forward to the control's own
 * properties instead.
 */
using System;
using System.Diagnostics;
using System.Drawing;

namespace Agilent.SA.Graph.DrawEngine
{
	//*********************************************************************************************************
	// Annotation
	//*********************************************************************************************************
	public partial class Annotation
	{
		private DrawEngineCtl m_trcCtl;
		/// <summary>
		/// Captured once in the constructor from the control's Trace handle, so it keeps pointing
		/// at that address even if the control later hands out a different block.
		/// </summary>
		unsafe private TraceStruct* m_trc;

		protected internal unsafe Annotation(DrawEngineCtl trcCtl) 
		{
			m_trcCtl = trcCtl;
			IntPtr intptr = trcCtl.Trace;
			m_trc = (TraceStruct*)intptr.ToPointer();
		}

		unsafe public bool XYIsForeColor
		{
			// Booleans are stored as bytes, so any nonzero byte reads as true, and setters always
			// write exactly 0 or 1.
			get { return (m_trc->m_annXYIsForeColor == 0) ? false : true; }
			set 
			{
				if (m_trc->m_annXYIsForeColor != (value ? (byte)1 : (byte)0))
				{
					m_trc->m_annXYIsForeColor = value ? (byte)1 : (byte)0;
					m_trcCtl.InvalidateControl();
				}
			}
		}

		unsafe public Color YColor
		{
			get { return m_trcCtl.m_annYColor; }
			set 
			{
				// The full Color, alpha included, is kept on the control and returned by the
				// getter, while the struct receives only the packed RGB value.
				m_trcCtl.m_annYColor = value;
				// Packs the colour as blue, green, red from high to low byte; for example R=0x12,
				// G=0x34, B=0x56 gives 0x563412, so alpha changes alone never trigger a repaint.
				if (m_trc->m_annYColor != ((value.B << 8 | value.G) << 8 | value.R))
				{
					m_trc->m_annYColor = (value.B << 8 | value.G) << 8 | value.R;
					m_trcCtl.InvalidateControl();
				}
			}
		}
		unsafe public Color XColor
		{
			get { return m_trcCtl.m_annXColor; }
			set 
			{ 
				m_trcCtl.m_annXColor = value;
				if (m_trc->m_annXColor != ((value.B << 8 | value.G) << 8 | value.R))
				{
					m_trc->m_annXColor = (value.B << 8 | value.G) << 8 | value.R;
					m_trcCtl.InvalidateControl();
				}
			}
		}

		/// <summary>
		/// Title, Font, BackColor and Color call no invalidation here and rely on the control's own
		/// property handling.
		/// </summary>
		public string Title
		{
			get { return m_trcCtl.Text; }
			set { m_trcCtl.Text = value; }
		}

		public Font Font
		{
			get { return m_trcCtl.Font; }
			set { m_trcCtl.Font = value; }
		}

		public Color BackColor
		{
			get { return m_trcCtl.BackColor; }
			set { m_trcCtl.BackColor = value; }
		}

		public Color Color
		{
			get { return m_trcCtl.ForeColor; }
			set { m_trcCtl.ForeColor = value; }
		}

		unsafe public NumberType YNumberType
		{
			get { return m_trc->m_Yann.m_numType; }
			set
			{
				if (m_trc->m_Yann.m_numType != value)
				{
					m_trc->m_Yann.m_numType = value;
					// A number-format change also raises the annotation update flag, not just a
					// repaint.
					m_trc->m_annDefaultUpdate = true;
					m_trcCtl.InvalidateControl();
				}
			}
		}
		unsafe public NumberType XNumberType
		{
			get { return m_trc->m_Xann.m_numType; }
			set
			{
				if (m_trc->m_Xann.m_numType != value)
				{
					m_trc->m_Xann.m_numType = value;
					m_trc->m_annDefaultUpdate = true;
					m_trcCtl.InvalidateControl();
				}
			}
		}

		unsafe public bool YVisible
		{
			get { return (m_trc->m_Yann.m_visible == 0) ? false : true; }
			set
			{
				if (m_trc->m_Yann.m_visible != (value ? (byte)1 : (byte)0))
				{
					m_trc->m_Yann.m_visible = value ? (byte)1 : (byte)0;
					m_trcCtl.InvalidateControl();
				}
			}
		}
		unsafe public bool XVisible
		{
			get { return (m_trc->m_Xann.m_visible == 0) ? false : true; }
			set
			{
				if (m_trc->m_Xann.m_visible != (value ? (byte)1 : (byte)0))
				{
					m_trc->m_Xann.m_visible = value ? (byte)1 : (byte)0;
					m_trcCtl.InvalidateControl();
				}
			}
		}
		unsafe public bool IsLinesTopAuto
		{
			get { return (m_trc->m_trcLineTopAuto == 0) ? false : true; }
			set
			{
				if (m_trc->m_trcLineTopAuto != (value ? (byte)1 : (byte)0))
				{
					m_trc->m_trcLineTopAuto = value ? (byte)1 : (byte)0;
					m_trcCtl.InvalidateControl();
				}
			}
		}

		unsafe public Perimeter TextPerimeter
		{
			// Read-only; the perimeter is taken from the X image and converted by the control's
			// static helper.
			get { return DrawEngineCtl.PerimeterFromPerim(m_trc->m_Ximage.m_perim); }
		}

		unsafe public TextType TextActive
		{
		 	get { return m_trc->m_textActive; }
			set 
			{
				if (m_trc->m_textActive != value)
				{
					m_trc->m_textActive = value;
					m_trc->m_annDefaultUpdate = true;
					m_trcCtl.InvalidateControl();
				}
			}
		}

		unsafe public void TextGroupBegin(TextType textType)
		{
			// The text type is passed to the native side as its int value.
			Module1.startTextGroup(m_trc, (int)textType);
		}
		unsafe public void TextGroupEnd()
		{
			Module1.endTextGroup(m_trc);
		}
		unsafe public bool TextMark(TextType textType, Rectangle rect)
		{
			// Each edge is cast to short, so coordinates outside -32768..32767 wrap instead of
			// being clamped.
			return Module1.addTextBlock(m_trc, (int)textType, (short)rect.Left, (short)rect.Right, (short)rect.Top, (short)rect.Bottom);
		}
		unsafe public TextType TextAtPoint(Point pt)
		{
			TEXT_BLOCK* text = Module1.ptInTextWindow(m_trc, (short)pt.X, (short)pt.Y);
			// A null hit from the native search maps to TextType.None, so a point over no text is
			// not an error.
			return (text == null) ? TextType.None : text->m_type;
		}
		unsafe public Point PointAtText(TextType textType)
		{
			TEXT_BLOCK* text = Module1.textBlockOfType(m_trc, (int)textType);
			// Returns Point.Empty (0,0) when no block of that type exists, which cannot be told
			// apart from a block placed at the origin; IsTextVisible resolves that.
			return (text == null) ? Point.Empty : new Point(text->m_textX, text->m_textY);
		}
		unsafe public bool IsTextVisible(TextType textType)
		{
			// Counts a type as visible only when the native lookup finds a block registered for
			// it.
			return Module1.textBlockOfType(m_trc, (int)textType) != null;
		}
	}
}
