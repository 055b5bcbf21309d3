/*
 * Fixes the byte layout of the native plot record and the records it points to, so the wrapper
 * classes can read and write engine memory through typed pointers. Scale, Markers and the other
 * wrappers cast DrawEngineCtl.Trace to TraceStruct*, change fields in place and then invalidate
 * the control. Flags such as m_dataUpdate, m_annDefaultUpdate and bTlChged are raised alongside
 * those writes. Fields declared at one offset are one storage location, so writing any of them
 * changes all of them. Array addresses are held as 32-bit ints and turned back into pointers by
 * the properties at the end of TraceStruct.
 */
using System.Runtime.InteropServices;

namespace Agilent.SA.Graph.DrawEngine
{
	/// <summary>
	/// The native record of one plot. Offsets 0..1411 are the slots that the engine reads through raw
	/// offsets; names that the code shows to be the same datum share an offset. Fields that only the
	/// named code uses follow from 1416. Pointers are kept in 4-byte slots: all engine memory comes
	/// from the low arena (Module1.malloc), so addresses fit.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 1936)]
	internal unsafe struct TraceStruct
	{
		[FieldOffset(0)] internal byte isMouseEnable; // wheel moves markers (OnMouseWheel)
		[FieldOffset(1)] internal byte isKeyEnable; // keys move markers (OnKeyDown)
		[FieldOffset(8)] internal int hMutex;
		[FieldOffset(12)] internal int cntl; // index of the control in DrawEngineCtl.s_myTraceCtls
		[FieldOffset(16)] internal int hFont;
		[FieldOffset(24)] internal double fontScale;
		[FieldOffset(44)] internal int pageWidth;
		[FieldOffset(48)] internal int pageHeight;
		[FieldOffset(52)] internal int hwnd;
		/// <summary>
		/// PAINTSTATE spans 56..79, so hdcPlot is the same int as ps.hdc. hdcQuery at 64 lies in
		/// the unnamed bytes 8..11 of ps, and hOldFont at 72 lies in its bytes 16..19; changing
		/// PAINTSTATE's size or field order would move these overlaps.
		/// </summary>
		[FieldOffset(56)] internal PAINTSTATE ps; // ps.hdc is the plot DC (hdcPlot)
		[FieldOffset(56)] internal int hdcPlot;
		[FieldOffset(64)] internal int hdcQuery;
		[FieldOffset(72)] internal int hOldFont;
		[FieldOffset(80)] internal RECTLTRB graphExtRect; // client rectangle
		[FieldOffset(96)] internal short debugMask;
		[FieldOffset(108)] internal int pCordFlags;
		[FieldOffset(112)] internal int tType; // X coordinate type (XCoordType)
		[FieldOffset(116)] internal int xStyle; // X axis style (XAxisType)
		[FieldOffset(120)] internal double maxXDecades;
		/// <summary>
		/// YCORD is three ints in declaration order covering 128..139. displayFormat, cordinates
		/// and coordAct are all the same int as yCord.cordTyp, so the write in Scale.YCoordinate
		/// shows up through each of them.
		/// </summary>
		[FieldOffset(128)] internal YCORD yCord; // Y coordinate type (YCoordType)
		[FieldOffset(128)] internal int displayFormat;
		[FieldOffset(128)] internal int cordinates;
		[FieldOffset(128)] internal int coordAct;
		/// <summary>
		/// The three floats at 184 are one value under three names.
		/// </summary>
		[FieldOffset(184)] internal float fDisplayDivisions;
		[FieldOffset(184)] internal float isignTBP;
		[FieldOffset(184)] internal float hardXincrement;
		[FieldOffset(188)] internal byte unitFlag;
		[FieldOffset(189)] internal bool unPhsRefCount; // points alternate in pairs
		[FieldOffset(208)] internal int borderStyle;
		[FieldOffset(216)] internal byte bVisible;
		[FieldOffset(220)] internal int xLineType;
		[FieldOffset(224)] internal int xDivMode;
		[FieldOffset(228)] internal short xTicks;
		[FieldOffset(232)] internal float xPerDiv;
		[FieldOffset(236)] internal int yLineType;
		[FieldOffset(240)] internal int yDivMode;
		[FieldOffset(244)] internal short yTicks;
		[FieldOffset(248)] internal float yPerDiv;
		[FieldOffset(296)] internal int gridXMin;
		[FieldOffset(308)] internal int gridXMax;
		[FieldOffset(324)] internal int gridYMin; // pixel row of the lowest Y value
		[FieldOffset(336)] internal int gridYMax; // pixel row of the highest Y value
		/// <summary>
		/// DATARECT's order is left, right, top, bottom, so the four graphMkr offsets alias its
		/// sides: XminOffset is left, XmaxOffset right, YmaxOffset top and YminOffset bottom.
		/// </summary>
		[FieldOffset(348)] internal DATARECT dataRect; // clip rectangle of the data (top is the larger row)
		[FieldOffset(348)] internal int graphMkrXminOffset;
		[FieldOffset(352)] internal int graphMkrXmaxOffset;
		[FieldOffset(356)] internal int graphMkrYmaxOffset;
		[FieldOffset(360)] internal int graphMkrYminOffset;
		[FieldOffset(464)] internal int yStyle; // Y axis style (YAxisType)
		[FieldOffset(472)] internal double yMax;
		[FieldOffset(480)] internal double yMin;
		[FieldOffset(512)] internal double xScaleMin;
		[FieldOffset(520)] internal double xScaleMax;
		[FieldOffset(528)] internal double yScaleMin;
		[FieldOffset(536)] internal double yScaleMax;
		[FieldOffset(568)] internal bool xLog;
		[FieldOffset(712)] internal int symStateShape;
		[FieldOffset(716)] internal float symStateSize;
		[FieldOffset(720)] internal int symPilotShape;
		[FieldOffset(724)] internal float symPilotSize;
		/// <summary>
		/// numMarkers and numMarkerChannels are one int. Markers.Count writes numMarkers and
		/// Marker.Prop bounds its index with numMarkerChannels. Shrinking Count from 4 to 2
		/// therefore makes Prop return null for markers 2 and 3, which fall back to Visible false,
		/// Shape Auto and IsOnDataPoint true.
		/// </summary>
		[FieldOffset(748)] internal int numMarkers;
		[FieldOffset(748)] internal int numMarkerChannels;
		/// <summary>
		/// MARKERS holds the array address as a 32-bit int. Markers.Count stores (int)arr here
		/// before updating numMarkers, and the mkr property reads it back by zero-extending through
		/// uint, which gives the same address only while it is below 4 GB, as the arena rule above
		/// requires.
		/// </summary>
		[FieldOffset(752)] internal MARKERS markersStruct; // markersStruct.mkrArr: MarkerProp array
		/// <summary>
		/// iActiveMkr and activeMarker share this short. Markers.Count pulls it down to value - 1,
		/// or to 0 when no markers remain, and KeyDown treats any out-of-range value as 0.
		/// </summary>
		[FieldOffset(758)] internal short iActiveMkr;
		[FieldOffset(758)] internal short activeMarker;
		[FieldOffset(764)] internal int numDataTraces;
		[FieldOffset(764)] internal int m_dataTraceCount;
		/// <summary>
		/// Address of numDataTraces consecutive DataTrace records, stepped 160 bytes apart because
		/// DataTrace declares Size = 160.
		/// </summary>
		[FieldOffset(768)] internal int m_dataTraces; // DataTrace array
		[FieldOffset(800)] internal int pCurTrace;
		[FieldOffset(804)] internal int iCurTrace;
		[FieldOffset(824)] internal short projectorXIndex;
		[FieldOffset(824)] internal short minLimitStdAuto;
		[FieldOffset(824)] internal short viewXinSymbol;
		[FieldOffset(826)] internal short projectorYIndex;
		[FieldOffset(848)] internal int iTimeCoupleReal;
		[FieldOffset(859)] internal byte mapRefresh;
		[FieldOffset(860)] internal byte bDataChged;
		[FieldOffset(861)] internal byte mkrRefresh;
		[FieldOffset(865)] internal byte bChanged;
		[FieldOffset(866)] internal bool doPrint;
		[FieldOffset(876)] internal int drawMode;
		[FieldOffset(880)] internal int barType;
		[FieldOffset(896)] internal int drawLimit;
		[FieldOffset(908)] internal byte fMarkerTimeDomainFocus;
		[FieldOffset(912)] internal RECTLTRB boxBound;
		[FieldOffset(928)] internal byte bBoxVisible;
		[FieldOffset(1020)] internal int linecolorMut;
		[FieldOffset(1020)] internal int symbolMode;
		[FieldOffset(1034)] internal short mapColorCount;
		[FieldOffset(1081)] internal byte mapColorChanged;
		[FieldOffset(1157)] internal byte bTimerRefresh;
		[FieldOffset(1228)] internal int backColor;
		[FieldOffset(1232)] internal int foreColor;
		[FieldOffset(1404)] internal int xUnit; // BSTR
		[FieldOffset(1408)] internal int yUnit; // BSTR
		[FieldOffset(1416)] internal int AvgLineWidth;
		[FieldOffset(1420)] internal int DataSelectCount;
		[FieldOffset(1424)] internal int DataSelectStartBin;
		[FieldOffset(1428)] internal int avgColor;
		[FieldOffset(1432)] internal byte bBarBitRev;
		[FieldOffset(1433)] internal byte bMinMaxConnect;
		[FieldOffset(1434)] internal byte bSymbolsOnly;
		/// <summary>
		/// Set to 1 by Scale.XCoordinate whenever the X coordinate type actually changes; an
		/// unchanged value leaves it alone.
		/// </summary>
		[FieldOffset(1435)] internal byte bTlChged;
		[FieldOffset(1436)] internal int barBitRevMsb;
		[FieldOffset(1440)] internal int bkColor;
		[FieldOffset(1444)] internal int boxColor;
		[FieldOffset(1448)] internal int boxLineWidth;
		[FieldOffset(1452)] internal int boxType;
		[FieldOffset(1456)] internal int currentTextType;
		[FieldOffset(1460)] internal int dispTimeOffset;
		[FieldOffset(1464)] internal int visiblePts;
		[FieldOffset(1468)] internal int dynTimePts;
		[FieldOffset(1472)] internal int eyeStart;
		[FieldOffset(1476)] internal int eyeWidth;
		[FieldOffset(1480)] internal double fAmplScale10div;
		[FieldOffset(1488)] internal double fAmplScaleBottom;
		[FieldOffset(1496)] internal byte fTimeDomainDataSelectionConstrainALLtrace;
		[FieldOffset(1500)] internal int gridColor;
		[FieldOffset(1504)] internal int gridLineWidth;
		/// <summary>
		/// Raised by changes to the Y coordinate, the axis titles and the unit names, all of which
		/// appear in the default annotation.
		/// </summary>
		[FieldOffset(1508)] internal bool m_annDefaultUpdate;
		[FieldOffset(1512)] internal int m_annXColor;
		[FieldOffset(1516)] internal int m_annYColor;
		[FieldOffset(1520)] internal byte m_annXYIsForeColor;
		[FieldOffset(1522)] internal short m_barBase;
		[FieldOffset(1524)] internal int m_barCount;
		[FieldOffset(1528)] internal CodeOrderType m_codeOrder;
		/// <summary>
		/// Raised when XStyle or YCoordinate changes; setting either to its current value leaves it
		/// untouched.
		/// </summary>
		[FieldOffset(1532)] internal bool m_dataUpdate;
		[FieldOffset(1533)] internal byte m_drawOnDataSet;
		[FieldOffset(1534)] internal bool m_gapsTraceUpdate;
		[FieldOffset(1536)] internal short m_pointsPerSymbol;
		[FieldOffset(1538)] internal short m_xpointsPerSymbol;
		[FieldOffset(1540)] internal byte m_power;
		[FieldOffset(1544)] internal double m_segDelta;
		[FieldOffset(1552)] internal double m_segFirst;
		[FieldOffset(1560)] internal TextType m_textActive;
		[FieldOffset(1564)] internal byte m_trcLineTopAuto;
		[FieldOffset(1565)] internal byte m_xblank;
		[FieldOffset(1568)] internal double m_xblankMax;
		[FieldOffset(1576)] internal double m_xblankMin;
		[FieldOffset(1584)] internal byte m_zoomed;
		[FieldOffset(1586)] internal short mapBarGradEnhance;
		[FieldOffset(1592)] internal double mapBarGradThreshold;
		[FieldOffset(1600)] internal byte mapClear;
		[FieldOffset(1604)] internal int mapColorType;
		[FieldOffset(1608)] internal int mapFScan;
		[FieldOffset(1612)] internal byte mapFScanFixed;
		[FieldOffset(1616)] internal double mapHFixed;
		[FieldOffset(1624)] internal byte mapHFixedOn;
		[FieldOffset(1628)] internal int mapMkrColor;
		[FieldOffset(1632)] internal byte mapResampleBad;
		[FieldOffset(1636)] internal int mapScanColor;
		[FieldOffset(1640)] internal byte mapScanSelect;
		[FieldOffset(1644)] internal int mapSScan;
		[FieldOffset(1648)] internal int mapType;
		[FieldOffset(1652)] internal int maxRowsAvail;
		[FieldOffset(1656)] internal int numDisplayRowsErased;
		[FieldOffset(1664)] internal double phaseCenter;
		[FieldOffset(1672)] internal int pointType;
		[FieldOffset(1676)] internal bool powerData;
		[FieldOffset(1680)] internal int shapeSize;
		[FieldOffset(1684)] internal short shapeType;
		[FieldOffset(1688)] internal int spectrogram;
		[FieldOffset(1692)] internal int symStateExtent;
		[FieldOffset(1696)] internal byte unPhaseData;
		[FieldOffset(1700)] internal LISTVIEW lv;
		/// <summary>
		/// PERIM is an int followed by four doubles. Default alignment pads the int to 8 bytes, so
		/// PERIM is 40 bytes and Perim spans 1704..1743, ending where m_Ximage starts.
		/// </summary>
		[FieldOffset(1704)] internal PERIM Perim;
		[FieldOffset(1744)] internal XIMAGE m_Ximage;
		/// <summary>
		/// The two ANNSTATE slots sit 8 bytes apart, so ANNSTATE must stay no larger than 8 bytes
		/// or m_Xann would run into m_Yann.
		/// </summary>
		[FieldOffset(1784)] internal ANNSTATE m_Xann;
		[FieldOffset(1792)] internal ANNSTATE m_Yann;
		/// <summary>
		/// GAP's three doubles take 1800..1823, so textPtr at 1824 follows without overlap.
		/// </summary>
		[FieldOffset(1800)] internal GAP m_gap;
		/// <summary>
		/// Unlike the 4-byte pointer slots, the text list pointer is kept in 8 bytes and the text
		/// property casts it directly, so it keeps a full address.
		/// </summary>
		[FieldOffset(1824)] internal long textPtr;
		/// <summary>
		/// Markers.LineWidth stores tenths using Math.Round, whose default rounds halves to even:
		/// 1.25 becomes 12 and reads back as 1.2.
		/// </summary>
		[FieldOffset(1832)] internal int mkrLineWidth;
		[FieldOffset(1836)] internal byte isAnnotVisible;
		[FieldOffset(1837)] internal byte isCustom;
		[FieldOffset(1840)] internal int graphType;
		[FieldOffset(1844)] internal int lineWidth;
		[FieldOffset(1848)] internal int symType;
		[FieldOffset(1852)] internal int pColors;
		[FieldOffset(1856)] internal int nColors;
		[FieldOffset(1860)] internal int pAltColors;
		[FieldOffset(1864)] internal int nAltColors;
		[FieldOffset(1868)] internal int symColor;
		[FieldOffset(1872)] internal int pMkrColors;
		[FieldOffset(1876)] internal int nMkrColors;
		/// <summary>
		/// xTitle, yTitle, xUnit and yUnit hold BSTR pointers that Annotation and Data read and
		/// replace only through Module1.BstrSlotGet and BstrSlotSet on the slot's address.
		/// </summary>
		[FieldOffset(1880)] internal int xTitle;
		[FieldOffset(1884)] internal int yTitle;
		[FieldOffset(1888)] internal int pGridText;
		[FieldOffset(1892)] internal int nGridText;
		[FieldOffset(1896)] internal int pBarColors;
		[FieldOffset(1900)] internal int nBarColors;
		[FieldOffset(1904)] internal int pSegColors;
		[FieldOffset(1908)] internal int nSegColors;
		[FieldOffset(1912)] internal double xDataMin;
		[FieldOffset(1920)] internal double xDataMax;
		/// <summary>
		/// mkr and pMarker are the same view of markersStruct.mkrArr. Indexing it steps 256 bytes
		/// per marker because MarkerProp declares Size = 256.
		/// </summary>
		internal MarkerProp* mkr { get { return (MarkerProp*)(uint)markersStruct.mkrArr; } }
		internal MarkerProp* pMarker { get { return (MarkerProp*)(uint)markersStruct.mkrArr; } }
		internal TEXT_BLOCK* text { get { return (TEXT_BLOCK*)textPtr; } set { textPtr = (long)value; } }
	}

	/// <summary>One data trace (160 bytes). +36 holds the data as doubles (Y or real, then imaginary), +44 the converted (x, y) points.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 160)]
	internal unsafe struct DataTrace
	{
		[FieldOffset(0)] internal int NumberOfPoints;
		[FieldOffset(4)] internal int firstPoint;
		[FieldOffset(8)] internal int lastPoint;
		[FieldOffset(12)] internal int iBinStart;
		[FieldOffset(16)] internal byte isRealImagScaler;
		[FieldOffset(17)] internal byte m_min_max_data;
		[FieldOffset(18)] internal bool isTime;
		[FieldOffset(19)] internal bool unPhsRefCount;
		[FieldOffset(20)] internal int iBinCount;
		/// <summary>
		/// Four names for one int at offset 24.
		/// </summary>
		[FieldOffset(24)] internal int DataPoints;
		[FieldOffset(24)] internal int YvalSize;
		[FieldOffset(24)] internal int procInx;
		[FieldOffset(24)] internal int markerIndminus1000;
		[FieldOffset(28)] internal byte isComplex;
		[FieldOffset(29)] internal byte isX;
		[FieldOffset(30)] internal byte m_xScaled;
		[FieldOffset(31)] internal byte m_plotThisTraceInSweepAutoRange;
		[FieldOffset(32)] internal int m_segCount;
		[FieldOffset(36)] internal int pData;
		[FieldOffset(40)] internal int nAlloc;
		[FieldOffset(44)] internal int pPoints;
		/// <summary>
		/// m_xFirst/pXStart and m_xDelta/pXDelta are two names each for the same doubles.
		/// </summary>
		[FieldOffset(48)] internal double m_xFirst;
		[FieldOffset(48)] internal double pXStart;
		[FieldOffset(56)] internal double m_xDelta;
		[FieldOffset(56)] internal double pXDelta;
		[FieldOffset(64)] internal int m_alternateSweepPlotTraceTop;
		[FieldOffset(68)] internal int m_alternateSweepPlotTraceBottom;
		[FieldOffset(72)] internal int m_multiGraphPlotTraceTop;
		[FieldOffset(76)] internal int m_multiGraphPlotTraceBottom;
		[FieldOffset(80)] internal int m_coordinateMask;
		/// <summary>
		/// Named fields end at 88. The declared Size of 160 keeps the array stride even though
		/// bytes 88..159 have no names here.
		/// </summary>
		[FieldOffset(84)] internal int pX;
	}

	/// <summary>One marker (256 bytes); five saved screen areas from +136.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 256)]
	internal unsafe struct MarkerProp
	{
		/// <summary>
		/// Marker.Shape reads and writes this as MkrShapeType.
		/// </summary>
		[FieldOffset(0)] internal int style;
		[FieldOffset(4)] internal int bits;
		/// <summary>
		/// iTrace and iDataIndex are one int.
		/// </summary>
		[FieldOffset(8)] internal int iTrace;
		[FieldOffset(8)] internal int iDataIndex;
		[FieldOffset(12)] internal int markerPosition;
		/// <summary>
		/// Nonzero means visible, and Marker.Visible writes 0 or 1. Tab in Markers.KeyDown skips
		/// markers whose value is 0; if no marker is visible, iActiveMkr stays as it was.
		/// </summary>
		[FieldOffset(16)] internal int active;
		[FieldOffset(20)] internal int mkrPeak;
		[FieldOffset(24)] internal int mkrCoupled;
		[FieldOffset(28)] internal int mkrPosDefault;
		[FieldOffset(32)] internal int mkrXstyle;
		[FieldOffset(36)] internal int oldPosition;
		[FieldOffset(40)] internal int interiorHeight;
		[FieldOffset(44)] internal short xLogWide;
		[FieldOffset(46)] internal short yLogHigh;
		[FieldOffset(48)] internal short oldXLog;
		[FieldOffset(50)] internal short oldYLog;
		[FieldOffset(52)] internal byte bDrawn;
		[FieldOffset(53)] internal byte bMkrXPosNotSet;
		[FieldOffset(54)] internal byte displayMkr;
		[FieldOffset(55)] internal byte drawAllMkrs;
		[FieldOffset(56)] internal byte posChanged;
		[FieldOffset(57)] internal byte reserved0;
		/// <summary>
		/// Marker.IsOnDataPoint reads any nonzero value as true and writes 0 or 1.
		/// </summary>
		[FieldOffset(58)] internal byte isOnDataPoint;
		/// <summary>
		/// A COLORREF built by Markers.ColorRef with red in the low byte: RGB (255, 128, 0) becomes
		/// 0x0080FF.
		/// </summary>
		[FieldOffset(60)] internal int color;
		[FieldOffset(64)] internal double mkrPosX;
		[FieldOffset(72)] internal double mkrSegmentPos;
		[FieldOffset(80)] internal double mkrYzeroAverage;
		[FieldOffset(88)] internal double scanTimeAtMkr;
		[FieldOffset(96)] internal double xyPosX;
		[FieldOffset(104)] internal double xySegPos;
		[FieldOffset(112)] internal int text;
		/// <summary>
		/// The five ImageProp records are 24 bytes each at 136, 160, 184, 208 and 232, so together
		/// they fill the record exactly to its 256 bytes.
		/// </summary>
		[FieldOffset(136)] internal ImageProp imgMarker;
		[FieldOffset(160)] internal ImageProp imgVertical;
		[FieldOffset(184)] internal ImageProp imgHoriz;
		[FieldOffset(208)] internal ImageProp imgTag;
		[FieldOffset(232)] internal ImageProp imgText;
	}

	/// <summary>A saved screen area under a marker: x, y, valid, width, height, bitmap handle.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	internal struct ImageProp
	{
		[FieldOffset(0)] internal int x;
		[FieldOffset(4)] internal int y;
		[FieldOffset(8)] internal int valid;
		[FieldOffset(12)] internal int width;
		[FieldOffset(16)] internal int height;
		[FieldOffset(20)] internal int hBitmap;
	}

	/// <summary>A drawn text and its rectangle, for hit tests.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 32)]
	internal unsafe struct TEXT_BLOCK
	{
		/// <summary>
		/// next is a full pointer, so the type field starts at 8 to leave room for an 8-byte
		/// address. textType and m_type are the same int.
		/// </summary>
		[FieldOffset(0)] internal TEXT_BLOCK* next;
		[FieldOffset(8)] internal int textType;
		[FieldOffset(8)] internal TextType m_type;
		/// <summary>
		/// The sides are shorts, so a hit-test rectangle must fit in -32768..32767.
		/// </summary>
		[FieldOffset(12)] internal short left;
		[FieldOffset(14)] internal short right;
		[FieldOffset(16)] internal short top;
		[FieldOffset(18)] internal short bottom;
		[FieldOffset(20)] internal int m_textX;
		[FieldOffset(24)] internal int m_textY;
	}

	/// <summary>Per-draw state of the step and bar drawing.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 96)]
	internal struct DRAW_INFO
	{
		[FieldOffset(4)] internal int penWidth;
		[FieldOffset(16)] internal int lastX;
		[FieldOffset(24)] internal int stride;
		[FieldOffset(28)] internal int stepGap;
		[FieldOffset(84)] internal int penColor;
		[FieldOffset(92)] internal int hRgn;
	}

	internal struct point { internal double x; internal double y; }
	/// <summary>
	/// MYRECT and DATARECT order their sides left, right, top, bottom, while RECTLTRB uses left,
	/// top, right, bottom. Field order is memory order, so each must match how its slot is read.
	/// </summary>
	internal struct MYRECT { internal int left; internal int right; internal int top; internal int bottom; }
	internal struct RECTLTRB { internal int left; internal int top; internal int right; internal int bottom; }
	internal struct DATARECT { internal int left; internal int right; internal int top; internal int bottom; }
	/// <summary>Paint state at TraceStruct+56: DC, saved pen, text position and height.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	internal struct PAINTSTATE
	{
		[FieldOffset(0)] internal int hdc;
		[FieldOffset(4)] internal int hOldPen;
		[FieldOffset(12)] internal short x;
		[FieldOffset(14)] internal short y;
		[FieldOffset(20)] internal short textHeight;
	}
	/// <summary>
	/// cordTyp comes first so that it lands on TraceStruct offset 128.
	/// </summary>
	internal struct YCORD { internal int cordTyp; internal int unit; internal int baseType; }
	internal struct MARKERS { internal int mkrArr; }
	internal struct LISTVIEW { internal int specItemSel; }
	/// <summary>A perimeter: four sides and their unit (PerimeterUnit).</summary>
	internal struct PERIM { internal int unit; internal double left; internal double top; internal double right; internal double bottom; }
	internal struct XIMAGE { internal PERIM m_perim; }
	internal struct ANNSTATE { internal NumberType m_numType; internal byte m_visible; }
	internal struct GAP { internal double m_pos; internal double m_width; internal double m_offset; }
	internal struct XCordStruct { internal int cordTyp; }
	internal struct CSimpleLock { internal System.IntPtr hMutex; }
}
