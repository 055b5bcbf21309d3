/*
 * Exposes the grid settings of the same native TraceStruct that Draw uses, reached through the
 * owning control's Trace pointer. Setters write only on a change and then call InvalidateControl.
 * Line-type, tick and decade changes also set bTlChged. Colors are stored twice: as managed Color
 * values on the control and packed as B<<16|G<<8|R in the struct. Line widths are held in tenths.
 * Hit tests delegate to drawngen, and the rectangles come from rects stored in the struct.
 */
using System;
using System.Drawing;

namespace Agilent.SA.Graph.DrawEngine
{
    public partial class Grid
    {
        private DrawEngineCtl m_trcCtl;
        private unsafe TraceStruct* m_trc;

        protected internal unsafe Grid(DrawEngineCtl trcCtl)
        {
            m_trcCtl = trcCtl;
            m_trc = (TraceStruct*) trcCtl.Trace.ToPointer();
        }

        public unsafe bool IsInGrid(Point pnt)
        {
            return drawngen.TraceInGrid (m_trc, pnt.X, pnt.Y);
        }

        public unsafe Rectangle ClientRectangle
        {
            // Built from graphExtRect in left, top, right, bottom order.
            get { TraceStruct* r = m_trc; return Rectangle.FromLTRB(r->graphExtRect.left, r->graphExtRect.top, r->graphExtRect.right, r->graphExtRect.bottom); }
        }

        public unsafe bool Visible
        {
            // Reads the same bVisible field as Draw.Visible when both objects come from one
            // control.
            get { return m_trc->bVisible != 0; }
            set { if (m_trc->bVisible != (value ? 1 : 0)) { m_trc->bVisible = (byte) (value ? 1 : 0); m_trcCtl.InvalidateControl(); } }
        }

        public unsafe Color BackColor
        {
            get { return m_trcCtl.m_gridBackColor; }
            set
            {
                // The managed copy is always replaced, while the struct is written only when the
                // packed RGB value differs.
                m_trcCtl.m_gridBackColor = value;
                byte b = value.B, g = value.G, r = value.R;
                if (m_trc->bkColor != ((b << 8 | g) << 8 | r))
                {
                    b = value.B;
                    g = value.G;
                    r = value.R;
                    m_trc->bkColor = (b << 8 | g) << 8 | r;
                    m_trcCtl.InvalidateControl();
                }
            }
        }

        public unsafe Color Color
        {
            get { return m_trcCtl.m_gridColor; }
            set
            {
                m_trcCtl.m_gridColor = value;
                byte b = value.B, g = value.G, r = value.R;
                // Alpha is dropped from the comparison, so a change in alpha alone does not
                // repaint.
                if (m_trc->gridColor != ((b << 8 | g) << 8 | r))
                {
                    b = value.B;
                    g = value.G;
                    r = value.R;
                    m_trc->gridColor = (b << 8 | g) << 8 | r;
                    m_trcCtl.InvalidateControl();
                }
            }
        }

        public unsafe Color BorderColor
        {
            get { return m_trcCtl.m_gridBoxColor; }
            set
            {
                m_trcCtl.m_gridBoxColor = value;
                byte b = value.B, g = value.G, r = value.R;
                if (m_trc->boxColor != ((b << 8 | g) << 8 | r))
                {
                    b = value.B;
                    g = value.G;
                    r = value.R;
                    m_trc->boxColor = (b << 8 | g) << 8 | r;
                    m_trcCtl.InvalidateControl();
                }
            }
        }

        public unsafe float LineWidth
        {
            get { return (float) (m_trc->gridLineWidth / 10.0); }
            // Rounds to tenths before storing. For example, 1.26 becomes 13 and reads back as 1.3.
            set { int v = (int) Math.Round(value * 10.0); if (m_trc->gridLineWidth != v) { m_trc->gridLineWidth = v; m_trcCtl.InvalidateControl(); } }
        }

        public unsafe float BorderLineWidth
        {
            get { return (float) (m_trc->boxLineWidth / 10.0); }
            set { int v = (int) Math.Round(value * 10.0); if (m_trc->boxLineWidth != v) { m_trc->boxLineWidth = v; m_trcCtl.InvalidateControl(); } }
        }

        public unsafe GridDrawType YLineType
        {
            get { return (GridDrawType) m_trc->yLineType; }
            // A change of line type also sets bTlChged, as the tick and decade setters below do.
            set { if (m_trc->yLineType != (int) value) { m_trc->yLineType = (int) value; m_trc->bTlChged = 1; m_trcCtl.InvalidateControl(); } }
        }

        public unsafe GridDrawType XLineType
        {
            get { return (GridDrawType) m_trc->xLineType; }
            set { if (m_trc->xLineType != (int) value) { m_trc->xLineType = (int) value; m_trc->bTlChged = 1; m_trcCtl.InvalidateControl(); } }
        }

        public unsafe short YTicks
        {
            get { return m_trc->yTicks; }
            set { if (m_trc->yTicks != value) { m_trc->yTicks = value; m_trc->bTlChged = 1; m_trcCtl.InvalidateControl(); } }
        }

        public unsafe short XTicks
        {
            get { return m_trc->xTicks; }
            set { if (m_trc->xTicks != value) { m_trc->xTicks = value; m_trc->bTlChged = 1; m_trcCtl.InvalidateControl(); } }
        }

        public unsafe double XMaxDecades
        {
            get { return m_trc->maxXDecades; }
            set { if (m_trc->maxXDecades != value) { m_trc->maxXDecades = value; m_trc->bTlChged = 1; m_trcCtl.InvalidateControl(); } }
        }

        public unsafe BorderType BorderStyle
        {
            get { return (BorderType) m_trc->boxType; }
            set { if(m_trc->boxType != (int) value) { m_trc->boxType = (int) value; m_trcCtl.InvalidateControl(); } }
        }

        public unsafe Perimeter DataPerimeter
        {
            // Converts the struct's Perim field through DrawEngineCtl.PerimeterFromPerim.
            get { return DrawEngineCtl.PerimeterFromPerim (m_trc->Perim); }
        }

        public unsafe bool IsInClient(Point pnt)
        {
            // Tests the data area through TraceInData, whereas IsInGrid uses TraceInGrid.
            return drawngen.TraceInData (m_trc, pnt.X, pnt.Y);
        }

        public unsafe Rectangle GridRectangle
        {
            // Passes dataRect.bottom as the top and dataRect.top as the bottom. For example,
            // bottom 20 and top 220 give a Rectangle with Y 20 and Height 200.
            get { TraceStruct* r = m_trc; return Rectangle.FromLTRB(r->dataRect.left, r->dataRect.bottom, r->dataRect.right, r->dataRect.top); }
        }
    }
}
