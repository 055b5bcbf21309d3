/*
 * Sets up a DrawEngineCtl with a dark grid, lime traces and white markers, and installs a
 * VsaAnnotation. That annotation keeps its own X/Y visibility flags and turns the base ones off.
 * The private string helpers measure text and draw it only when it fits wholly inside the clip
 * rectangle and the annotation accepts the text mark. They rely on _graphics, _font and _brush
 * being assigned before they are called.
 */
namespace Agilent.SA.Graph.DrawEngine
{
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	
	/// <summary>
	/// Summary description for VsaDrawEngineCtl.
	/// </summary>
	public partial class VsaDrawEngineCtl : DrawEngineCtl
	{
		private System.ComponentModel.Container components = null;
		private System.Drawing.Graphics _graphics;
		private System.Drawing.Font _font;
		private System.Drawing.SolidBrush _brush;
		private bool _isPrinting;
		private bool _bTimeTop;

		public VsaDrawEngineCtl()
		{
			InitializeControl();
		}
		// Microsft Code for "Clean up any resources being used"
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
		}

		private void InitializeControl()
		{
			// The annotation is installed before the colors, so CAnnotation already returns a
			// VsaAnnotation once construction ends.
			SetCAnnotation(new VsaAnnotation(this));
			GridBackColor = System.Drawing.Color.Black;
			GridColor = System.Drawing.Color.Gray;
			GridBorderColor = System.Drawing.Color.Gray;
			GridXLineType = GridDrawType.Line;
			GridYLineType = GridDrawType.Line;
			BackColor = Color.Black;
			DrawColor = Color.Lime;
			// ForeColor follows DrawColor, so it is lime too.
			ForeColor = DrawColor;
			DrawLineWidth = 0.5F;
			MkrsLineWidth = 0.5F;

			// Only markers already in CMarkers at construction get the white color.
			for(int i = 0; i < CMarkers.Count; ++i)  
			{
				CMarkers[i].Color= Color.White;
			}
		}

		/// <summary>
		/// The value 999 is not a named TextType member and sits just below UserBase (1000).
		/// </summary>
		public static TextType TextType_YTopTime = (TextType)999;

		[Category("Objects"), Description("")]
		public new VsaAnnotation CAnnotation
		{
			get
			{
				// The as-cast yields null if the base annotation is not a VsaAnnotation, and then
				// AnnXVisible and AnnYVisible would throw.
				return base.CAnnotation as VsaAnnotation;
			}
		}

		[Category("Annotation"), Description("VSA-style X Annotation Visible")]
		public bool AnnXVisible
		{
			get
			{
				return CAnnotation.XVisible;
			}
			set
			{
				CAnnotation.XVisible = value;
			}
		}

		[Category("Annotation"), Description("VSA-style Y Annotation Visible")]
		public bool AnnYVisible
		{
			get
			{
				return CAnnotation.YVisible;
			}
			set
			{
				CAnnotation.YVisible = value;
			}
		}

		bool isYLog
		{
			get
			{
				// Only LogMagnitude counts here; the dB-style coordinates are covered by isYdB.
				return CScale.YCoordinate == YCoordType.LogMagnitude;
			}
		}
		bool isYdB 
		{
			get
			{
				switch(CScale.YCoordinate)
				{
					case YCoordType.dBm: 
					case YCoordType.dB :
					case YCoordType.Nichol :
					case YCoordType.dBAuto:
						return true;
					default:
						return false;
				}
			}
		}

		private bool DrawLeftString(string s, Point pt, Rectangle rcClip, TextType textType)
		{
			SizeF sizeF = _graphics.MeasureString(s, _font);
			// ToSize truncates the measured width, and the height comes from the font height
			// rather than the measurement.
			Size sizeUnit = sizeF.ToSize();
			Size textSize = new Size(sizeUnit.Width, _font.Height);
			Rectangle rcText = new Rectangle(pt, textSize);
			Rectangle rcInter = rcText;
			rcInter.Intersect(rcClip);
			// Any overhang fails the check. With a clip of (0,0,100,20) and text of width 20 at
			// (90,0), the intersection is 10 wide, so nothing is drawn and false is returned.
			if(rcText != rcInter)
				return false;
			// If the annotation refuses the mark, the string is skipped.
			if(!CAnnotation.TextMark(textType, rcText))
				return false;
			// Active text on screen is shown inverted: the brush color fills the box and the text
			// uses the annotation BackColor. The brush is restored afterward so later strings keep
			// their color.
			if(!_isPrinting && textType != TextType.None && textType == CAnnotation.TextActive)
			{
				_graphics.FillRectangle(_brush, rcText);
				Color colorTmp = _brush.Color;
				Color colorText = CAnnotation.BackColor;
				_brush.Color = colorText;
				PointF ptfText = pt;
				_graphics.DrawString(s, _font, _brush, ptfText);
				_brush.Color = colorTmp;
			}
			else
			{
				PointF ptfText = (PointF)pt;
				_graphics.DrawString(s, _font, _brush, ptfText);
			}
			return true;
		}

		private bool DrawRightString(string s, Point pt, Rectangle rcClip, TextType textType)
		{
			SizeF sizeF = _graphics.MeasureString(s, _font);
			Size sizeUnit = sizeF.ToSize();
			// This right-aligns the text. For pt.X = 200 and a width of 50, the text starts at 150
			// and ends at 200.
			pt.X -= sizeUnit.Width;
			// Then left justify at this point
			return DrawLeftString(s, pt, rcClip, textType);
		}

		string YCoordinateName
		{
			get
			{
				switch(CScale.YCoordinate)
				{
					case YCoordType.Imaginary: return "Imag";
					case YCoordType.Magnitude: return "LinMag";
					case YCoordType.LogMagnitude: 
					case YCoordType.dBm: 
					case YCoordType.dB : 
					case YCoordType.Nichol : 
					case YCoordType.dBAuto : return "LogMag";
					case YCoordType.Phase: return "Wr Phs";
					case YCoordType.UnwrapPhase: return "Un Phs";
					case YCoordType.Vector: 
					case YCoordType.ImagVsReal:
					case YCoordType.Polar: 
						// Vector, ImagVsReal and Polar are labelled "Const" when only symbols are
						// drawn, otherwise "I-Q".
						if(CDraw.IsOnlySymbols)
							return "Const";
						return "I-Q";
					case YCoordType.IEyeDiagram: return "I-Eye";
					case YCoordType.QEyeDiagram: return "Q-Eye";
					case YCoordType.TrellisDiagram: return "Trellis";
					case YCoordType.GroupDelay : return "Delay";
					default : return "Real";
				}
			}
		}
	}
	public class VsaAnnotation : Annotation
	{
		VsaDrawEngineCtl _trcCtl;
		bool _xVisible;
		bool _yVisible;

		protected internal VsaAnnotation(VsaDrawEngineCtl trcCtl) : base(trcCtl)
		{
			_trcCtl = trcCtl;
			_xVisible = true;
			_yVisible = true;
			// The base flags are cleared, while these shadowing properties start true and hold the
			// VSA-style visibility.
			base.XVisible = false;
			base.YVisible = false;
		}
		public bool YVisible
		{
			get
			{
				return _yVisible;
			}
			set
			{
				// The control is invalidated only when the value actually changes.
				if(_yVisible != value) 
				{
					_yVisible = value;
					_trcCtl.InvalidateControl();
				}
			}
		}
		public bool XVisible
		{
			get
			{
				return _xVisible;
			}
			set
			{
				if(_xVisible != value) 
				{
					_xVisible = value;
					_trcCtl.InvalidateControl();
				}
			}
		}
	}
}
