/*
 * Converts between trace point indices, axis values, pixel positions and scan numbers for one
 * trace. Each call is forwarded to a Module1 routine, together with the raw trace pointer captured
 * in the constructor. The class keeps no other state and does no arithmetic of its own.
 */
using System;
using System.Drawing;

namespace Agilent.SA.Graph.DrawEngine
{
	public class ScaleConvert
	{	
		/// <summary>
		/// Reads trcCtl.Trace only once and keeps it as a typed pointer, so later changes to the
		/// control's Trace handle are not seen by this instance.
		/// </summary>
		protected internal unsafe ScaleConvert(DrawEngineCtl trcCtl)
		{
			m_trcCtl = trcCtl;
			IntPtr trc = trcCtl.Trace;
			m_trc = (TraceStruct*)trc.ToPointer();
		}
		public unsafe double SegAtPnt(int inx)
		{
			return Module1.TraceZSegPnt(m_trc, inx);
		}
		public unsafe double ZAtPnt(int inx, int iTrace)
		{
			return Module1.TraceZPnt(m_trc, inx, iTrace);
		}
		public unsafe double YAtPnt(int inx, int iTrace)
		{
			return Module1.TraceYPnt(m_trc, inx, iTrace);
		}
		public unsafe double XAtPnt(int inx, int iTrace)
		{
			return Module1.TraceXPnt(m_trc, inx, iTrace);
		}

		/// <summary>
		/// Splits the Point into separate X and Y pixel arguments for the native lookup.
		/// </summary>
		public unsafe int PntAtXYPix(Point pnt, int iTrace)
		{
			return Module1.TraceXYPixToPnt(m_trc, pnt.X, pnt.Y, iTrace);
		}

		public unsafe int PntAtX(double value, int iTrace)
		{
			return Module1.TraceXAxisToPnt(m_trc, value, iTrace);
		}
		/// <summary>
		/// bGridLimit is passed through unchanged; any clamping to the grid is done by the Module1
		/// routine.
		/// </summary>
		public unsafe int PixAtY(double value, bool bGridLimit)
		{
			return Module1.TraceYAxisToPix(m_trc, value, bGridLimit);
		}

		public unsafe int PixAtX(double value, bool bGridLimit)
		{
			return Module1.TraceXAxisToPix(m_trc, value, bGridLimit);
		}

		public unsafe double YAtPix(int value)
		{
			return Module1.TraceYPixToAxis(m_trc, value);
		}

		public unsafe double XAtPix(int value)
		{
			return Module1.TraceXPixToAxis(m_trc, value);
		}
		public unsafe double CoordAtY(double value)
		{
			return Module1.coordYVal(m_trc, value);
		}

		public unsafe int ScanAtPix(int value)
		{
			return Module1.DisplayScanAtPix(m_trc, value);
		}

		public unsafe double TimeAtScan(int value)
		{
			return Module1.CtlTimeAtScan(m_trc, value);
		}

		public unsafe int PixAtScan(int value)
		{
			return Module1.DisplayPixAtScan(m_trc, value);
		}

		#region private members.
		/// <summary>
		/// Holds the control that supplied the pointer; in this class it is only assigned.
		/// </summary>
		private DrawEngineCtl m_trcCtl;
		private unsafe TraceStruct * m_trc;
		#endregion	
	}
}
