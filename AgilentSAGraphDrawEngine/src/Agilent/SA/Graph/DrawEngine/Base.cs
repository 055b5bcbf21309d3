namespace Agilent.SA.Graph.DrawEngine
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	
	/// <summary>
	/// Values are implicit from None = 0 up to Title = 12, with Empty = -1 and UserBase = 1000 set
	/// explicitly.
	/// </summary>
	public enum TextType
	{
		#region	non-VSA members
		//! \brief indicates if text is not active
		None = 0,
		//! \brief text is active and text coordinates are set. Within 16 pixels on mouse up
		YTop, 
		//! \brief text is active and text coordinates are set. Within 16 pixels of the left edge on mouse up
		YUnit, 
		//! \brief text is active and text coordinates are set. Within 16 pixels of the bottom edge on mouse up
		YBottom, 
		//! \brief text is active and text coordinates are set. Within 16 pixels of the center vertical edge on mouse up
		YCoord, 			
		//! \brief text is active and text coordinates are set. Within 16 pixels of the right side of the top edge on mouse up
		YTitle,				// 5
		//! \brief text is active and text coordinates are set. Within 16 pixels from the right side on mouse up
		XRight, 
		// NOT dragable------------
		//! \brief text is active and text coordinates are set. Within 16 pixels of the bottom edge on mouse up
		XUnit, 
		//! \brief text is active and text coordinates are set. Within 16 pixels of the left edge on mouse up
		XUnit2, 
		//! \brief text is active and text coordinates are set. Within 16 pixels of the left edge on mouse up
		XLeft, 
		//! \brief text is active and text coordinates are set. Within 16 pixels of the bottom edge on mouse up
		XCoord, 				// 10
		//! \brief text is active and text coordinates are set. Within 16 pixels of the right side of the top edge on mouse up
		XTitle, 
		//! \brief text is active and text coordinates are set. Within 16 pixels of the right side of the bottom edge on mouse up
		Title,
		//! \brief text is active and text coordinates are set. 
		Empty = -1,
		/// <summary>nothing</summary>
		UserBase = 1000,
		#endregion

		/// <summary>
		/// Grid is pinned to 13 so it continues right after Title; the later members then follow
		/// on, giving Mkr0 = 20 up to Mkr9 = 29, so marker n is Mkr0 + n.
		/// </summary>
		Grid = 13,
		Reserved,
		Scan,
		ScanStart,
		ScanStop,
		YPerDiv,
		Yrms,
		Mkr0,
		Mkr1,
		Mkr2,
		Mkr3,
		Mkr4,
		Mkr5,
		Mkr6,
		Mkr7,
		Mkr8,
		Mkr9
	}

	public enum SymbolDrawType
	{
		//! \brief do not draw symbol
		None, 
		//! \brief draw symbol as a dot
		Dots, 
		//! \brief draw symbol as a vertical bar
		Bars, 
		//! \brief draw symbol as circle
		Circles, 
		//! \brief draw symbol as diamond
		Diamonds,
		//! \brief draw symbol as a filled circle
		FillCircles
	}
	public enum PointDrawType
	{
		//! \brief draw only lines
		Line, 
		//! \brief draw only symbols
		Symbol, 
		//! \brief draw both symbols and lines
		Both
	}
	/// <summary>
	/// Flags: X | Y gives 3 for both parts.
	/// </summary>
	[FlagsAttribute]
	public enum DataPartType
	{
		X = 1,
		Y = 2
	}
	public enum MkrShapeType
	{
		//! \brief auto
		Auto,
		//! \brief no shape
		None,
		//! \brief a diamond with a horizontal center line
		Diamond,
		//! \brief a rectangle
		Box,
		//! \brief an X 
		Cross,
		//! \brief a plus ( + ) sign
		Plus,
		//! \brief a vertical orientation triangle
		UpTriangle,
		DownTriangle,
		RightTriangle,
		LeftTriangle,
		UpHome,
		DownHome,
		//! \brief four equal length arrows emanating from a dot
		Splat,
		NormalFill,
		Normal,
		Fixed
	}
	public enum ShapeDrawType
	{
		//! \brief auto
		Auto,
		//! \brief no shape
		None,
		//! \brief a diamond with a horizontal center line
		Diamond,
		//! \brief a rectangle
		Box,
		//! \brief an X 
		Cross,
		//! \brief a plus ( + ) sign
		Plus,
		//! \brief a vertical orientation triangle
		UpTriangle,
		DownTriangle,
		RightTriangle,
		LeftTriangle,
		UpHome,
		DownHome,
		//! \brief four equal length arrows emanating from a dot
		Splat
	}
	public enum StateDrawType
	{
		Point,
		VerticalLine
	}
	public enum BorderType
	{
		FixedSingle,
		Fixed3D
	}
	/// <summary>
	/// Only 0, 1 and 2 are defined; the combined values 3 and 4 have no defined meaning.
	/// </summary>
	public enum DrawLimitType				// OR can be used
	{
		//! \brief From inside the perimeter leftside to beyond rightside
		//!        Removed points are only those right of the right side of perimeter
		LimitPerimeter			= 0, 
		//! \brief From inside the perimeter leftside to insid the perimeter rightside
		//!        Removed points are  left of the left side of perimeter and right of the
		//!        rightside of the perimeter
		LimitGrid				= 1, 
		//! \brief From outside the perimeter leftside to inside the perimeter rightside
		//!        Removed points are left and right of the perimeter
		ClipGrid				= 2, 
		// 3 & 4	==  "LimitGrid & Perimeter"   or ClipGrid is undefined
	}
	public enum PerimeterUnit
	{
		//! \brief A pixel, width and height of display
		Pixel				= 0, 
		//! \brief over size, in which 100% is the size of the grid
		PercentOver			= 1,
		//! \brief A screen,  e.g. 4.5 columns and 5.5 lines
		LineColumn			= 2
	}
	/// <summary>
	/// Summary description for Trace Logic like VSA
	/// </summary>
	public interface IMarkerLink
	{
		//! \brief  called to move markers in linked traces after a marker on the root
		//! trace has been moved by the user.
		void MoveMarker(int iMkr, double zPos, string zUnit, double segPos, string segUnit); 
	}
	public interface ITraceBelow
	{
		//! \brief Indicates the panel is linked to a trace and provide a reference to simulate scan
		ITraceAbove TraceAbove{set;}
		//! \brief Indicates when refreshing data
		void DrawData(IntPtr hdc, IntPtr hdcQuery, bool bPrinting, Rectangle rc, double dSclFont);
		//! \brief tell the lower windows to move its marker to the same position of the root's marker
		void RefreshMoveMarker();
	}

	public interface ITraceAbove
	{
		//! \brief tell the top windows to erase the markers at their last location
		void RefreshMoveMarker();
		//! \brief Indicates when refreshing data
		void Refresh(RefreshType eRefresh);
		//! \brief Indicates when invalidating data
		void InvalidateControl();
		//! \brief Draw next scan only if linked panel is visible
		bool IsTopWindowVisible{get;}
	}
	
	/// <summary>
	/// Scan indexes and scan ids are separate numbering schemes; ScanAtId converts an id to an
	/// index.
	/// </summary>
	public interface IDataScan
	{
		Array DataAtScan(int iScan);
		int Scans{get;}
		int ScanAtId(int iScanId);
		int Scan{get;}
		int ScanId{get;}
		double TimeAtScan(int iScan);
		int ScanAtTime(double timeSec);
		int ScanAtTimeNear(double timeSec, int scanFirst, int scanLast, int scanNear);
		double DurationScans(int iScan, int nScans);
		/// <summary>
		/// dDuration is passed by ref, so the method may hand back a changed duration alongside the
		/// scan it returns.
		/// </summary>
		int ScanAtDuration(ref double dDuration, int iScan, int nMaxScans);
	}
	/// <summary>
	/// Summary description for I Units Random.
	/// </summary>
	public interface IUnitConvert
	{
		/// <summary>
		/// </summary>
		/// <returns>returns string representation of the x unit.</returns>
		string UnitName{get;}
		/// <summary>
		/// </summary>
		/// <param name="real">value of the scalar real</param>
		void ConvertReal(ref double real);
		/// <summary>
		/// Both parts are converted in place through ref, so the caller's variables are
		/// overwritten.
		/// </summary>
		void ConvertComplex(ref double real, ref double imag);
	}

	public enum RefreshType
	{
		//! \brief Refresh data only
		Data,
		//! \brief Refresh annotation only
		Annot,
		//! \brief  Refresh the map portion only
		Map, 
		//! \brief Refresh marker portion only
		Marker
	}
	public enum TextBorderType
	{
		//! \brief Single Pixel width border
		FixedSingle, 
		//! \brief 3-D beared edge
		Fixed3D
	}
	public enum GraphDrawType
	{
		//! \brief Automatically determine drawing method based on FFT size
		Auto,
		//! \brief Each point is drawn as a dot
		Points,
		//! \brief Scan points are shown as connecting lines
		Lines,
		//! \brief Each scan point is represented as an limited height vertical bar
		Bars,
		//! \brief  each point is a vertical line representing the minimum and maximum range of a scan bin
		MinMax,
		//! \brief The graph is represented as a horizontal orientation waveform
		Steps,
		//! \brief The graph is drawn as lines that are activated at symbol locations.
		//!        Only the first symbol at a symbol location is drawn.  
		Rosenfell
	}

	public enum GridDrawType
	{
		//! \brief a border line only
		None, 
		//! \brief a dark gray line thru the grid
		Line, 
		//! \brief black dots (thin) alighned on the grid
		Dot, 
		//! \brief wide (4 pixels) gray ticks below the graph perimeter
		Tick, 
		//! \brief wide (4 pixels) gray ticks above and below the graph perimeter
		TickBoth,	// ticks above and below graph perimeter
	}

	public enum NumberType			// carat between numbers
	{
		//! \brief Uses the current Metric setting
		Metric, 
		//! \brief Time as HH:MM:SS ,,, ex 1.234e3s becomes 20:34;01 
		HMS, 
		//! \brief Add exponent after the number ,,, ex 1.234 e3 becomes 1.234e+003
		Number, 
	}
	public enum BarDrawType
	{
		//! \brief Each bar is a line
		Lines,
		//! \brief Each bar is a step
		Levels,
		//! \brief Each bar is a separated vertical bars
		Gaps
	}

	/// <summary>
	/// The numbers are explicit so reordering the members cannot change the value each one stands
	/// for.
	/// </summary>
	public enum YCoordType
	{
		Real					= 0, 
		Imaginary				= 1, 
		Magnitude				= 2, 
		LogMagnitude			= 3, 
		dB						= 4, 
		dBm						= 5, 
		Phase					= 6, 
		UnwrapPhase				= 7, 
		Vector					= 8, 
		Nichol					= 9, 
		Polar					= 10,
		ImagVsReal				= 11,
		IEyeDiagram				= 12,
		QEyeDiagram				= 13,
		TrellisDiagram			= 14,
		GroupDelay				= 15,
		/// <summary>
		/// dBAuto was placed at 16 after GroupDelay rather than beside the other dB kinds, keeping
		/// the earlier values unchanged.
		/// </summary>
		dBAuto					= 16
	}

	public enum BaseType
	{
		//! \brief Determine by YCoordType, except when ComplexSignal then it is Volts Squared
		Auto, 
		//! \brief Volts
		Volts, 
		//! \brief Volts Squared
		VoltsSquared, 
		//! \brief Watts
		Watts
	}
	public enum PeakType
	{
		//! \brief Auto setting.  \itPeak for magnitude data and \itRMS for power data.
		Auto,
		//! \brief The peak of the data is the maximum value 
		Peak,
		//! \brief The Peak of the data is calculated by the difference of the maximum minus the minimum value
		PeakToPeak,
		//! \brief The Peak of the data is the peak \itRMS. \see MovieDrawCtl::PeakRMS
		RMS,
		//! \brief Indicates none, the peak calculation is turned off
		None,
		//! \brief The Peak of the data is the root mean squared of the complex value or power.  
		mRMS
	}
	public enum YAxisType			// YAxisType
	{
		//! \brief Level is lowest to largest values
		Fixed, 
		//! \brief Levels are automatically set per scan via the data.
		Auto,
		//! \brief Overriding data outside of the perimeter cannot exceed the perimeter 
		Full,
		//! \brief Overriding data outside of the perimeter can be hidden
		AutoUp,
		//! \brief Auto set one time and become Fixed for all scans
		AutoOnce,
	}		// Y Axis Calibration

	public enum XAxisType			// X Axis
	{
		//! \brief Array starts at X = 0.0 and steps 1.0 to n points
		Fixed, 
		//! \brief Auto Scales the data's X range when redrawn
		Auto, 
		//! \brief Auto Scales X levels only when the scale is redrawn
		AutoDelta, 
	}

	public enum XCoordType
	{
		//! \brief A graph with linear rows and columns, ex. for 500MHz[9.0, 298.0]  y = x
		Linear,
		//! \brief A graph with log rows and linear columns, Ex. for 500MHz[9.0, 298.0]  y = log(x)
		Log	
	}

	
	/// <summary>
	/// Members are implicit, so MinusMkrN has the value N + 1, with Absolute at 0.
	/// </summary>
	public enum MkrRefType
	{
		//! \brief An absolute position of marker relative to the first point
		Absolute,
		//! \brief Relative difference with the first point, subsequent positions are always relative. 
		MinusMkr0,
		//! \brief Relative difference with the first point, subsequent positions are always relative. 
		MinusMkr1,
		//! \brief Relative difference with the first point, subsequent positions are always relative. 
		MinusMkr2,
		//! \brief Relative difference with the first point, subsequent positions are always relative. 
		MinusMkr3,
		//! \brief Relative difference with the first point, subsequent positions are always relative. 
		MinusMkr4,
		//! \brief Relative difference with the first point, subsequent positions are always relative. 
		MinusMkr5,
		//! \brief Relative difference with the first point, subsequent positions are always relative. 
		MinusMkr6,
		//! \brief Relative difference with the first point, subsequent positions are always relative. 
		MinusMkr7,
		//! \brief Relative difference with the first point, subsequent positions are always relative. 
		MinusMkr8,
		//! \brief Relative difference with the first point, subsequent positions are always relative. 
		MinusMkr9
	}
	public enum StateType
	{
		//! \brief Indicates in a idle state
		None, 
		//! \brief Indicates in Active state with a cross as the symbol
		Cross, 
		//! \brief Indicates in an Active state with a circle as the symbol
		Circle,			// Marker state is ACTIVE
	}
	
	public enum MkrMoveType
	{
		//! \brief Move to max peak
		Peak,
		//! \brief move to next lower magnitude
		Minimum,
		//! \brief move to next higher magnitude
		NextLargerPeak,
		//! \brief move to next lower magnitude peak
		NextSmallerPeak,
		//! \brief move to next higher magnitude peak
		NextLeftPeak,
		//! \brief move to next lower magnitude peak
		NextRightPeak
	}
	public enum ScaleLimitType
	{
		//! \brief neither X or Y  
		None, 
		//! \brief X only 
		XAxis, 
		//! \brief X only 
		XData, 
		//! \brief X and Y 
		Both
	}
	/// <summary>
	/// Flags: the values are single bits, so they can be combined with OR. Mkr is 16 and Grid is 8,
	/// so their bit order differs from the order they are listed in.
	/// </summary>
	[FlagsAttribute]
	public enum ReflectToObjectsType
	{
		//! \brief no effect,
		None		= 0,
		//! \brief annotation change
		Annotation	= 1,
		//! \brief data change
		Data		= 2,
		//! \brief draw change
		Draw		= 4,
		//! \brief marker change
		Mkr			= 16,
		//! \brief grid change
		Grid		= 8,
		//! \brief marker array
		Markers		= 32,
		//! \brief scale change
		Scale		= 64,
		//! \brief all
		All   = -1
	}
	public enum CodeOrderType
	{
		//! \brief code space
		Hadamard,
		//! \brief frequency space
		BitReverse
	}
	/// <summary>
	/// Off is 0, so it cannot be tested with a bitwise AND; compare for equality instead.
	/// </summary>
	[FlagsAttribute]
	public enum MapType
	{
		//! \brief No spectrogram shown
		Off, 
		//! \brief Displays colors on a black-edge x-bit x y-grid 
		Spectrogram =  1, 
	}
	public enum MapColorType
	{
		//! \brief Colors according to size. Small numbers are purple, medium numbers are blue, 
		//! larger numbers are yellow, white is the largest number 
		//! . \see MovieDrawCtl::MapDraw
		Color = 0, 
		//! \brief Colors according to size. Small numbers are black, medium numbers are dark gray,
		//! larger numbers are yellow, white is the largest number
		//! . \see MovieDrawCtl::MapDraw
		ReverseColor = 1, 
		//! \brief Colors according to size. Small numbers are dark gray, medium numbers are blue-gray,
		//! larger numbers are orange, yellow is the largest number
		//! . \see MovieDrawCtl::MapDraw
		Grey = 2, 
		/// <summary>reverse grey</summary>
		ReverseGrey = 3, 
		/// <summary>user</summary>
		User = 4
	}
	/// <summary>
	/// Every drawing stage uses the same DrawTraceEventArgs, so one handler method can serve
	/// several stages.
	/// </summary>
	public delegate void DrawBeforeBackgroundEventHandler(object sender, DrawTraceEventArgs e);
	public delegate void DrawBeforeDataEventHandler(object sender, DrawTraceEventArgs e);
	public delegate void DrawAfterBackgroundEventHandler(object sender, DrawTraceEventArgs e);
	public delegate void DrawAfterDataEventHandler(object sender, DrawTraceEventArgs e);
	public delegate void DrawAfterDataTraceEventHandler(object sender, DrawTraceEventArgs e);
	public delegate void DrawAfterMarkerEventHandler(object sender,DrawTraceEventArgs e);
	public delegate void DrawBeforeDataTraceEventHandler(object sender, DrawTraceEventArgs e);
	public delegate void DrawBeforeMarkerEventHandler(object sender, DrawTraceEventArgs e);
	public delegate void DrawCustomMarkerEventHandler(object sender, DrawTraceEventArgs e);
}
