/*
 * A Windows Forms control that builds up a page of text lines and paints them. PrintLine and
 * SetLineTextAtId stamp each TextItem with the current row/column cursor, colours, border flag and
 * text ratio, then move the cursor on. Lookups find an item by id, by list index or by pixel
 * position. All item data and the cursor are guarded by m_drawMutex, which is also exposed as
 * DrawMutex. Painting, both in OnPaint and in Redraw, goes through the five-argument DrawTo. Clear
 * starts a new page and resets ids, cursor and ratio.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

namespace Agilent.SA.Graph.DrawEngine
{
	public partial class TextTable : System.Windows.Forms.UserControl
	{
		#region Component Designer generated code
        private System.ComponentModel.Container components = null;
        #endregion

        #region Members
        /// <summary>
        /// Guards m_textList, the cursor and the id counter; a .NET Mutex can be re-entered by the
        /// thread that owns it.
        /// </summary>
        private Mutex m_drawMutex;
		private Rectangle m_rcTable;
		private int m_id;
		private int m_page;
        private Size m_szChar;
        private TextBorderType m_borderStyle;
      
        private Bitmap			m_bitmap;
        private Graphics	    m_graBitmap;
		private ArrayList		m_textList;

		private int				m_row;
		private int				m_column;
		/// <summary>
		/// Line height multiplier stamped on new items; the TextRatio setter never lets it go below
		/// 1.0.
		/// </summary>
		private double			m_textRatio;
		private bool			m_isInvertColors;
		private bool			m_isTextBorder;
		private Color			m_tblBackColor;
		private Color			m_tblForeColor;

	    /// <summary>
	    /// Together with m_selScaleFont, this caches the font built by SelectFont, so it is rebuilt
	    /// only when the scale changes.
	    /// </summary>
	    private double			m_sclFont;
		private double			m_selScaleFont;
		private Font			m_selFont;
        static int               s_BorderWidth = 2;
		#endregion

		#region Constructor
        public TextTable()
        {
            InitializeControl();
        }
		#endregion

		#region Disposal
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Designer Code
		private void InitializeComponent()
		{
		}
		#endregion

		#region Initialization
        private void InitializeControl()
		{
			Color textBackColor = Color.DarkBlue;
			this.BackColor = textBackColor;
			Color textForeColor = Color.White;
			this.ForeColor = textForeColor;
			m_id = 0;
			m_page = 0;
			m_sclFont = 1.0;
			m_borderStyle = TextBorderType.Fixed3D;
			m_bitmap = null;
			m_graBitmap = null;
			m_column = 0;
			m_row = 0;
			m_textRatio = 1.0;
			m_isInvertColors = false;
			m_isTextBorder = false;
			m_drawMutex = new Mutex();
			textBackColor = this.BackColor;
			m_tblBackColor = textBackColor;
			textForeColor = this.ForeColor;
			m_tblForeColor = textForeColor;

			m_textList = new ArrayList();
			// ResizeRedraw repaints on every resize, and AllPaintingInWmPaint folds background
			// erasing into the paint pass, which the empty OnPaintBackground relies on.
			this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint , true);
			this.UpdateStyles();
		}
		#endregion

        #region Internal Methods
        /// <summary>
        /// Copies the current cursor and table settings into the item; items keep these values even
        /// if the settings change later.
        /// </summary>
        private void SetTextInfo(TextItem tx)
        {
            Point point = new Point(m_column, m_row);
            tx.pt = point;
            // With inversion on, the table's back and fore colours are swapped for this item only.
            if (m_isInvertColors)
            {
                tx.backColor = m_tblForeColor;
                tx.foreColor = m_tblBackColor;
            }
            else
            {
                tx.backColor = m_tblBackColor;
                tx.foreColor = m_tblForeColor;
            }
            tx.isBorder = m_isTextBorder;
            tx.textRatio = m_textRatio;
        }

        /// <summary>
        /// Builds a pixel-sized font from the control's point size: points/72 gives inches, times
        /// DpiY gives pixels, times scaleFont. For example, 9 pt at 96 dpi and scale 1.0 gives
        /// 0.125*96 = 12 px.
        /// </summary>
        private void SelectFont(Graphics g, double scaleFont)
        {
			Font temp = m_selFont;
            if (temp == null || scaleFont != m_selScaleFont)
            {
				// Disposes the old cached font before replacing it, so no GDI font object is left
				// behind.
				if (temp != null)
					temp.Dispose();
				double pointSize = (this.Font.SizeInPoints / 72.0);
                m_selFont = new Font(this.Font.Name, (float)((float)g.DpiY * pointSize *
                    scaleFont), this.Font.Style, GraphicsUnit.Pixel);
                m_selScaleFont = scaleFont;
            }
        }

        private void ReleaseFont()
        {
			Font temp = m_selFont;
			if (temp != null)
				temp.Dispose();
            m_selFont = null;
        }

		/// <summary>
		/// Maps the stored table colours to the control's current BackColor and ForeColor; any
		/// other colour is left unchanged.
		/// </summary>
		private void PrinterColor(ref Color lColor)
		{
			if (	lColor == m_tblBackColor ) 
			{
				lColor = this.BackColor;
			}
			else if ( lColor == m_tblForeColor )
			{
                lColor = this.ForeColor;
			}
		}

        #region Library support
        /// <summary>
        /// Public entry point that passes false as the last flag, whereas OnPaint and Redraw pass
        /// true.
        /// </summary>
        public void DrawTo(Graphics graphics, Rectangle scaleBounds,
              double scaleFont, bool printing)
        {
            DrawTo(graphics, scaleBounds, scaleFont, printing, false);
        }
        private void BitmapFree()
        {
			Graphics tG = m_graBitmap;
			if (tG != null)
				tG.Dispose();
            m_graBitmap = null;
			Bitmap tB = m_bitmap;
			if (tB != null)
				tB.Dispose();
            m_bitmap = null;
        }

        private bool BitmapChanged(Rectangle rcDraw)
        {
			Bitmap tB = m_bitmap;
            return tB == null || tB.Size.Width != rcDraw.Width 
				|| tB.Size.Height != rcDraw.Height;
        }


        /// <summary>
        /// Frees any previous bitmap first; the new one matches rcDraw's size and takes its
        /// resolution from g.
        /// </summary>
        private void BitmapCreate(Graphics g, Rectangle rcDraw)
        {
            BitmapFree();
            m_bitmap = new Bitmap(rcDraw.Width, rcDraw.Height, g);
            m_graBitmap = Graphics.FromImage(m_bitmap);
        }

        /// <summary>
        /// Copies the off-screen bitmap onto g at the origin without scaling; it does nothing if no
        /// bitmap exists.
        /// </summary>
        private void BitmapRelease(Graphics g)
        {
			Bitmap tB = m_bitmap;
            if (tB != null)
                g.DrawImageUnscaled(tB, 0, 0);
        }
		/// <summary>
		/// Clears the process-wide CheckForIllegalCrossThreadCalls flag while reading Handle, so
		/// Redraw can be called from a non-UI thread. It restores the saved value afterwards. The
		/// critical region marks the window during which every control's cross-thread check is off.
		/// </summary>
		private IntPtr GetHandle()
		{
			IntPtr hWnd;
			Thread.BeginCriticalRegion();
			bool save = Control.CheckForIllegalCrossThreadCalls;
			Control.CheckForIllegalCrossThreadCalls = false;
			hWnd = this.Handle;
			Control.CheckForIllegalCrossThreadCalls = save;
			Thread.EndCriticalRegion();
			return hWnd;			
		}
        #endregion
        #endregion

        #region Public methods
        /// <summary>
        /// Returns (0,0) when no item has the id, which looks the same as the position of an item
        /// at the first row and column.
        /// </summary>
        public Point ColumnRowAtId(int id)
        {
            Point point = new Point(0, 0);
			m_drawMutex.WaitOne();
            for (int i = 0; i < m_textList.Count; i++)
            {
                TextItem text = m_textList[i] as TextItem;
                if (text.id == id)
                {
                    point = text.pt;
                    break;
                }
            }
			m_drawMutex.ReleaseMutex();
            return point;
        }

        /// <summary>
        /// Ids start at 1 because PrintLine pre-increments m_id from 0, so 0 here means the index
        /// is past the end. A negative index makes ArrayList throw.
        /// </summary>
        public int IdAt(int index)
        {
			m_drawMutex.WaitOne();
            int id = 0;
            if (index < m_textList.Count)
                id = (m_textList[index] as TextItem).id;
			m_drawMutex.ReleaseMutex();
            return id;
        }

        /// <summary>
        /// Gives an existing item the current cursor position and colours, then replaces its text.
        /// The column advances by the new length, but the row does not.
        /// </summary>
        public void SetLineTextAtId(int id, string value)
        {
			m_drawMutex.WaitOne();
            for (int i = 0; i < m_textList.Count; i++)
            {
                TextItem text = m_textList[i] as TextItem;
                if (text.id == id)
                {
                    SetTextInfo(text);
                    text.text = value;
                    m_column += value.Length;
                    break;
                }
            }
			m_drawMutex.ReleaseMutex();
        }

        /// <summary>
        /// Changes only the text; the item keeps its original position and colours, and the cursor
        /// does not move.
        /// </summary>
        public void SetTextAtId(int id, string value)
        {
			m_drawMutex.WaitOne();
            for (int i = 0; i < m_textList.Count; i++)
            {
                TextItem text = m_textList[i] as TextItem;
                if (text.id == id)
                {
                    text.text = value;
                    break;
                }
            }
			m_drawMutex.ReleaseMutex();
        }

        public string TextAtId(int id)
        {
			m_drawMutex.WaitOne();
            string value = "";
            for (int i = 0; i < m_textList.Count; i++)
            {
                TextItem text = m_textList[i] as TextItem;
                if (text.id == id)
                {
                    value = text.text;
                    break;
                }
            }
			m_drawMutex.ReleaseMutex();
            return value;
        }

        /// <summary>
        /// Converts a pixel to a cell, offset by half a character. For example, with height 16,
        /// table top 10 and Y 50: (50-8-10)/16 = 2. Integer division truncates toward zero, so
        /// small negative offsets also give 0. A zero character size yields -1.
        /// </summary>
        public Point ColumnRowAtPix(Point pix)
        {
			m_drawMutex.WaitOne();
            int row = (m_szChar.Height == 0) ? -1
                : (pix.Y - m_szChar.Height/2 - m_rcTable.Top) / m_szChar.Height;
            int column = (m_szChar.Width == 0) ? -1
                : (pix.X - m_szChar.Width/2 - m_rcTable.Left) / m_szChar.Width;
            Point point = new Point(column, row);
			m_drawMutex.ReleaseMutex();
            return point;
        }

        /// <summary>
        /// Returns the first item in list order whose stored rcText contains the pixel; empty items
        /// are skipped and -1 means no hit.
        /// </summary>
        public int IdAtPix(Point pix)
        {
			m_drawMutex.WaitOne();
            int id = -1;
            for (int i = 0; i < m_textList.Count; i++)
            {
                TextItem text = m_textList[i] as TextItem;
                if (text.text.Length >=1 &&
                  text.rcText.Contains(pix.X, pix.Y))
                {
                    id = text.id;
                    break;
                }                        
            }
			m_drawMutex.ReleaseMutex();
            return id;
        }

        /// <summary>
        /// Ids restart at 1 after this, so ids are only unique within one page. The table colours
        /// are refreshed from the control's current colours, while IsInvertColors and IsTextBorder
        /// keep their values.
        /// </summary>
        public void Clear()
        {
			m_drawMutex.WaitOne();
            m_textList.Clear();
            m_column = 0;
            m_row = 0;
            m_id = 0;
            m_page++;
            m_textRatio = 1.0;
			Color clearColor;
			Color textBackColor = this.BackColor;
			m_tblBackColor = textBackColor;
			clearColor = this.ForeColor;
			m_tblForeColor = clearColor;
			m_drawMutex.ReleaseMutex();
        }


        public int PrintLine(string line)
        {
            return PrintLine(line, true);
        }

        /// <summary>
        /// The item starts at the cursor, and the column then advances by the text length. For
        /// example, from (0,2), PrintLine("abc", false) leaves the cursor at (3,2); a following
        /// PrintLine("de") is placed at (3,2) and moves the cursor to (0,3).
        /// </summary>
        public int PrintLine(string line, bool isNewLine)
        {
			m_drawMutex.WaitOne();
			TextItem text = new TextItem();
            SetTextInfo(text);
            text.text = line;
            int id = ++m_id;
			text.id = id;
            m_column += text.text.Length;
            if (isNewLine)
            {
                m_row++;
                m_column = 0;
            }
            m_textList.Add(text);
			m_drawMutex.ReleaseMutex();
            return id;
        }
        
        /// <summary>
        /// Paints at once through a Graphics created from the window handle, instead of waiting for
        /// a paint message, while holding the mutex.
        /// </summary>
        public void Redraw()
        {
			m_drawMutex.WaitOne();
			Graphics g = Graphics.FromHwnd(GetHandle());
			Rectangle rcDraw = ClientRectangle;
			DrawTo(g, rcDraw, 1.0, false, true);
			g.Dispose();
			m_drawMutex.ReleaseMutex();
        }
        #endregion

        #region Public properties
		public Mutex DrawMutex
		{
			get
			{
				return m_drawMutex;
			}
		}

        /// <summary>
        /// Reads the count under the mutex so it matches the list at one moment.
        /// </summary>
        public int Count
        {
            get { 
				m_drawMutex.WaitOne();
				int count = m_textList.Count; 
				m_drawMutex.ReleaseMutex();
				return count; }
        }

        public int Page
        {
            get { return m_page; }
            set { m_page = value; }
        }

        [Description("")]
        [Category("Text")]
        public bool IsInvertColors
        {
            get { return  m_isInvertColors;}
            set { m_isInvertColors = value; }
        }

        [Category("Text")]
        [Description("")]
        public bool IsTextBorder
        {
            get { return m_isTextBorder; }
            set { m_isTextBorder = value; }
        }

        [Category("Text")]
        [Description("")]
        public double TextRatio
        {
            get { return m_textRatio; }
            set { if (value < 1.0) value = 1.0; m_textRatio = value; }
        }

        [Category("Text")]
        [Description("")]
        public int Row
        {
            get { return m_row; }
            set { if (value < 0) value = 0; m_row = value; }
        }

        [Description("")]
        [Category("Text")]
        public int Column
        {
            get { return m_column; }
            set { if (value < 0) value = 0; m_column = value; }
        }

        [Category("Appearance")]
        [Description("")]
        public TextBorderType BorderStyle
        {
            get { return m_borderStyle; }
            // Only this setter invalidates the control; the other property changes show up at the
            // next paint.
            set { m_borderStyle = value; Invalidate(); }
        }
        #endregion        


        #region Overrides
        /// <summary>
        /// Left empty so the background is never erased separately; the drawing in OnPaint has to
        /// cover the whole client area.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			Rectangle rcDraw = ClientRectangle;
			DrawTo(e.Graphics, rcDraw, 1.0, false, true);
			base.OnPaint(e);
		}
		#endregion
    }
}
