/*
 * Exposes the map display settings of one drawing control as managed properties that read and
 * write a native trace structure through a raw pointer. Colors are stored natively as packed
 * integers with red in the low byte, green in the next and blue in the third, and are unpacked
 * into opaque Color values on read. Setters change the native field only when the value differs,
 * then raise flags such as mapColorChanged or mapResampleBad so the native side rebuilds its
 * colors or resamples, and ask the control to repaint.
 */
using System.Runtime.InteropServices;
using System.Drawing;

namespace Agilent.SA.Graph.DrawEngine
{
    public class Map
    {
        //***********Local variables***********
        DrawEngineCtl m_trcCtl;
        /// <summary>
        /// Pointer taken once from the control's Trace handle; every member dereferences it, so the
        /// native trace must stay alive at this address for the lifetime of this object.
        /// </summary>
        unsafe TraceStruct* m_trc;


        //***********Constructors***********
        protected unsafe internal Map(DrawEngineCtl trcCtl)
        {
            m_trcCtl = trcCtl;
            m_trc = (TraceStruct*)trcCtl.Trace.ToPointer();
        }

        //***********Methods***********
        // Clear Map - 
        public unsafe void Clear()            // Clear Map
        {
            // Only raises a flag for the native side to act on; unlike the setters below, no
            // repaint is requested here.
            m_trc->mapClear = 1;
        }

        // ColorAt -
        public unsafe Color ColorAt(int inx)
        {
            // The native value is packed red-low, green-middle, blue-high; for example 0x563412
            // unpacks to R=0x12, G=0x34, B=0x56. Alpha is not carried, so the three-argument
            // FromArgb yields an opaque color.
            uint clr = (uint)Module1.getMapColor(m_trc, inx);
            return Color.FromArgb((int)(clr & 0xFF), (int)((clr >> 8) & 0xFF), (int)((clr >> 16) & 0xFF));
        }


        //***********Properties***********
        //
        // IsScanSelect -
        public unsafe bool IsScanSelect
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_trc->mapScanSelect != 0; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { if ((m_trc->mapScanSelect != 0) != value) { m_trc->mapScanSelect = (byte)(value ? 1 : 0); m_trcCtl.InvalidateControl(); } }
        }

        // ScanColor -
        public unsafe Color ScanColor
        {
            // Returns the managed copy held by the control, not the native packed value, so any
            // alpha set by the caller is kept here though the native side drops it.
            get { return m_trcCtl.m_mapScanColor; }
            set 
            {
                Color clr = value;
                // The managed copy is updated every time, even when the packed native value ends
                // up unchanged, for example when only alpha differs.
                m_trcCtl.m_mapScanColor = clr;

                // Packs as blue<<16 | green<<8 | red; R=0x12, G=0x34, B=0x56 gives 0x563412,
                // matching the layout ColorAt unpacks.
                int clri = (int)((((uint)clr.B<<8) + clr.G) << 8) + (int)(uint)clr.R;
                if (m_trc->mapScanColor != clri)
                {
                    int r = (int)(uint)clr.R;
                    int b = (int)(uint)clr.B;
                    int g = (int)(uint)clr.G;
                    m_trc->mapScanColor = (int)((((uint)b << 8) + (uint)g) << 8) + (int)(uint)r;
                    // Tells the native side to rebuild its color table before the next draw.
                    m_trc->mapColorChanged = 1;
                    m_trcCtl.InvalidateControl();
                }
            }
        }

        // MkrColor -
        public unsafe Color MkrColor
        {
            get { return m_trcCtl.m_mapMkrColor; }
            set 
            {
                Color clr = value;               
                // Same scheme as ScanColor: the managed copy is always updated, the native field
                // and repaint only on a real change.
                m_trcCtl.m_mapMkrColor = clr;

                int clri = (int)((((uint)clr.B<<8) + clr.G) << 8) + (int)(uint)clr.R;
                if (m_trc->mapMkrColor != clri)
                {
                    int r = (int)(uint)clr.R;
                    int b = (int)(uint)clr.B;
                    int g = (int)(uint)clr.G;
                    m_trc->mapMkrColor = (int)((((uint)b << 8) + (uint)g) << 8) + (int)(uint)r;
                    m_trc->mapColorChanged = 1;
                    m_trcCtl.InvalidateControl();
                }
            }
        }

        // UserColors -
        public unsafe Color[] UserColors
        {
            get 
            {
                Color[] clrs = null;
                int num_i = Module1.TraceGetMapUserColorLength(m_trc);
                // Returning early for an empty list also matters because the fixed statement below
                // takes &clri_arr[0], which would throw on a zero-length array.
                if (num_i <= 0) return null;

                clrs = new Color[num_i];

                int[] clri_arr = new int[num_i];
                fixed (int* clri_arr_p = &clri_arr[0])
                {
                    Module1.TraceGetMapUserColorArr(m_trc, clri_arr_p, num_i, 3);

                    for (int i = 0; i < num_i; i++)
                    {
                        uint clri = (uint)clri_arr_p[i];

                        // Each packed entry is split into red, green and blue bytes the same way
                        // as in ColorAt.
                        clrs[i] = Color.FromArgb((int)(clri & 0xFF), (int)((clri >> 8) & 0xFF), (int)((clri >> 16) & 0xFF));
                    }
                }
                return clrs;
            }
            set 
            {
                int num_i = 0;

                int[] clri_arr = null;
                // A null value leaves the count at 0 and the array null, so the native call
                // receives a null pointer and a zero length.
                if (value != null)
                {
                    num_i = value.Length;

                    clri_arr = new int[num_i];

                    for (int i = 0; i < num_i; i++)
                    {
                        int r = (int)(uint)value[i].R;
                        int b = (int)(uint)value[i].B;
                        int g = (int)(uint)value[i].G;
                        // Each color is packed blue<<16 | green<<8 | red, dropping alpha.
                        clri_arr[i] = (int)((((uint)b << 8) + (uint)g) << 8) + (int)(uint)r;
                    }
                }

                // Fixing a null or empty array yields a null pointer rather than throwing, so
                // clearing the user colors goes through the same call.
                fixed (int* clri_arr_p = clri_arr)
                {
                    Module1.TraceSetMapUserColorArr(m_trc, clri_arr_p, num_i, 3);
                }
                // Repaints on every assignment, even if the colors are unchanged, since no
                // comparison is made.
                m_trcCtl.InvalidateControl();
            }
        }

        // Colors -
        public unsafe Color[] Colors
        {
            get
            {
                Color[] clrs = null;
                // Unlike UserColors this list is read-only from managed code; the native side owns
                // its contents.
                int num_i = Module1.TraceGetMapColorLength(m_trc);
                if (num_i <= 0) return null;

                clrs = new Color[num_i];

                int[] clri_arr = new int[num_i];
                fixed (int* clri_arr_p = &clri_arr[0])
                {
                    Module1.TraceGetMapColorArr(m_trc, clri_arr_p, num_i, 3);

                    for (int i = 0; i < num_i; i++)
                    {
                        uint clri = (uint)clri_arr_p[i];

                        clrs[i] = Color.FromArgb((int)(clri & 0xFF), (int)((clri >> 8) & 0xFF), (int)((clri >> 16) & 0xFF));
                    }
                }
                return clrs;
            }
        }

        // ColorType -
        public unsafe MapColorType ColorType
        {
            get { return (MapColorType)m_trc->mapColorType; }
            set { if (m_trc->mapColorType != (int)value) { m_trc->mapColorType = (int)value; m_trc->mapColorChanged = 1; m_trcCtl.InvalidateControl(); } }
        }

        // ColorCount -
        public unsafe short ColorCount
        {
            get { return m_trc->mapColorCount; }
            // Changing the count sets both the color-rebuild and resample flags, not just the
            // color flag.
            set { if (m_trc->mapColorCount != value) { m_trc->mapColorCount = value; m_trc->mapColorChanged = 1; m_trc->mapResampleBad = 1; m_trcCtl.InvalidateControl(); } }
        }

        // Theshold - 
        public unsafe double Threshold
        {
            get { return m_trc->mapBarGradThreshold; }
            set { if (m_trc->mapBarGradThreshold != value) { m_trc->mapBarGradThreshold = value; m_trc->mapColorChanged = 1; m_trcCtl.InvalidateControl(); } }
        }

        // Enhance - 
        public unsafe short Enhance
        {
            get { return m_trc->mapBarGradEnhance; }
            set { if (m_trc->mapBarGradEnhance != value) { m_trc->mapBarGradEnhance = value; m_trc->mapColorChanged = 1; m_trcCtl.InvalidateControl(); } }
        }

        // Appearance - 
        public unsafe MapType Appearance
        {
            get { return (MapType)m_trc->mapType; }
            // A new map type also forces a resample as well as a color rebuild.
            set { if (m_trc->mapType != (int)value) { m_trc->mapType = (int)value; m_trc->mapResampleBad = 1; m_trc->mapColorChanged = 1; m_trcCtl.InvalidateControl(); } }
        }

        // IsHeightFixed -
        public unsafe bool IsHeightFixed
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_trc->mapHFixedOn != 0; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { if ((m_trc->mapHFixedOn != 0) != value) { m_trc->mapHFixedOn = (byte)(value ? 1 : 0); m_trcCtl.InvalidateControl(); } }
        }

        // Height -
        public unsafe double Height
        {
            get { return m_trc->mapHFixed; }
            // Exact floating-point comparison; any differing value, however small, triggers a
            // repaint.
            set { if (m_trc->mapHFixed != value) { m_trc->mapHFixed = value; m_trcCtl.InvalidateControl(); } }
        }

        // IsFirstScanFixed - 
        public unsafe bool IsFirstScanFixed
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_trc->mapFScanFixed != 0; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { if ((m_trc->mapFScanFixed != 0) != value) { m_trc->mapFScanFixed = (byte)(value ? 1 : 0); m_trcCtl.InvalidateControl(); } }
        }

        // FirstScan -
        public unsafe int FirstScan
        {
            get { return m_trc->mapFScan; }
            set { if (m_trc->mapFScan != value) { m_trc->mapFScan = value; m_trcCtl.InvalidateControl(); } }
        }

        // LastScan - 
        public unsafe int LastScan
        {
            // Derived rather than stored: for example 100 available rows with 20 erased give 80.
            // There is no setter.
            get { return m_trc->maxRowsAvail - m_trc->numDisplayRowsErased; }
        }

        // MaxScans -
        public unsafe int MaxScans
        {
            get { return m_trc->mapSScan; }
            set { if (m_trc->mapSScan != value) { m_trc->mapSScan = value; m_trcCtl.InvalidateControl(); } }
        }
    }
}
