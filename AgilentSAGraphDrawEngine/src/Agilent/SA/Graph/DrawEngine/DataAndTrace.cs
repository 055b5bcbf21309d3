/*
 * Wraps the native trace data of a drawing control through a raw TraceStruct pointer. Data holds
 * one Trace wrapper for each native data trace and forwards its per-trace members to trace 0. It
 * also edits settings shared by all traces, such as gaps, bars, segments and blanking. Trace
 * addresses one DataTrace entry in the native array by its fixed index and re-checks that index
 * against m_dataTraceCount on every access, because the native count can shrink. Setters write
 * only on change, raise m_gapsTraceUpdate, m_dataUpdate or m_annDefaultUpdate to match the kind of
 * change, and invalidate the control. The Count setter resizes the native allocation and then
 * brings the wrapper list into line.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Diagnostics;

namespace Agilent.SA.Graph.DrawEngine
{
	//*********************************************************************************************************
	// Data
	//*********************************************************************************************************
	public partial class Data
	{
		private DrawEngineCtl m_trcCtl;
		unsafe private TraceStruct* m_trc;

		/// <summary>
		/// A list position equals the wrapped Trace's index into the native array, and the Count
		/// setter keeps the list length equal to m_dataTraceCount.
		/// </summary>
		ArrayList m_dataTraces;

		protected internal unsafe Data(DrawEngineCtl trcCtl) 
		{
			m_trcCtl = trcCtl;
			IntPtr intptr = trcCtl.Trace;
			m_trc = (TraceStruct*)intptr.ToPointer();
			m_dataTraces = new ArrayList();
			// Builds one wrapper for each native trace present at construction, numbered 0 upward.
			for (int i = 0; i < m_trc->m_dataTraceCount; i++)
				m_dataTraces.Add(new Trace(trcCtl, i));
		}

		/// <summary>
		/// This and the other forwarding members need at least one list entry, since index 0 on an
		/// empty ArrayList throws ArgumentOutOfRangeException.
		/// </summary>
		public void DataSet(float[] arrData, [MarshalAs(UnmanagedType.U1)] bool bComplex, [MarshalAs(UnmanagedType.U1)]  bool bX, int nCnt, int nOffset)
		{
			((Trace)(m_dataTraces[0])).DataSet(arrData, bComplex, bX, nCnt, nOffset);
		}
		public void DataSet(double[] arrData, [MarshalAs(UnmanagedType.U1)] bool bComplex, [MarshalAs(UnmanagedType.U1)]  bool bX, int nCnt, int nOffset)
		{
			((Trace)(m_dataTraces[0])).DataSet(arrData, bComplex, bX, nCnt, nOffset);
		}
		public void DataXYSet(double[] arrX, float[] arrYReal, float[] arrYImag, int nCnt, int nOffset)
		{
			((Trace)(m_dataTraces[0])).DataXYSet(arrX, arrYReal, arrYImag, nCnt, nOffset);
		}
		public void DataXYSet(double[] arrX, double[] arrYReal, double[] arrYImag, int nCnt, int nOffset)
		{
			((Trace)(m_dataTraces[0])).DataXYSet(arrX, arrYReal, arrYImag, nCnt, nOffset);
		}
		public IEnumerable GetEnumerator()
		{
			// Returns the live list itself rather than a copy, so wrappers added or removed by
			// Count are seen by anyone still holding it.
			return m_dataTraces;
		}

		public Trace this[int inx]
		{
			get 
			{ 
				// An index outside the list throws from the ArrayList indexer instead of returning
				// null.
				return (Trace)m_dataTraces[inx]; 
			}
		}

		unsafe public int Count
		{
			get { return m_dataTraces.Count; }
			set
			{
				// Clamps the request, so 0 or -3 becomes 1 and at least one trace survives.
				if (value < 1)
					value = 1; //can't allow count to be 0
				// When shrinking, the traces about to go are cleared while their wrappers still
				// exist, from the highest index down and only if they hold data, and
				// RefreshIfChanged runs before the native reallocation.
				if (m_dataTraces.Count > value)
				{
					//  clear data for traces to be hidden
					for (int i = m_dataTraces.Count - 1; i >= value; i--)
					{
						if (((Trace)m_dataTraces[i]).Count > 0)
							((Trace)m_dataTraces[i]).Clear();
					}
					    m_trcCtl.RefreshIfChanged();
				
				}

				// The list is then resized to the count the native allocator reports rather than
				// to the requested value; for example with 4 wrappers and a native count of 2,
				// indexes 3 and then 2 are removed.
				Module1.DataTraceAlloc(m_trc, value);
				if (m_dataTraces.Count > m_trc->m_dataTraceCount)
				{
					// delete any traces beyond the new count
					for (int i = m_dataTraces.Count - 1; i >= m_trc->m_dataTraceCount; i--)
					{
						m_dataTraces.RemoveAt(i);
					}
				}
				else
				{
					// add traces for counts not already represented
					for (int i = m_dataTraces.Count; i < m_trc->m_dataTraceCount; i++)
					{
						m_dataTraces.Add(new Trace(m_trcCtl, i));
					}
				}
			}
		}
		public int SegCount 
		{
			get { return ((Trace)  (m_dataTraces[0])).SegCount; }
			set { ((Trace)  (m_dataTraces[0])).SegCount = value; }

		}

		public double XFirst
		{
			get { return  ((Trace)  (m_dataTraces[0])).XFirst; }
			set { ((Trace)  (m_dataTraces[0])).XFirst = value; }

		}
		public double XDelta
		{
			get { return  ((Trace)  (m_dataTraces[0])).XDelta; }
			set { ((Trace)  (m_dataTraces[0])).XDelta = value; }

		}
		public bool IsMinMax
		{
			get { return  ((Trace)  (m_dataTraces[0])).IsMinMax; }
			set { ((Trace)  (m_dataTraces[0])).IsMinMax = value; }

		}
		/// <summary>
		/// Reports only trace 0's point count, not a total over all traces.
		/// </summary>
		public int DataCount
		{
			get { return  ((Trace)  (m_dataTraces[0])).Count; }
		}
		public bool IsComplex
		{
			get { return  ((Trace)  (m_dataTraces[0])).IsComplex; }

		}
		public bool IsX
		{
			get { return  ((Trace)  (m_dataTraces[0])).IsX; }

		}
		unsafe public double XGapStart
		{
			// The gap position, width and offset are single values shared by all traces, and
			// changing any of them raises m_gapsTraceUpdate.
			get { return  m_trc->m_gap.m_pos; }
			set
			{
			 if (m_trc->m_gap.m_pos != value)
				{	
					m_trc->m_gap.m_pos = value;
					m_trc->m_gapsTraceUpdate = true;
					m_trcCtl.InvalidateControl();
				}  
			}

		}
		unsafe public double XGapWidth 
		{
			get { return  m_trc->m_gap.m_width; }
			set
			{
			 if (m_trc->m_gap.m_width != value)
				{	
					m_trc->m_gap.m_width = value;
					m_trc->m_gapsTraceUpdate = true;
					m_trcCtl.InvalidateControl();
				}  
			}

		}
		unsafe public double XOffset 
		{
			get { return  m_trc->m_gap.m_offset; }
			set
			{
			 if (m_trc->m_gap.m_offset != value)
				{	
					m_trc->m_gap.m_offset = value;
					m_trc->m_gapsTraceUpdate = true;
					m_trcCtl.InvalidateControl();
				}  
			}

		}
		unsafe public int BarCount 
		{
			get { return  m_trc->m_barCount; }
		}
		unsafe public  short BarAt(int  inx)
		{
			// The index goes straight to the native lookup with no check against BarCount here.
			return Module1.TraceBarPnt(m_trc, inx);
		}
		unsafe public  short BarBase 
		{ 
			get { return  m_trc->m_barBase; } 
			set
			{
				if (m_trc->m_barBase != value)
				{
					m_trc->m_barBase = value;
					m_trc->m_gapsTraceUpdate = true;
					m_trcCtl.InvalidateControl();
				}
			}

		}
		unsafe public  short XPointsPerSymbol 
		{ 
			get { return  m_trc->m_xpointsPerSymbol; } 
			set
			{
				// Changing the points per symbol only repaints and raises no recompute flag.
				if (m_trc->m_xpointsPerSymbol != value)
				{
					m_trc->m_xpointsPerSymbol = value;
					m_trcCtl.InvalidateControl();
				}
			}

		}
		unsafe public  short PointsPerSymbol 
		{ 
			get { return  m_trc->m_pointsPerSymbol; } 
			set 
			{ 
				if (m_trc->m_pointsPerSymbol != value)
				{
					m_trc->m_pointsPerSymbol = value;
					m_trcCtl.InvalidateControl();
				}
			}
		}
		/// <summary>
		/// Changing the code order raises m_gapsTraceUpdate, like the gap and blank settings.
		/// </summary>
		unsafe public  CodeOrderType CodeOrder 
		{ 
			get { return m_trc->m_codeOrder; } 
			set
			{
				if (m_trc->m_codeOrder != value)
				{
					m_trc->m_codeOrder = value;
					m_trc->m_gapsTraceUpdate = true;
					m_trcCtl.InvalidateControl();
				}
			}
		}

		unsafe public  short SegAt(int  inx)
		{
			// Like BarAt, the index is passed unchecked to the native segment lookup.
			return Module1.TraceSegPnt(m_trc, inx);
		}


		unsafe public  double SegFirst 
		{ 
			get { return  m_trc->m_segFirst; } 
			set
			{
				// Segment first and delta changes repaint without raising any update flag.
				if (m_trc->m_segFirst != value)
				{
					m_trc->m_segFirst = value;
					m_trcCtl.InvalidateControl();
				}
			}
		}


		unsafe public  double SegDelta 
		{
			get { return  m_trc->m_segDelta; } 
			set
			{
				if (m_trc->m_segDelta != value)
				{
					m_trc->m_segDelta = value;
					m_trcCtl.InvalidateControl();
				}
			}
		}


		unsafe public  double XBlankMax 
		{
			get { return  m_trc->m_xblankMax; } 
			set
			{
				if (m_trc->m_xblankMax != value)
				{
					m_trc->m_xblankMax = value;
					m_trc->m_gapsTraceUpdate = true;
					m_trcCtl.InvalidateControl();
				}
			}
		}


		unsafe public  double XBlankMin 
		{
			get { return  m_trc->m_xblankMin; } 
			set
			{
				if (m_trc->m_xblankMin != value)
				{
					m_trc->m_xblankMin = value;
					m_trc->m_gapsTraceUpdate = true;
					m_trcCtl.InvalidateControl();
				}
			}
		}


		/// <summary>
		/// Turning blanking on or off, or moving its limits, raises m_gapsTraceUpdate.
		/// </summary>
		unsafe public  bool IsXBlank 
		{ 
			get { return (m_trc->m_xblank == 0) ? false : true; } 
			set 
			{ 
				if (m_trc->m_xblank != (value ? (byte)1 : (byte)0))
				{
					m_trc->m_xblank = value ? (byte)1 : (byte)0;
					m_trc->m_gapsTraceUpdate = true;
					m_trcCtl.InvalidateControl();
				}
			}
		}

		unsafe public  bool IsPower 
		{ 
			get { return (m_trc->m_power == 0) ? false : true; } 
			set
			{
				if (m_trc->m_power != (value ? (byte)1 : (byte)0))
				{
					m_trc->m_power = value ? (byte)1 : (byte)0;
					m_trcCtl.InvalidateControl();
				}
			}
		}

		unsafe public  bool IsZoom 
		{ 
			get { return (m_trc->m_zoomed == 0) ? false : true; } 
			set
			{
				if (m_trc->m_zoomed != (value ? (byte)1 : (byte)0))
				{
					m_trc->m_zoomed = value ? (byte)1 : (byte)0;
					m_trcCtl.InvalidateControl();
				}
			}
		}

		unsafe public  bool IsDrawOnDataSet 
		{ 
			get { return (m_trc->m_drawOnDataSet == 0) ? false : true; } 
			set
			{
				// Only stores the flag and does not invalidate, so changing it causes no repaint
				// of its own.
				if (m_trc->m_drawOnDataSet != (value ? (byte)1 : (byte)0))
				{
					m_trc->m_drawOnDataSet = value ? (byte)1 : (byte)0;
				}
			}
		}
	}
	//*********************************************************************************************************
	// Trace
	//*********************************************************************************************************
	public partial class Trace
	{
		private DrawEngineCtl m_trcCtl;
		/// <summary>
		/// Fixed at construction; it is this wrapper's position in the native DataTrace array, and
		/// the wrapper becomes inert once the native count drops to this index or below.
		/// </summary>
		private int m_inx;
		unsafe private TraceStruct* m_trc;

		protected internal unsafe Trace(DrawEngineCtl trcCtl, int inx) 
		{
			m_trcCtl = trcCtl;
			IntPtr intptr = trcCtl.Trace;
			m_trc = (TraceStruct*)intptr.ToPointer();
			m_inx = inx;
		}


		unsafe public double[] DataAsSet
		{
			get 
			{ 
				int pts;
				int nDataBlockCount;

				TraceStruct* trc = m_trc;
				int inx = m_inx;

				// Returns null for a wrapper whose index is no longer within the native count.
				if (inx >= trc->m_dataTraceCount)
					return null;

				DataTrace* dataTrc = (DataTrace*)trc->m_dataTraces + inx;

				// Takes the buffer address from the DataTrace's raw memory at a fixed int offset
				// rather than through a named field.
				IntPtr ptrData = new IntPtr(*((int*)dataTrc + 9));
				pts = Module1.tracePoints(trc, inx);
				nDataBlockCount = 1;
				bool bComplex = Module1.isComplexData(m_trc,m_inx);

				if (ptrData != IntPtr.Zero && pts > 0)
				{
					// A nonzero byte at this raw offset doubles the block count, and complex data
					// adds one more; with 100 points, both set gives 3 blocks or 300 doubles, and
					// neither gives 100.
					if (*((byte*)dataTrc + 17) != 0)
					{
						nDataBlockCount = 2;
					}
					if (bComplex)
						nDataBlockCount++;

					int cnt = nDataBlockCount * pts;
					double[] dataPlotted = new double[cnt];
					double* pData = (double*)ptrData.ToPointer();
					// Copies element by element into a managed array, so the result is a snapshot
					// that later native changes do not affect.
					for (int j = 0; j < cnt; j++)
					{
						dataPlotted[j] = pData[j];
					}
					return dataPlotted;
				}
				// Also reached when the buffer address is zero or the trace has no points.
				return null;
			}
		}
		unsafe public int SegCount 
		{
			// Reads as 0 for an index beyond the native count, and writes to such an index are
			// ignored.
			get { return m_inx < m_trc->m_dataTraceCount ? ((DataTrace*)m_trc->m_dataTraces + m_inx)->m_segCount : 0; }
			set
			{
				if (m_inx < m_trc->m_dataTraceCount)
				{
					DataTrace* trc = (DataTrace*)m_trc->m_dataTraces + m_inx;
					if (trc->m_segCount != value)
					{
						trc->m_segCount = value;
						m_trc->m_gapsTraceUpdate = true;
						m_trcCtl.InvalidateControl();
					}
				}

			}

		}

		unsafe public double XFirst
		{
			get { return m_inx < m_trc->m_dataTraceCount ? ((DataTrace*)m_trc->m_dataTraces + m_inx)->m_xFirst : 0.0; }
			set
			{
				if (m_inx < m_trc->m_dataTraceCount)
				{
					DataTrace* trc = (DataTrace*)m_trc->m_dataTraces + m_inx;
					if (trc->m_xFirst != (double)value)
					{
						trc->m_xFirst = value;
						// X origin and spacing raise m_dataUpdate rather than the gaps flag.
						m_trc->m_dataUpdate = true;
						m_trcCtl.InvalidateControl();
					}
				}

			}

		}
		unsafe public double XDelta
		{
			get { return m_inx < m_trc->m_dataTraceCount ? ((DataTrace*)m_trc->m_dataTraces + m_inx)->m_xDelta : 0.0; }
			set
			{
				if (m_inx < m_trc->m_dataTraceCount)
				{
					DataTrace* trc = (DataTrace*)m_trc->m_dataTraces + m_inx;
					if (trc->m_xDelta != value)
					{
						trc->m_xDelta = value;
						m_trc->m_dataUpdate = true;
						m_trcCtl.InvalidateControl();
					}
				}

			}

		}
		unsafe public bool IsMinMax
		{
			get { return m_inx < m_trc->m_dataTraceCount && ((DataTrace*)m_trc->m_dataTraces + m_inx)->m_min_max_data != 0; }
			set
			{
				if (m_inx < m_trc->m_dataTraceCount)
				{
					DataTrace* trc = (DataTrace*)m_trc->m_dataTraces + m_inx;
					if (trc->m_min_max_data != (value ? (byte)1 : (byte)0))
					{
						trc->m_min_max_data = value ? (byte)1 : (byte)0;
						// Toggling min/max only repaints and raises no update flag.
						m_trcCtl.InvalidateControl();
					}
				}

			}
		}

		/// <summary>
		/// This and the remaining setters have no getter, and they quietly do nothing when the
		/// index is past the native count.
		/// </summary>
		unsafe public bool IsXScaled
		{
			set
			{
				if (m_inx < m_trc->m_dataTraceCount)
				{
					DataTrace* trc = (DataTrace*)m_trc->m_dataTraces + m_inx;
					if (trc->m_xScaled != (value ? (byte)1 : (byte)0))
					{
						trc->m_xScaled = value ? (byte)1 : (byte)0;
						m_trc->m_dataUpdate = true;
						m_trcCtl.InvalidateControl();
					}
				}

			}
		}
		unsafe public int AltLimitTraceUpper
		{
			set
			{
				if (m_inx < m_trc->m_dataTraceCount)
				{
					DataTrace* trc = (DataTrace*)m_trc->m_dataTraces + m_inx;
					if (trc->m_alternateSweepPlotTraceTop != value)
					{
						trc->m_alternateSweepPlotTraceTop = value;
						// The alternate-sweep limits, auto-range membership and multi-graph limits
						// all raise m_annDefaultUpdate.
						m_trc->m_annDefaultUpdate = true;
						m_trcCtl.InvalidateControl();
					}
				}

			}

		}
		unsafe public int AltLimitTraceLower
		{
			set
			{
				if (m_inx < m_trc->m_dataTraceCount)
				{
					DataTrace* trc = (DataTrace*)m_trc->m_dataTraces + m_inx;
					if (trc->m_alternateSweepPlotTraceBottom != value)
					{
						trc->m_alternateSweepPlotTraceBottom = value;
						m_trc->m_annDefaultUpdate = true;
						m_trcCtl.InvalidateControl();
					}
				}

			}

		}
		unsafe public bool CanBeAutoScaled
		{
			set
			{
				if (m_inx < m_trc->m_dataTraceCount)
				{
					DataTrace* trc = (DataTrace*)m_trc->m_dataTraces + m_inx;
					if (trc->m_plotThisTraceInSweepAutoRange != (value ? (byte)1 : (byte)0))
					{
						trc->m_plotThisTraceInSweepAutoRange = value ? (byte)1 : (byte)0;
						m_trc->m_annDefaultUpdate = true;
						m_trcCtl.InvalidateControl();
					}
				}

			}

		}
		unsafe public int MgnTraceUpper
		{
			set
			{
				if (m_inx < m_trc->m_dataTraceCount)
				{
					DataTrace* trc = (DataTrace*)m_trc->m_dataTraces + m_inx;
					if (trc->m_multiGraphPlotTraceTop != value)
					{
						trc->m_multiGraphPlotTraceTop = value;
						m_trc->m_annDefaultUpdate = true;
						m_trcCtl.InvalidateControl();
					}
				}

			}

		}
		unsafe public int MgnTraceLower
		{
			set
			{
				if (m_inx < m_trc->m_dataTraceCount)
				{
					DataTrace* trc = (DataTrace*)m_trc->m_dataTraces + m_inx;
					if (trc->m_multiGraphPlotTraceBottom != value)
					{
						trc->m_multiGraphPlotTraceBottom = value;
						m_trc->m_annDefaultUpdate = true;
						m_trcCtl.InvalidateControl();
					}
				}

			}

		}

		unsafe public  int CordMask 
		{ 
			set 
			{ 
				if (m_inx < m_trc->m_dataTraceCount)
				{
					DataTrace* trc = (DataTrace*)m_trc->m_dataTraces + m_inx;
					if (trc->m_coordinateMask != value)
					{
						trc->m_coordinateMask = value;
						// A coordinate mask change raises m_gapsTraceUpdate, like the other layout
						// settings.
						m_trc->m_gapsTraceUpdate = true;
						m_trcCtl.InvalidateControl();
					}
				}
			}
		}
	}
}
