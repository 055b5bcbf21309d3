/*
 * Exposes one trace's drawing settings as properties that read and write fields of a native
 * TraceStruct, reached through a pointer taken from the owning DrawEngineCtl. Most setters compare
 * the new value with the stored field, write only on a change and then call InvalidateControl so
 * the control repaints. Some setters also raise bDataChged or bTlChged for the drawing code.
 * Colors cross into the struct as ints with red in bits 0–7, green in 8–15 and blue in 16–23.
 * Color arrays pass through a temporary buffer from drawngen.@new that is released with
 * drawngen.delete. Several color lists live only as managed arrays on the control, and getters
 * hand out copies of them.
 */
using System;
using System.Drawing;

namespace Agilent.SA.Graph.DrawEngine
{
    public partial class Draw
    {
        private DrawEngineCtl m_trcCtl;
        /// <summary>
        /// Cached once in the constructor and used by every member, so it stays usable only while
        /// the memory behind the control's Trace does.
        /// </summary>
        private unsafe TraceStruct* m_trc;

        protected internal unsafe Draw(DrawEngineCtl trcCtl)
        {
            m_trcCtl = trcCtl;
            // Taken once from the control's Trace handle, so each later read or write goes
            // straight to the struct the control holds.
            m_trc = (TraceStruct*) trcCtl.Trace.ToPointer();
        }

        public unsafe StateDrawType SymStateExtent
        {
            get { return (StateDrawType) m_trc->symStateExtent; }
            // Writing only on a change avoids a repaint when the same value is set again.
            set { if (m_trc->symStateExtent != (int) value) { m_trc->symStateExtent = (int) value; m_trcCtl.InvalidateControl(); } }
        }

        public unsafe Color SegColorAt(int inx)
        {
            // The packed value holds red in the low byte, then green, then blue. For example,
            // 0x00336699 gives R=0x99, G=0x66 and B=0x33, and FromArgb with three arguments makes
            // the color fully opaque.
            uint x = (uint) drawngen.TraceSegColor(m_trc, inx);
            return System.Drawing.Color.FromArgb((int) (x & 0xFF), (int) ((x >> 8) & 0xFF), (int) ((x >> 16) & 0xFF));
        }

        public unsafe bool IsMinMaxConnect
        {
            get { return m_trc->bMinMaxConnect != 0; }
            set { if (m_trc->bMinMaxConnect != (value ? 1 : 0)) { m_trc->bMinMaxConnect = (byte) (value ? 1 : 0); m_trcCtl.InvalidateControl(); } }
        }

        public unsafe int BarBitRevMsb
        {
            get { return m_trc->barBitRevMsb; }
        }

        public unsafe bool IsBarBitRev
        {
            get { return m_trc->bBarBitRev != 0; }
        }

        public unsafe Color[] BarColors
        {
            set
            {
                int numColors = 0;
                int* rgbColorArr = (int*) 0;
                if (value != null)
                {
                    numColors = value.Length;
                    // The buffer takes four bytes per color. Above 0x3FFFFFFF colors, numColors*4
                    // would overflow int, so -1 is passed instead, which becomes 0xFFFFFFFF as a
                    // uint.
                    rgbColorArr = (int*) drawngen.@new ((UInt32) (numColors <= 0x3FFFFFFF ? numColors * 4 : -1));
                    for (int iColor = 0; iColor < numColors; ++iColor)
                    {
                        Color c = value[iColor];
                        byte b = c.B, g = c.G;
                        // Packs the color as B<<16 | G<<8 | R. For example, R=0x10, G=0x20 and
                        // B=0x30 give 0x302010, which is the layout that SegColorAt and the
                        // getters unpack.
                        rgbColorArr[iColor] = c.R | ((b << 8 | g) << 8);
                    }
                }
                // A null array reaches here as a null pointer with a count of 0.
                drawngen.TraceSetBarColorArr (m_trc, rgbColorArr, numColors);
                
                // The temporary buffer is freed as soon as the set call returns, and the null
                // check skips the null-array case.
                if (rgbColorArr != null)
                    drawngen.delete (rgbColorArr);
                
                // Flags the data as changed in addition to the repaint, unlike most setters, which
                // only invalidate.
                m_trc->bDataChged = 1; //redraw using the new data
                m_trcCtl.InvalidateControl();
            }
            get
            {
                int numColors = drawngen.TraceGetBarColorLength(m_trc);
                // A length of zero or below yields null rather than an empty array.
                if (numColors <= 0) return null;

                Color[] colors = new Color[numColors];
                // Uses the same sizing as the setter: four bytes per color, with -1 passed if the
                // count would overflow.
                int* rgbColorArr = (int*) drawngen.@new ((uint) (numColors <= 0x3fffffff ? numColors * 4 : -1));
                
                drawngen.TraceGetBarColorArr (m_trc, rgbColorArr, numColors);
                for (int iColor = 0; iColor < numColors; ++iColor)
                {
                    uint x = (uint) rgbColorArr[iColor];
                    // Unpacks with the same byte order as SegColorAt, so a round trip keeps R, G
                    // and B but drops alpha.
                    colors[iColor] = System.Drawing.Color.FromArgb ((int) (x & 0xFF), (int) ((x >> 8) & 0xFF), (int) ((x >> 16) & 0xFF));
                }
                drawngen.delete (rgbColorArr);
                return colors;
            }
        }

        /// <summary>
        /// Works the same way as BarColors but uses the segment-color calls, which are the ones
        /// SegColorAt reads from by index.
        /// </summary>
        public unsafe Color[] SegColors
        {
            set
            {
                int numColors = 0;
                int* rgbColorArr = (int*) 0;
                if (value != null)
                {
                    numColors = value.Length;
                    // Allocates four bytes per color, with the same overflow guard as in
                    // BarColors.
                    rgbColorArr = (int*) drawngen.@new ((UInt32) (numColors <= 0x3FFFFFFF ? numColors * 4 : -1));
                    for (int iColor = 0; iColor < numColors; ++iColor)
                    {
                        Color c = value[iColor];
                        byte b = c.B, g = c.G;
                        rgbColorArr[iColor] = c.R | ((b << 8 | g) << 8);
                    }
                }
                drawngen.TraceSetSegColorArr (m_trc, rgbColorArr, numColors);
                
                if (rgbColorArr != null)
                    drawngen.delete (rgbColorArr);
                
                // As with BarColors, a change of segment colors marks the data as changed before
                // the repaint.
                m_trc->bDataChged = 1; //redraw using the new data
                m_trcCtl.InvalidateControl();
            }
            get
            {
                int numColors = drawngen.TraceGetSegColorLength(m_trc);
                // Returns null, not an empty array, when no segment colors are set.
                if (numColors <= 0) return null;
                
                Color[] colors = new Color[numColors];

                int* rgbColorArr = (int *) drawngen.@new
                            ((uint)  (numColors <= 0x3fffffff ? numColors * 4 : -1));
                
                drawngen.TraceGetSegColorArr (m_trc, rgbColorArr, numColors);
                for (int iColor = 0; iColor < numColors; ++iColor)
            	{
                    uint x = (uint) rgbColorArr[iColor];
                    colors[iColor] = System.Drawing.Color.FromArgb ((int) (x & 0xFF), (int) ((x >> 8) & 0xFF), (int) ((x >> 16) & 0xFF));
            	}
                drawngen.delete (rgbColorArr);
                return colors;
            }
        }

        public unsafe bool IsOnlySymbols
        {
            get { return m_trc->bSymbolsOnly != 0; }
            set { if (m_trc->bSymbolsOnly != (value ? 1 : 0)) { m_trc->bSymbolsOnly = (byte) (value ? 1 : 0); m_trcCtl.InvalidateControl(); } }
        }

        public unsafe bool Visible
        {
            get { return m_trc->bVisible != 0; }
            set { if (m_trc->bVisible != (value ? 1 : 0)) { m_trc->bVisible = (byte) (value ? 1 : 0); m_trcCtl.InvalidateControl(); } }
        }

        public unsafe int LineWidthPix(int iTrc)
        {
            // Delegates to drawngen.getPenWidth for trace index iTrc, passing a fixed third
            // argument.
            return drawngen.getPenWidth(m_trc, iTrc, 9);
        }
        public unsafe float AvgLineWidth
        {
            // The width is stored in tenths; a stored 15 reads back as 1.5.
            get { return (float) (m_trc->AvgLineWidth / 10.0); }
        }

        public unsafe Color AvgColor
        {
            get { return m_trcCtl.m_drawAvgColor; }
            set
            {
                // The managed copy is updated on every set, even when the packed value already
                // matches.
                m_trcCtl.m_drawAvgColor = value;
                byte b = value.B, g = value.G, r = value.R;
                // Compares the packed B<<16|G<<8|R form, so colors that differ only in alpha cause
                // no write and no repaint.
                if (m_trc->avgColor != ((b << 8 | g) << 8 | r))
                {
                    b = value.B;
                    g = value.G;
                    r = value.R;
                    m_trc->avgColor = (b << 8 | g) << 8 | r;
                    // Setting bTlChged goes with the average-color change.
                    m_trc->bTlChged = 1;
                    m_trcCtl.InvalidateControl();
                }
            }
        }

        /// <summary>
        /// The getter returns a fresh copy, so callers cannot change the control's array in place.
        /// </summary>
        public Color[] Color
        {
            get
            {
                Color[] array = m_trcCtl.m_drawColor, result;
                int num = array.Length;
                result = new Color[num];
                for (int i = 0; i < num; i++)
                {
                    result[i] = array[i];
                    array = m_trcCtl.m_drawColor;
                }
                return result;
            }
            // A null or empty array is ignored. Otherwise a clone is stored, so later edits to the
            // caller's array have no effect.
            set { if (value != null && value.Length > 0) { m_trcCtl.m_drawColor = (Color[])value.Clone(); m_trcCtl.InvalidateControl(); } }
        }

        public Color[] AltColor
        {
            get
            {
                Color[] array = m_trcCtl.m_drawAltColor, result;
                int num = array.Length;
                result = new Color[num];
                for (int i = 0; i < num; i++)
                {
                    result[i] = array[i];
                    array = m_trcCtl.m_drawAltColor;
                }
                return result;
            }
            // Follows the same rule as Color: null or empty input is ignored, and a clone is
            // stored.
            set { if (value != null && value.Length > 0) { m_trcCtl.m_drawAltColor = (Color[])value.Clone(); m_trcCtl.InvalidateControl(); } }
        }

        /// <summary>
        /// Read-only here; the getter returns a copy of the control's margin-color array.
        /// </summary>
        public Color[] MgnColor
        {
            get
            {
                Color[] array = m_trcCtl.m_drawMgnColor, result;
                int num = array.Length;
                result = new Color[num];
                for (int i = 0; i < num; i++)
                {
                    result[i] = array[i];
                    array = m_trcCtl.m_drawMgnColor;
                }
                return result;
            }
        }

        public unsafe Color SymColor
        {
            get { return m_trcCtl.m_drawSymColors[0]; }
            // Replaces the whole symbol-color list with a single entry and writes Markers.ColorRef
            // of the value into the struct. This setter repaints on every set.
            set { m_trcCtl.m_drawSymColors = new Color[] { value }; m_trc->symColor = Markers.ColorRef(value); m_trcCtl.InvalidateControl(); }
        }

        public Color[] SymColors
        {
            get
            {
                // Returns a copy of the list; after a SymColor set, it holds one color.
                Color[] array = m_trcCtl.m_drawSymColors, result;
                int num = array.Length;
                result = new Color[num];
                for (int i = 0; i < num; i++)
                {
                    result[i] = array[i];
                    array = m_trcCtl.m_drawSymColors;
                }
                return result;
            }
        }

        public unsafe float SymStateSize
        {
            get { return m_trc->symStateSize; }
            set { if (m_trc->symStateSize != value) { m_trc->symStateSize = value; m_trcCtl.InvalidateControl(); } }
        }

        public unsafe float SymPilotSize
        {
            get { return m_trc->symPilotSize; }
            set { if (m_trc->symPilotSize != value) { m_trc->symPilotSize = value; m_trcCtl.InvalidateControl(); } }
        }

        public unsafe StateType SymPilotShape
        {
            get { return (StateType) m_trc->symPilotShape; }
            set { if (m_trc->symPilotShape != (int) value) { m_trc->symPilotShape = (int) value; m_trcCtl.InvalidateControl(); } }
        }

        public unsafe StateType SymStateShape
        {
            get { return (StateType) m_trc->symStateShape; }
            set { if (m_trc->symStateShape != (int) value) { m_trc->symStateShape = (int) value; m_trcCtl.InvalidateControl(); } }
        }

        public unsafe BarDrawType BarType
        {
            get { return (BarDrawType) m_trc->barType; }
            // A bar-type change also flags the data as changed, because bars are drawn from that
            // data.
            set { if (m_trc->barType != (int) value) { m_trc->barType = (int) value; m_trc->bDataChged = 1; m_trcCtl.InvalidateControl(); } }
        }

        public unsafe PointDrawType PointType
        {
            get { return (PointDrawType) m_trc->pointType; }
            set { if (m_trc->pointType != (int) value) { m_trc->pointType = (int) value; m_trcCtl.InvalidateControl(); } }
        }

        public unsafe int ShapeSize
        {
            get { return m_trc->shapeSize; }
            set { if (m_trc->shapeSize != value) { m_trc->shapeSize = value; m_trcCtl.InvalidateControl(); } }
        }

        public unsafe ShapeDrawType ShapeType
        {
            get { return (ShapeDrawType) m_trc->shapeType; }
            // The struct field is a short, so the enum is narrowed before the comparison and the
            // write.
            set { short v = (short)value; if (m_trc->shapeType != v) { m_trc->shapeType = v; m_trcCtl.InvalidateControl(); } }
        }

        public unsafe DrawLimitType DrawLimit
        {
            get { return (DrawLimitType)m_trc->drawLimit; }
            set { if (m_trc->drawLimit != (int)value) { m_trc->drawLimit = (int)value; m_trcCtl.InvalidateControl(); } }
        }

        public unsafe void BoxClear()
        {
            TraceStruct* m = m_trc;
            // True only if the box is visible and is not a single point. For example, bounds
            // 10,10,10,10 give false, so clearing such a box causes no repaint.
            bool flag = m->bBoxVisible != 0 &&
                        !(m->boxBound.left == m->boxBound.right && m->boxBound.top == m->boxBound.bottom);
            m->bBoxVisible = 0;
            m = m_trc;
            m->boxBound.bottom = 0;
            m->boxBound.top = 0;
            m->boxBound.right = 0;
            m->boxBound.left = 0;
            // Repaints only if something was showing before the box was hidden and its bounds were
            // zeroed.
            if (flag) m_trcCtl.InvalidateControl();
        }

        public unsafe bool BoxVisible
        {
            get { return m_trc->bBoxVisible != 0; }
            set
            {
                TraceStruct* m = m_trc;
                // Records whether the box was showing, meaning visible and not a single point,
                // before the change.
                bool p = (m->bBoxVisible != 0) &&
                        (m->boxBound.left != m->boxBound.right || m->boxBound.top != m->boxBound.bottom);
                m->bBoxVisible = (byte) (value ? 1 : 0);
                m = m_trc;

                // Repaints only when the showing state flips. Toggling the visibility of a
                // point-sized or zeroed box therefore causes no repaint.
                if (p != ((m->bBoxVisible != 0) &&
                        (m->boxBound.left != m->boxBound.right || m->boxBound.top != m->boxBound.bottom)))
                    m_trcCtl.InvalidateControl();
            }
        }
    }
}
