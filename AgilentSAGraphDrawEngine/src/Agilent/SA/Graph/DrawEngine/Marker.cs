/*
 * Wraps a single marker slot, chosen by index, of the native trace structure that the owning
 * drawing control exposes. Most members first compare the index with numMarkerChannels; when it is
 * out of range, getters return a default (false, 0 or 0.0) and setters do nothing, so callers get
 * no error. Reads and writes go through Module1 routines on the shared trace pointer. Color
 * instead lives in the control's managed m_markerColors array, which is grown on demand, and is
 * copied into the native mkr array only when the index is below numMarkers.
 */
using System.Runtime.InteropServices;
using System.Drawing;

namespace Agilent.SA.Graph.DrawEngine
{
    public partial class Marker
    {
        //***********Local variables***********
        DrawEngineCtl m_trcCtl;
        unsafe TraceStruct* m_trc;
        /// <summary>
        /// Zero-based slot number fixed at construction; it is not checked against any count until
        /// a member is used.
        /// </summary>
        int m_inx;

        //***********Constructors***********
        protected unsafe internal Marker(DrawEngineCtl trcCtl, int inx)
        {
            m_trcCtl = trcCtl;
            m_trc = (TraceStruct*)trcCtl.Trace.ToPointer();
            m_inx = inx;
        }

        //***********Methods***********

        // MoveTo
        public unsafe void MoveTo(MkrMoveType value)
        {
            int inx;
            TraceStruct* trc = m_trc;
            inx = m_inx;
            // An out-of-range index makes the move a silent no-op.
            if (inx < trc->numMarkerChannels)
                Module1.moveMarkerTo(trc, (int)value, inx);
        }


        //***********Properties***********

        // IsTrackPeak - 
        public unsafe bool IsTrackPeak
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                int inx;
                TraceStruct* trc = m_trc;
                inx = m_inx;

                // Out-of-range markers report false rather than throwing.
                if (inx >= trc->numMarkerChannels) return false;
                return Module1.TraceGetMkrPeakSearch(trc, inx);
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                int inx;
                TraceStruct* trc = m_trc;
                inx = m_inx;

                // The native call is made only when the index is valid and the state really
                // changes.
                if ((inx < trc->numMarkerChannels) &&
                    (Module1.TraceGetMkrPeakSearch(trc, inx) != value))
                {
                    Module1.TraceSetMkrPeakSearch(m_trc, value, m_inx);
                    // A repaint is requested only when tracking is switched on; switching it off
                    // updates the native state without repainting.
                    if (value) m_trcCtl.InvalidateControl();
                }
            }
        }



        // Position - 
        public unsafe int Position
        {
            get
            {
                int inx;
                TraceStruct* trc = m_trc;
                inx = m_inx;

                if (inx >= trc->numMarkerChannels) return 0;
                // The marker's native property entry is located from mkrArr and the index, and its
                // position is read from there; the setter instead goes through TraceSetMkrPosition
                // with the index.
                return Module1.MkrPosition(trc, (MarkerProp*)(inx * 256 + trc->markersStruct.mkrArr));
            }
            set { int inx; TraceStruct* trc = m_trc; inx = m_inx; if (inx < trc->numMarkerChannels) Module1.TraceSetMkrPosition(trc, value, inx); }
        }

        // ScanTime -
        public unsafe double ScanTime
        {
            // Write-only; there is no getter to read the scan time back.
            set { int inx; TraceStruct* trc = m_trc; inx = m_inx; if (inx < trc->numMarkerChannels) Module1.TraceSetMkrScanTime(trc, value, inx); }
        }

        // Seg - 
        public unsafe double Seg
        {
            get
            {
                int inx;
                TraceStruct* trc = m_trc;
                inx = m_inx;

                if (inx >= trc->numMarkerChannels) return 0.0;
                return Module1.MkrPositionSeg(trc, (MarkerProp*)(inx * 256 + trc->markersStruct.mkrArr));
            }
            set { int inx; TraceStruct* trc = m_trc; inx = m_inx; if (inx < trc->numMarkerChannels) Module1.TraceSetMkrSeg(trc, value, inx); }
        }

        // Z -
        public unsafe double Z
        {
            get
            {
                int inx;
                TraceStruct* trc = m_trc;
                inx = m_inx;

                if (inx >= trc->numMarkerChannels) return 0.0;
                return Module1.MkrPositionZ(trc, (MarkerProp*)(inx * 256 + trc->markersStruct.mkrArr));
            }
            set { int inx; TraceStruct* trc = m_trc; inx = m_inx; if (inx < trc->numMarkerChannels) Module1.TraceSetMkrZ(trc, value, inx); }
        }

        // Y - 
        public unsafe double Y
        {
            // Y and X are write-only; the setters pass the value to native code only for a valid
            // index.
            set { int inx; TraceStruct* trc = m_trc; inx = m_inx; if (inx < trc->numMarkerChannels) Module1.TraceSetMkrY(trc, value, inx); }
        }

        //X - 
        public unsafe double X
        {
            set { int inx; TraceStruct* trc = m_trc; inx = m_inx; if (inx < trc->numMarkerChannels) Module1.TraceSetMkrX(trc, value, inx); }
        }

        // Color -
        public Color Color
        {
            get 
            {
                Color[] clrs = m_trcCtl.m_markerColors;
                int inx = m_inx;
                // Markers without a stored color report black.
                if (inx >= clrs.Length) return Color.Black;
                return clrs[inx];
            }
            set
            {
                Color[] clrs = m_trcCtl.m_markerColors;
                if (m_inx >= clrs.Length)
                {
                    // Grows the array to exactly m_inx + 1 and fills new slots with black; for
                    // example, length 2 with m_inx 4 gives length 5, slots 2 to 4 black, then slot
                    // 4 takes the value.
                    Color[] grown = new Color[m_inx + 1];
                    for (int i = 0; i < grown.Length; i++) grown[i] = i < clrs.Length ? clrs[i] : Color.Black;
                    // The grown array replaces the control's own array, so other Marker objects on
                    // the same control see the new length.
                    m_trcCtl.m_markerColors = clrs = grown;
                }
                clrs[m_inx] = value;
                // The native copy is bounded by numMarkers, not numMarkerChannels, so a color can
                // be stored in managed code without reaching the native marker.
                unsafe { if (m_inx < m_trc->numMarkers) m_trc->mkr[m_inx].color = Markers.ColorRef(value); }
                m_trcCtl.InvalidateControl();
            }
        }
    }
}
