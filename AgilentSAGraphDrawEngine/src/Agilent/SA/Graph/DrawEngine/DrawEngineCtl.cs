/*
 * A WinForms user control that fronts an unmanaged trace structure held in m_trc. It reads and
 * writes that structure's fields at fixed byte offsets and calls native helpers on Module1 to
 * draw, refresh and release it. Instances are kept in the static s_myTraceCtls list, and the index
 * stored inside the trace lets native callbacks find the control again through CtlFromThis. The
 * Ctl* callbacks then wrap the device context in DrawTraceEventArgs, raise the matching Draw*
 * event and free the arguments. Refresh marks dirty flags in the trace, then either hands the work
 * to a linked ITraceAbove control or redraws itself, but only while refresh is enabled for the
 * calling thread. Most public properties pass through to the Markers, Data, Draw, Scale,
 * Annotation and Grid objects, with their setters gated by the ReflectToObjects bits.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;

namespace Agilent.SA.Graph.DrawEngine
{
	public partial class DrawEngineCtl : UserControl, ITraceAbove, ITraceBelow, IMarkerLink
	{
		/// <summary>
		/// One-shot debounce timer: TimerRefreshStart restarts it, and the Tick handler stops it
		/// before doing any work.
		/// </summary>
		private System.Windows.Forms.Timer tmrRefresh;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Registry shared by every instance. DisposeControl sets a slot to null instead of
		/// removing it, so the indices stored in other traces keep pointing at the same slot.
		/// CtlFromThis and CtlCount both rely on this.
		/// </summary>
		private static ArrayList s_myTraceCtls = new ArrayList();

		// trace
		private unsafe TraceStruct* m_trc;
		/// <summary>
		/// Object wrappers exposed by the C* properties. The SetC* methods can replace them but
		/// ignore a null argument, so a field keeps its previous object in that case.
		/// </summary>
		private Markers m_markers;
		private Data m_data;
		private Draw m_draw;
		private Scale m_scale;
		private Annotation m_ann;
		private Grid m_grid;
		private Map m_map;

		/// <summary>
		/// True from NewDrawTraceEventArgs until the matching FreeDrawTraceEventArgs, that is,
		/// while an event handler is drawing.
		/// </summary>
		private bool m_bInTrcDraw = false;
		/// <summary>
		/// Maps a thread id (uint from GetCurrentThreadId) to a bool meaning refresh is locked for
		/// that thread. It is read and written only under lock(this) in IsRefreshOnChanged.
		/// </summary>
		private Hashtable m_bMapRefreshLock;

		// other relatives
		private ITraceAbove m_oTrcAbove = null;
		private ITraceBelow m_oTrcBelow = null;
		/// <summary>
		/// Target of ChainMoveMarker. No setter is shown here; the public MarkerLink property is
		/// read-only.
		/// </summary>
		private IMarkerLink m_oMkrLink = null;
		private IDataScan m_oDataScan = null;
		private IUnitConvert m_oUnitConvert = null;

		/// <summary>
		/// Re-entrancy guard for ChainMoveMarker. It is set only while the linked control's
		/// MoveMarker is running.
		/// </summary>
		private bool m_bInMoveMarker = false;
		private bool m_bMouseDown = false;
		/// <summary>
		/// Becomes true on the first IsOnDrawEnable check made from an STA thread. From then on,
		/// the apartment check is skipped.
		/// </summary>
		private bool m_bFirstDraw = false;
		/// <summary>
		/// Set by DisposeControl. It makes IsOnDrawEnable return false and NewFont return early.
		/// </summary>
		private bool m_bDisposed = false;
		/// <summary>
		/// Bit flags tested by the Do* properties. They decide which pass-through setters actually
		/// forward their value.
		/// </summary>
		private ReflectToObjectsType m_reflectToObj;

		#region --- key events ---
		/// <summary>
		/// Static, so at most one control across all instances holds key-translation focus at a
		/// time. OnGotFocus, OnLostFocus, IsKeyTranslateEnable and DisposeControl all keep it from
		/// pointing at a control that lost focus, was disabled or was disposed.
		/// </summary>
		internal static DrawEngineCtl s_focusCtl = null;
		internal static uint s_iOnKey = 0;
		unsafe internal static HHOOK__* s_oldMsgFilter = (HHOOK__*)0;
		unsafe internal static HHOOK__* s_oldKeyboard = (HHOOK__*)0;
		internal static int s_keyModifier = 0;
		/// <summary>
		/// Read by OnGotFocus: only when this is true does the control register itself as
		/// s_focusCtl.
		/// </summary>
		internal bool m_isKeyTranslateEnable = false;
		#endregion

		#region --- colors ---
		internal Color m_annXColor;
		internal Color m_annYColor;
		internal Color m_drawAvgColor;
		internal Color m_gridColor;
		internal Color m_gridBoxColor;
		internal Color m_gridBackColor;
		internal Color m_mapMkrColor;
		internal Color m_mapScanColor;
		internal Color[] m_markerColors;
		internal Color[] m_drawSymColors;
		internal Color[] m_drawColor;
		internal Color[] m_drawAltColor;
		internal Color[] m_drawMgnColor;
		#endregion

		/// <summary>
		/// GDI font handle owned by this control. NewFont deletes the previous handle, and
		/// DisposeControl deletes the last one.
		/// </summary>
		internal unsafe HFONT__* m_hFont = (HFONT__*)0;

		public DrawEngineCtl()
		{
			InitializeComponent();
			InitializeControl();
		}

		#region --- internal ---
		#region --- methods ---
		private void InitializeComponent ()
		{
			this.components = new System.ComponentModel.Container();
			// 
			// tmrRefresh
			// 
			this.tmrRefresh = new System.Windows.Forms.Timer(this.components);
			// 50 ms debounce window between the last TimerRefreshStart call and the data refresh.
			this.tmrRefresh.Interval = 50;
			this.tmrRefresh.Tick += new System.EventHandler(this.tmrRefresh_Tick);
			// 
			// DrawEngineCtl
			// 
			this.Name = "DrawEngineCtl";
		}

		/// <summary>
		/// Tears down the native side in a fixed order. The control first clears its registry slot,
		/// which also decides whether the shared fonts go. The trace is then released through
		/// Module1 while it is still valid, and only then is its memory freed and the pointer
		/// nulled.
		/// </summary>
		unsafe private void DisposeControl ()
		{
			if (m_trc != null)
			{
				// The int at byte offset 12 of the trace is this control's index in s_myTraceCtls,
				// the same index CtlFromThis receives.
				int index = *(int*)((byte*)m_trc + 12);
				s_myTraceCtls[index] = null;
				// The slot was just cleared, so a count of zero means this was the last live
				// control; only then are the shared fonts released.
				if (CtlCount == 0)
				{
					Module1.ReleaseFonts();
				}
				// DataTraceAlloc and OnTraceDestruct both receive m_trc, so free must come after
				// them; the pointer is nulled right away.
				Module1.DataTraceAlloc(m_trc, 0);
				Module1.OnTraceDestruct(m_trc);
				Module1.free(m_trc);
				m_trc = (TraceStruct*)0;

				// The font is deleted only inside the m_trc branch. When m_trc is already null,
				// m_hFont is left untouched.
				if ((HFONT__*)0 != m_hFont)
				{
					Module1.DeleteObject(m_hFont);
				}
				m_hFont = (HFONT__*)0;
			}

			// Clears the static focus reference so key routing cannot reach this control after
			// disposal.
			if (this == s_focusCtl)
			{
				s_focusCtl = null;
			}

			m_bDisposed = true;
		}
		#region --- DrawTraceEventArgs methods ---
		/// <summary>
		/// Index 0 is used by every callback except the two DataTrace ones, which pass a per-trace
		/// index.
		/// </summary>
		private DrawTraceEventArgs NewDrawTraceEventArgs (IntPtr pTrc, IntPtr hdc)
		{
			return NewDrawTraceEventArgs(pTrc, hdc, 0);
		}

		/// <summary>
		/// Builds the event arguments for one draw callback. The native hdc is wrapped in a
		/// Graphics set to pixel units and 1-bit grid-fit text. The font comes from the handle
		/// stored at byte offset 16 of the trace, or from a clone of the control's Font when that
		/// handle is zero or cannot be turned into a Font. The caller must pass the result to
		/// FreeDrawTraceEventArgs, which disposes the Graphics and the Font.
		/// </summary>
		unsafe private DrawTraceEventArgs NewDrawTraceEventArgs (IntPtr pTrc, IntPtr hdc, int index)
		{
			TraceStruct* trc = (TraceStruct*)pTrc.ToPointer();
			Graphics g = Module1.GraphicsFromHdc(hdc);
			g.PageUnit = GraphicsUnit.Pixel;
			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
			Font font;
			uint hfont;
			// A zero handle falls back to a copy of the control's own Font. FreeDrawTraceEventArgs disposes
			// e.Font in both cases.
			hfont = (uint)(*(int*)((byte*)trc + 16));
			if (0 != hfont)
			{
				font = Module1.FontFromHandle((int)hfont) ?? (Font)base.Font.Clone();
			}
			else
			{
				font = (Font)base.Font.Clone();
			}
			// The double at byte offset 24 and the byte at offset 866 (nonzero taken as true) are
			// passed straight through to the DrawTraceEventArgs constructor.
			DrawTraceEventArgs e = new DrawTraceEventArgs(g, font, *(double*)((byte*)trc + 24), 0 != *((byte*)trc + 866), index);
			m_bInTrcDraw = true;
			return e;
		}

		/// <summary>
		/// Undoes NewDrawTraceEventArgs: it clears m_bInTrcDraw and disposes the Graphics, the Font
		/// and the args. A null argument only clears the flag.
		/// </summary>
		private void FreeDrawTraceEventArgs (DrawTraceEventArgs e)
		{
			m_bInTrcDraw = false;
			if (e != null)
			{
				e.Graphics.Dispose();
				e.Font.Dispose();
				((IDisposable)e).Dispose();
			}
		}
		#endregion

		/// <summary>
		/// Fills the font-handle slot at byte offset 16 with m_hFont only when the slot is zero,
		/// and returns true exactly when it did so. A slot that already holds a handle is left as
		/// it is.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		unsafe private bool GetStockProp ()
		{
			bool isRefreshOnChanged = false;
			TraceStruct* trc = (TraceStruct*)((byte*)m_trc + 16);
			if (*(int*)trc == 0)
			{
				*(int*)trc = (int)m_hFont;
				isRefreshOnChanged = true;
			}
			return isRefreshOnChanged;
		}

		/// <summary>
		/// Forwards a marker move to the linked IMarkerLink, converting zPos through MkrRelToAbs
		/// first. m_bInMoveMarker makes a nested call that arrives back here during that forward
		/// return at once. This stops two controls linked to each other from bouncing the move
		/// between them.
		/// </summary>
		private void ChainMoveMarker (short iMkr, double zPos, string zUnit, double segPos, string segUnit)
		{
			if (false == m_bInMoveMarker)
			{
				m_bInMoveMarker = true;
				if (m_oMkrLink != null)
				{
					m_oMkrLink.MoveMarker(iMkr, MkrRelToAbs(zPos), zUnit, segPos, segUnit);
				}
				m_bInMoveMarker = false;
			}
		}

		/// <summary>
		/// Counts non-null registry slots. The list's Count includes cleared slots, so it cannot be
		/// used directly; for example, slots [ctl, null, ctl] give 2.
		/// </summary>
		private int CtlCount
		{
			get
			{
				int count = 0;
				for (int i = 0; i < s_myTraceCtls.Count; i++)
				{
					if (s_myTraceCtls[i] != null)
					{
						count++;
					}
				}

				return count;
			}
		}

		/// <summary>
		/// Replaces m_hFont with a font built from the current Font. A new handle is created first,
		/// then the old one is deleted, then NewMyFont combines the new handle with a device
		/// context taken from the window handle. The Graphics and its HDC are released before
		/// returning. It does nothing after disposal.
		/// </summary>
		unsafe private void NewFont ()
		{
			if (m_bDisposed)
			{
				return;
			}

			IntPtr hFontNew = new IntPtr(Module1.CreateFontHandle(Font));
			HFONT__* hFontOld = m_hFont;
			if (hFontOld != null)
			{
				Module1.DeleteObject(hFontOld);
			}

			// GetHandle is used instead of Handle so this also works when called off the UI
			// thread, for example from IsOnDrawEnable.
			Graphics g = Graphics.FromHwnd(GetHandle());
			IntPtr hdc = g.GetHdc();
			m_hFont = Module1.NewMyFont(hdc.ToInt32(), (HFONT__*)hFontNew.ToInt32());
			g.ReleaseHdc(hdc);
			g.Dispose();
		}
		#endregion

		#region --- private methods ---
		/// <summary>
		/// Stops the timer first so each TimerRefreshStart burst leads to a single tick. The data
		/// refresh runs only when the byte at offset 1157 of the trace is nonzero.
		/// </summary>
		unsafe private void tmrRefresh_Tick(object sender, EventArgs e)
		{
			tmrRefresh.Stop();
			if (0 != *((byte*)m_trc + 1157))
			{
				Refresh(RefreshType.Data);
			}
		}
		#endregion
		#region --- property ---
		/// <summary>
		/// The Do* properties each test one ReflectToObjectsType bit. When a bit is clear, the
		/// matching pass-through setters drop the value, while the getters still read.
		/// </summary>
		private bool DoAnn
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{ return (m_reflectToObj & ReflectToObjectsType.Annotation) != 0; }
		}
		private bool DoData
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{ return (m_reflectToObj & ReflectToObjectsType.Data) != 0; }
		}
		private bool DoDraw
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{ return (m_reflectToObj & ReflectToObjectsType.Draw) != 0; }
		}
		private bool DoGrid
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{ return (m_reflectToObj & ReflectToObjectsType.Grid) != 0; }
		}
		private bool DoMkr
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{ return (m_reflectToObj & ReflectToObjectsType.Mkr) != 0; }
		}
		private bool DoMkrs
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{ return (m_reflectToObj & ReflectToObjectsType.Markers) != 0; }
		}
		private bool DoScl
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{ return (m_reflectToObj & ReflectToObjectsType.Scale) != 0; }
		}
		#endregion
		#endregion

		/// <summary>
		/// The IntPtr carries a registry index, not an address, and is read with ToInt32. A cleared
		/// slot gives null. An index outside the list makes ArrayList throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		unsafe internal static DrawEngineCtl CtlFromThis(IntPtr pThis)
		{
			int index = pThis.ToInt32();
			return (s_myTraceCtls[index] as DrawEngineCtl);
		}

		/// <summary>
		/// Stop followed by Start restarts the 50 ms countdown, so calls at 0, 20 and 40 ms give
		/// one tick at about 90 ms rather than three.
		/// </summary>
		internal void TimerRefreshStart ()
		{
			tmrRefresh.Stop();
			tmrRefresh.Start();
		}

		/// <summary>
		/// Exposes the raw trace pointer; it is zero after DisposeControl.
		/// </summary>
		internal unsafe IntPtr Trace
		{
			get { return new IntPtr(m_trc); }
		}

		/// <summary>
		/// Gate checked before every draw callback and before Refresh redraws. It returns false
		/// after disposal. Until the first successful check, it also returns false on any non-STA
		/// thread. On the way through, it creates the GDI font and stores it in the trace if none
		/// exists yet.
		/// </summary>
		internal unsafe bool IsOnDrawEnable
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				if (m_bDisposed)
				{
					return false;
				}

				if (m_bFirstDraw == false)
				{
					bool unmanagedThread = (ApartmentState.STA != Thread.CurrentThread.ApartmentState);
					if (unmanagedThread)
					{
						return false;
					}
					m_bFirstDraw = true;
				}
				// The lazily created handle is written to byte offset 16 so that the native
				// drawing code and NewDrawTraceEventArgs find it there.
				if (0 == (int)m_hFont)
				{
					NewFont();
					*(int*)((byte*)m_trc + 16) = (int)m_hFont;
				}
				return true;
			}
		}

		/// <summary>
		/// Reads Handle with the cross-thread check switched off, then restores the previous
		/// setting. CheckForIllegalCrossThreadCalls is static on Control, so the switch applies to
		/// all controls for that short window. The critical-region calls bracket that window.
		/// </summary>
		internal IntPtr GetHandle ()
		{
			Thread.BeginCriticalRegion();
			bool bCheckForIllegalCrossThreadCalls = Agilent.SA.Graph.DrawEngine.DrawEngineCtl.CheckForIllegalCrossThreadCalls;
			Agilent.SA.Graph.DrawEngine.DrawEngineCtl.CheckForIllegalCrossThreadCalls = false;
			IntPtr handle = this.Handle;
			Agilent.SA.Graph.DrawEngine.DrawEngineCtl.CheckForIllegalCrossThreadCalls = bCheckForIllegalCrossThreadCalls;
			Thread.EndCriticalRegion();

			return handle;
		}

		/// <summary>
		/// Every Ctl* callback follows the same pattern: it checks IsOnDrawEnable, builds the
		/// arguments, raises one event and frees the arguments. Nothing is raised while drawing is
		/// disabled.
		/// </summary>
		internal void CtlOnDrawBeforeBackground (IntPtr trc, IntPtr hdc, IntPtr hdcQuery)
		{
			if (IsOnDrawEnable)
			{
				DrawTraceEventArgs e = NewDrawTraceEventArgs(trc, hdc);
				OnDrawBeforeBackground(e);
				FreeDrawTraceEventArgs(e);
			}
		}

		internal void CtlOnDrawBackground (IntPtr trc, IntPtr hdc, IntPtr hdcQuery)
		{
			if (IsOnDrawEnable)
			{
				DrawTraceEventArgs e = NewDrawTraceEventArgs(trc, hdc);
				OnDrawAfterBackground(e);
				FreeDrawTraceEventArgs(e);
			}
		}

		internal void CtlOnDrawBeforeData (IntPtr trc, IntPtr hdc, IntPtr hdcQuery)
		{
			if (IsOnDrawEnable)
			{
				DrawTraceEventArgs e = NewDrawTraceEventArgs(trc, hdc);
				OnDrawBeforeData(e);
				FreeDrawTraceEventArgs(e);
			}
		}

		internal void CtlOnDrawData (IntPtr trc, IntPtr hdc, IntPtr hdcQuery)
		{
			if (IsOnDrawEnable)
			{
				DrawTraceEventArgs e = NewDrawTraceEventArgs(trc, hdc);
				OnDrawAfterData(e);
				FreeDrawTraceEventArgs(e);
			}
		}

		/// <summary>
		/// The DataTrace pair takes its event index from the int at byte offset 804 of this
		/// control's own m_trc, not from the trc argument.
		/// </summary>
		unsafe internal void CtlOnDrawBeforeDataTrace (IntPtr trc, IntPtr hdc, IntPtr hdcQuery)
		{
			if (IsOnDrawEnable)
			{
				DrawTraceEventArgs e = NewDrawTraceEventArgs(trc, hdc, *(int*)((byte*)m_trc + 804));
				OnDrawBeforeDataTrace(e);
				FreeDrawTraceEventArgs(e);
			}
		}

		unsafe internal void CtlOnDrawDataTrace (IntPtr trc, IntPtr hdc, IntPtr hdcQuery)
		{
			if (IsOnDrawEnable)
			{
				DrawTraceEventArgs e = NewDrawTraceEventArgs(trc, hdc, *(int*)((byte*)m_trc + 804));
				OnDrawAfterDataTrace(e);
				FreeDrawTraceEventArgs(e);
			}
		}

		internal void CtlOnDrawBeforeMarker (IntPtr trc, IntPtr hdc, IntPtr hdcQuery)
		{
			if (IsOnDrawEnable)
			{
				DrawTraceEventArgs e = NewDrawTraceEventArgs(trc, hdc);
				OnDrawBeforeMarker(e);
				FreeDrawTraceEventArgs(e);
			}
		}

		internal void CtlOnDrawMarker (IntPtr trc, IntPtr hdc, IntPtr hdcQuery)
		{
			if (IsOnDrawEnable)
			{
				DrawTraceEventArgs e = NewDrawTraceEventArgs(trc, hdc);
				OnDrawAfterMarker(e);
				FreeDrawTraceEventArgs(e);
			}
		}

		internal void CtlOnDrawCustomMarker (IntPtr trc, IntPtr hdc, IntPtr hdcQuery)
		{
			if (IsOnDrawEnable)
			{
				DrawTraceEventArgs e = NewDrawTraceEventArgs(trc, hdc);
				OnDrawCustomMarker(e);
				FreeDrawTraceEventArgs(e);
			}
		}

		/// <summary>
		/// OnKey
		/// </summary>
		internal void OnKey (KeyEventArgs e, [MarshalAs(UnmanagedType.U1)] bool bDown)
		{
			// Routes through the overridable OnKeyDown and OnKeyUp, so OnKeyDown's marker handling
			// also applies to keys delivered this way.
			if (bDown)
			{
				OnKeyDown(e);
			}
			else
			{
				OnKeyUp(e);
			}
		}

		#region ITraceAbove implementation
		/// <summary>
		/// Lets a linked control below ask this one to refresh. That drops into the public Refresh,
		/// which may pass the request further up.
		/// </summary>
		void ITraceAbove.Refresh (RefreshType eRefresh)
		{
			Refresh(eRefresh);
		}

		void ITraceAbove.InvalidateControl ()
		{
			InvalidateControl();
		}

		bool ITraceAbove.IsTopWindowVisible
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{ return IsTopWindowVisible; }
		}

		/// <summary>
		/// Passes the request up the chain of ITraceAbove links first, then refreshes this
		/// control's own moving marker. With links A below B below C, a call on A refreshes C, then
		/// B, then A.
		/// </summary>
		void ITraceAbove.RefreshMoveMarker ()
		{
			ITraceAbove oTrcAbove = m_oTrcAbove;
			if (oTrcAbove != null)
			{
				oTrcAbove.RefreshMoveMarker();
			}

			RefreshTrcMoveMarker(false);
		}
		#endregion

		#region ITraceBelow implementation
		ITraceAbove ITraceBelow.TraceAbove
		{
			set { TraceAbove = value; }
		}

		/// <summary>
		/// Mirror of the upward version: it walks the ITraceBelow links downward before refreshing
		/// itself.
		/// </summary>
		void ITraceBelow.RefreshMoveMarker ()
		{
			ITraceBelow oTrcBelow = m_oTrcBelow;
			if (oTrcBelow != null)
			{
				oTrcBelow.RefreshMoveMarker();
			}

			RefreshTrcMoveMarker(false);
		}
		#endregion

		/// <summary>
		/// Marks what needs redrawing in the trace's flag bytes, then tries to redraw. The flags
		/// are set even when refresh is locked for this thread or drawing is disabled, so
		/// RefreshIfChanged can replay the request later.
		/// </summary>
		unsafe public void Refresh (RefreshType eRefresh)
		{
			switch (eRefresh)
			{
				// Data sets only offset 860. Annot also sets 865, the flag IsChanged reads. Map
				// sets 859 and 865, and Marker sets 861. Any other value sets nothing.
				case RefreshType.Data:
					*((bool*)m_trc + 860) = true;
					break;
				case RefreshType.Annot:
					*((bool*)m_trc + 860) = true;
					*((bool*)m_trc + 865) = true;
					break;
				case RefreshType.Map:
					*((bool*)m_trc + 859) = true;
					*((bool*)m_trc + 865) = true;
					break;
				case RefreshType.Marker:
					*((bool*)m_trc + 861) = true;
					break;
				default:
					break;
			}
			
			// Refresh locks are per thread (see IsRefreshOnChanged), so a lock taken on one thread
			// does not block refreshes made on another.
			if (IsRefreshOnChanged)
			{
				if (IsOnDrawEnable)
				{
					if (m_oTrcAbove != null)
					{
						// For Map and Annot, when the trace is not auto-drawn and has one or more
						// scans, the data for the current scan id is reloaded before the control
						// above redraws. The int at byte offset 1160 is passed as the last
						// argument.
						if (RefreshType.Map == eRefresh || RefreshType.Annot == eRefresh)
						{
							if (false == Module1.CtlAutoDrawn(m_trc) && Module1.CtlMultiScans(m_trc) > 0)
							{
								TraceStruct* trc = m_trc;
								Module1.LoadTrcDataAtScanId(m_trc, Module1.CtlCurrentScanId(trc), *(int*)((byte*)trc + 1160));
							}
						}
						// With a control above, the drawing is left to it; this control does not
						// call TraceRefreshRaw itself.
						m_oTrcAbove.Refresh(eRefresh);
					}
					else
					{
						// Without a control above, it redraws directly into its own window, using
						// the handle obtained in a cross-thread-tolerant way.
						IntPtr handle = GetHandle();
						Module1.TraceRefreshRaw(m_trc, handle.ToInt32());
					}
				}
			}
		}

		/// <summary>
		/// Replays a pending refresh. When byte 865 is set, byte 859 selects Map over Annot. For
		/// example, Refresh(Map) while locked leaves both set, so a later RefreshIfChanged call
		/// issues Refresh(Map) again.
		/// </summary>
		unsafe public void RefreshIfChanged ()
		{
			TraceStruct* trc = m_trc;
			if (*((byte*)trc + 865) != 0)
			{
				if (*((byte*)trc + 859) != 0)
				{
					Refresh(RefreshType.Map);
				}
				else
				{
					Refresh(RefreshType.Annot);
				}
			}
		}

		#region --- public methods ---
		#region --- public properties ---
		#region --- Appearance ---
		/// <summary>
		/// Stored as an int at byte offset 208 of the trace. The setter invalidates only when the
		/// value actually changes.
		/// </summary>
		[Category("Appearance")]
		[Description("")]
		unsafe public Agilent.SA.Graph.DrawEngine.BorderType BorderStyle
		{
			get
			{
				return (Agilent.SA.Graph.DrawEngine.BorderType)(*(int*)((byte*)m_trc + 208));
			}
			set
			{
				BorderType* pBorderStyle = (BorderType*)((byte*)m_trc + 208);
				if (value != *pBorderStyle)
				{
					*pBorderStyle = value;
					InvalidateControl();
				}
			}
		}
		#endregion
		#region --- Objects ---
		[Category("Objects")]
		[Description("")]
		public Markers CMarkers
		{
			get
			{
				return m_markers;
			}
		}
		[Category("Objects")]
		[Description("")]
		public Data CData
		{
			get
			{
				return m_data;
			}
		}
		[Category("Objects")]
		[Description("")]
		public Draw CDraw
		{
			get
			{
				return m_draw;
			}
		}
		[Category("Objects")]
		[Description("")]
		public Scale CScale
		{
			get
			{
				return m_scale;
			}
		}
		[Category("Objects")]
		[Description("")]
		public Annotation CAnnotation
		{
			get
			{
				return m_ann;
			}
		}
		[Category("Objects")]
		[Description("")]
		public Grid CGrid
		{
			get
			{
				return m_grid;
			}
		}
		[Category("Objects")]
		[Description("")]
		public Agilent.SA.Graph.DrawEngine.Map CMap
		{
			get
			{
				return m_map;
			}
		}
		#endregion
		#region --- Linkages ---
		/// <summary>
		/// Link another DrawEngineCtl above flat.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ITraceAbove TraceAbove { get { return m_oTrcAbove; } set { m_oTrcAbove = value; } }

		/// <summary>
		/// Link another DrawEngineCtl below flat.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DrawEngineCtl CtlBelow
		{
			// Returns null both when there is no link below and when the link is an ITraceBelow
			// that is not a DrawEngineCtl.
			get
			{
				ITraceBelow oTrcBelow = m_oTrcBelow;
				if (oTrcBelow != null)
				{
					return (oTrcBelow as DrawEngineCtl);
				}
				return null;
			}
		}

		/// <summary>
		/// Link another marker interface.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Agilent.SA.Graph.DrawEngine.IMarkerLink MarkerLink { get { return m_oMkrLink; } }

		/// <summary>
		/// Link another data scan interface.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Agilent.SA.Graph.DrawEngine.IDataScan DataScan { get { return m_oDataScan; } }

		/// <summary>
		/// Link another unit conversion interface.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Agilent.SA.Graph.DrawEngine.IUnitConvert UnitConvert { get { return m_oUnitConvert; } }

		/// <summary>
		/// Control maintain which objects from the DrawEngineCtl object only.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ReflectToObjectsType ReflectToObjects
		{
			// The setter only stores the flags. Values already set on the objects are not changed
			// when a bit is turned off or on.
			get
			{ return m_reflectToObj; }
			set
			{
				if (m_reflectToObj != value)
				{
					m_reflectToObj = value;
				}
			}
		}
		#endregion
		#region --- Other ---
		/// <summary>
		/// Determine the appropriate top window
		/// </summary>
		/// If there exists one TraceAbove interface, its IsTopWindowVisible is used; 
		/// If there exist no TraceAbove interface, the control Visible is used instead. 
		[Category("Linkages")]
		[Description("")]
		public bool IsTopWindowVisible
		{
			// Walks the ITraceAbove chain recursively, so only the topmost control's own Visible
			// decides the result for the whole chain.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				ITraceAbove oTrcAbove = m_oTrcAbove;
				if (oTrcAbove != null)
				{
					return oTrcAbove.IsTopWindowVisible;
				}
				return this.Visible;
			}
		}
		#endregion
		#region --- ADV ---
		/// <summary>
		/// Kept as a short at byte offset 96. The getter sign-extends it to int.
		/// </summary>
		[Category("Debug")]
		[Description("")]
		unsafe public int DebugMask
		{
			get
			{ return *(short*)((byte*)m_trc + 96); }
			set
			{
				// The static debug flag follows bit 0 of the full int on every set, even when the
				// stored short does not change.
				Module1.debugFlag = ((value & 1) != 0);
				short shrtValue;
				TraceStruct* debugMask = (TraceStruct*)((byte*)m_trc + 96);
				// Only the low 16 bits are kept. For example, 0x10001 is stored as 1 and 0x10000
				// as 0, in which case nothing is invalidated if the stored value was already 0.
				shrtValue = (short)value;
				if (shrtValue != *(short*)debugMask)
				{
					*(short*)debugMask = shrtValue;
					InvalidateControl();
				}
			}
		}

		/// <summary>
		/// Control to update (true) or not to update (false)
		/// </summary>
		[Category("Behavior")]
		[Description("")]
		public bool IsRefreshOnChanged
		{
			// Returns true unless the calling thread has an entry in the lock table set to true. A
			// thread that never set the property therefore sees refresh as enabled.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool bIsLocked = false;
				uint threadId = Module1.GetCurrentThreadId();
				lock(this)
				{
					if (m_bMapRefreshLock.ContainsKey(threadId))
					{
						bIsLocked = Convert.ToBoolean(m_bMapRefreshLock[threadId]);
					}
				}
				return !bIsLocked;
			}

			// Records the value for the calling thread only: false stores a lock and true stores
			// an unlock. Entries are overwritten, never removed.
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				int bLocked;
				uint threadId = Module1.GetCurrentThreadId();
				lock(this)
				{
					bLocked = (value) ? 0 : 1;
					m_bMapRefreshLock[threadId] = (0 != bLocked);
				}
			}
		}

		/// <summary>
		/// True if we have trace data which hasn't been drawn yet
		/// </summary>
		[Category("Behavior")]
		[Description("")]
		unsafe public bool IsChanged
		{
			// Reads the same byte at offset 865 that Refresh(Annot) and Refresh(Map) set and that
			// RefreshIfChanged tests.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{ return 0 != *((byte*)m_trc + 865); }

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				bool* iChanged = (bool*)((byte*)m_trc + 865);
				if ((*((byte*)iChanged) != 0) != value)
				{
					*iChanged = value;
				}
			}
		}

		/// <summary>
		/// Enable Key Translate.
		/// </summary>
		[Category("Behavior")]
		[Description("Whether some special keys are translated for internal use.")]
		public bool IsKeyTranslateEnable
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_isKeyTranslateEnable; }
			[param: MarshalAs(UnmanagedType.U1)]
			set 
			{
				// Turning translation off also drops this control from s_focusCtl. Turning it on
				// takes effect at the next OnGotFocus.
				if (m_isKeyTranslateEnable != value)
				{
					m_isKeyTranslateEnable = value;
					if (false == value)
					{
						if (this == s_focusCtl)
						{
							s_focusCtl = null;
						}
					}
				}
			}
		}
		#endregion
		#region --- Annotation ---
		/// <summary>
		/// Under the WinForms designer's ShouldSerialize naming convention, returning true makes
		/// the designer always write out the property of that name.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool ShouldSerializeAnnTextPerimeter ()
		{
			return true;
		}

		[Category("Annotation")]
		[Description("")]
		public bool AnnIsLinesTopAuto
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_ann.IsLinesTopAuto;
			}

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				// Pattern shared by every pass-through setter below: the value is forwarded only
				// when the matching ReflectToObjects bit is set, otherwise it is ignored without
				// error.
				if (DoAnn)
				{
					m_ann.IsLinesTopAuto = value;
				}
			}
		}
		/// <summary>
		/// X Annotation text color
		/// </summary>
		[Category("Annotation")]
		[Description("")]
		public Color AnnXColor
		{
			get
			{
				return m_ann.XColor;
			}

			set
			{
				if (DoAnn)
				{
					m_ann.XColor = value;
				}
			}
		}
		/// <summary>
		/// X Annotation text format
		/// </summary>
		[Category("Annotation")]
		[Description("")]
		public Agilent.SA.Graph.DrawEngine.NumberType AnnXNumberType
		{
			get
			{
				return m_ann.XNumberType;
			}

			set
			{
				if (DoAnn)
				{
					m_ann.XNumberType = value;
				}
			}
		}
		[Category("Annotation")]
		[Description("")]
		public string AnnXTitle
		{
			get
			{
				return m_ann.XTitle;
			}

			set
			{
				if (DoAnn)
				{
					m_ann.XTitle = value;
				}
			}
		}
		/// <summary>
		/// X Show/Hide Annotation
		/// </summary>
		[Category("Annotation")]
		[Description("")]
		public bool AnnXVisible
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_ann.XVisible;
			}

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (DoAnn)
				{
					m_ann.XVisible = value;
				}
			}
		}
		[Category("Annotation")]
		[Description("")]
		public bool AnnXYIsForeColor
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_ann.XYIsForeColor;
			}

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (DoAnn)
				{
					m_ann.XYIsForeColor = value;
				}
			}
		}
		/// <summary>
		/// Y Annotation text color
		/// </summary>
		[Category("Annotation")]
		[Description("")]
		public Color AnnYColor
		{
			get
			{
				return m_ann.YColor;
			}

			set
			{
				if (DoAnn)
				{
					m_ann.YColor = value;
				}
			}
		}
		/// <summary>
		/// Y Annotation text format
		/// </summary>
		[Category("Annotation")]
		[Description("")]
		public Agilent.SA.Graph.DrawEngine.NumberType AnnYNumberType
		{
			get
			{
				return m_ann.YNumberType;
			}

			set
			{
				if (DoAnn)
				{
					m_ann.YNumberType = value;
				}
			}
		}
		[Category("Annotation")]
		[Description("")]
		public string AnnYTitle
		{
			get
			{
				return m_ann.YTitle;
			}

			set
			{
				if (DoAnn)
				{
					m_ann.YTitle = value;
				}
			}
		}
		/// <summary>
		/// Y Show/Hide Annotation
		/// </summary>
		[Category("Annotation")]
		[Description("")]
		public bool AnnYVisible
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_ann.YVisible;
			}

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (DoAnn)
				{
					m_ann.YVisible = value;
				}
			}
		}
		#endregion
		#region --- Data ---
		/// <summary>
		/// DefaultValue(1) only tells the designer which value need not be serialized; it does not
		/// set the count.
		/// </summary>
		[Category("Data")]
		[Description("")]
		[DefaultValue(1)]
		public int DataCount
		{
			get
			{
				return m_data.Count;
			}

			set
			{
				if (DoData)
				{
					m_data.Count = value;
				}
			}
		}
		/// <summary>
		/// X unit string
		/// </summary>
		[Category("Data")]
		[Description("")]
		public string DataXUnit
		{
			get
			{
				return m_data.XUnit;
			}

			set
			{
				if (DoData)
				{
					m_data.XUnit = value;
				}
			}
		}
		/// <summary>
		/// Y unit string
		/// </summary>
		[Category("Data")]
		[Description("")]
		public string DataYUnit
		{
			get
			{
				return m_data.YUnit;
			}

			set
			{
				if (DoData)
				{
					m_data.YUnit = value;
				}
			}
		}
		#endregion
		#region --- Draw ---
		[Category("Draw")]
		[Description("")]
		public Color DrawColor
		{
			get
			{
				return m_draw.Color[0];
			}

			set
			{
				// The Draw object keeps per-trace arrays. This single-value property replaces the
				// whole array with a one-element array, and its getter reads element 0.
				if (DoDraw)
				{
					Color[] color = new Color[1];
					color[0] = value;
					m_draw.Color = color;
				}
			}
		}
		/// <summary>
		/// Alternate color for dual-color graphs (averages, minima, etc.)
		/// </summary>
		[Category("Draw")]
		[Description("")]
		public Color DrawAltColor
		{
			get
			{
				return m_draw.AltColor[0];
			}

			set
			{
				if (DoDraw)
				{
					Color[] altColor = new Color[1];
					altColor[0] = value;
					m_draw.AltColor = altColor;
				}
			}
		}
		[Category("Draw")]
		[Description("")]
		public Agilent.SA.Graph.DrawEngine.GraphDrawType DrawGraphType
		{
			get
			{
				return m_draw.GraphType[0];
			}

			set
			{
				if (DoDraw)
				{
					// The array built by CreateInstance has element type GraphDrawType, so the
					// as-cast yields a one-element GraphDrawType[] rather than null.
					Array vGraphType = Array.CreateInstance(typeof(GraphDrawType), 1);
					vGraphType.SetValue(value, 0);
					m_draw.GraphType = vGraphType as GraphDrawType[];
				}
			}
		}
		[Category("Draw")]
		[Description("")]
		public Agilent.SA.Graph.DrawEngine.BarDrawType DrawBarType
		{
			get
			{
				return m_draw.BarType;
			}

			set
			{
				if (DoDraw)
				{
					m_draw.BarType = value;
				}
			}
		}
		[Category("Draw")]
		[Description("")]
		public float DrawLineWidth
		{
			get
			{
				return m_draw.LineWidth[0];
			}

			set
			{
				if (DoDraw)
				{
					float[] lineWidth = new float[1];
					lineWidth[0] = value;
					m_draw.LineWidth = lineWidth;
				}
			}
		}
		[Category("Draw")]
		[Description("")]
		public Agilent.SA.Graph.DrawEngine.PointDrawType DrawPointType
		{
			get
			{
				return m_draw.PointType;
			}

			set
			{
				if (DoDraw)
				{
					m_draw.PointType = value;
				}
			}
		}
		[Category("Draw")]
		[Description("")]
		public int DrawShapeSize
		{
			get
			{
				return m_draw.ShapeSize;
			}

			set
			{
				if (DoDraw)
				{
					m_draw.ShapeSize = value;
				}
			}
		}
		[Category("Draw")]
		[Description("")]
		public Agilent.SA.Graph.DrawEngine.ShapeDrawType DrawShapeType
		{
			get
			{
				return m_draw.ShapeType;
			}

			set
			{
				if (DoDraw)
				{
					m_draw.ShapeType = value;
				}
			}
		}
		[Category("Draw")]
		[Description("")]
		public Color DrawSymColor
		{
			get
			{
				return m_draw.SymColor;
			}

			set
			{
				if (DoDraw)
				{
					m_draw.SymColor = value;
				}
			}
		}
		[Category("Draw")]
		[Description("")]
		public Agilent.SA.Graph.DrawEngine.StateType DrawSymPilotShape
		{
			get
			{
				return m_draw.SymPilotShape;
			}

			set
			{
				if (DoDraw)
				{
					m_draw.SymPilotShape = value;
				}
			}
		}
		[Category("Draw")]
		[Description("")]
		public float DrawSymPilotSize
		{
			get
			{
				return m_draw.SymPilotSize;
			}

			set
			{
				if (DoDraw)
				{
					m_draw.SymPilotSize = value;
				}
			}
		}
		[Category("Draw")]
		[Description("")]
		public Agilent.SA.Graph.DrawEngine.StateType DrawSymStateShape
		{
			get
			{
				return m_draw.SymStateShape;
			}

			set
			{
				if (DoDraw)
				{
					m_draw.SymStateShape = value;
				}
			}
		}
		[Category("Draw")]
		[Description("")]
		public float DrawSymStateSize
		{
			get
			{
				return m_draw.SymStateSize;
			}

			set
			{
				if (DoDraw)
				{
					m_draw.SymStateSize = value;
				}
			}
		}
		[Category("Draw")]
		[Description("")]
		public Agilent.SA.Graph.DrawEngine.SymbolDrawType DrawSymType
		{
			get
			{
				return m_draw.SymType;
			}

			set
			{
				if (DoDraw)
				{
					m_draw.SymType = value;
				}
			}
		}
		/// <summary>
		/// Control for draw effect of DrawGraphLimit
		/// </summary>
		[Category("Draw")]
		[Description("")]
		public Agilent.SA.Graph.DrawEngine.DrawLimitType DrawLimit
		{
			get
			{
				return m_draw.DrawLimit;
			}

			set
			{
				if (DoDraw)
				{
					m_draw.DrawLimit = value;
				}
			}
		}
		#endregion
		#region --- Grid ---
		[Category("Grid")]
		[Description("")]
		public Color GridBackColor
		{
			get
			{
				return m_grid.BackColor;
			}

			set
			{
				if (DoGrid)
				{
					m_grid.BackColor = value;
				}
			}
		}
		[Category("Grid")]
		[Description("")]
		public Agilent.SA.Graph.DrawEngine.BorderType GridBorderStyle
		{
			get
			{
				return m_grid.BorderStyle;
			}

			set
			{
				if (DoGrid)
				{
					m_grid.BorderStyle = value;
				}
			}
		}
		[Category("Grid")]
		[Description("")]
		public Color GridColor
		{
			get
			{
				return m_grid.Color;
			}

			set
			{
				if (DoGrid)
				{
					m_grid.Color = value;
				}
			}
		}
		[Category("Grid")]
		[Description("")]
		public Color GridBorderColor
		{
			get
			{
				return m_grid.BorderColor;
			}

			set
			{
				if (DoGrid)
				{
					m_grid.BorderColor = value;
				}
			}
		}
		[Category("Grid")]
		[Description("")]
		public float GridLineWidth
		{
			get
			{
				return m_grid.LineWidth;
			}

			set
			{
				if (DoGrid)
				{
					m_grid.LineWidth = value;
				}
			}
		}
		[Category("Grid")]
		[Description("")]
		public float GridBorderLineWidth
		{
			get
			{
				return m_grid.BorderLineWidth;
			}

			set
			{
				if (DoGrid)
				{
					m_grid.BorderLineWidth = value;
				}
			}
		}
		/// <summary>
		/// Marked Visible so the designer serializes the string array's contents.
		/// </summary>
		[Category("Grid")]
		[Description("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string[] GridText
		{
			get
			{
				return m_grid.Text;
			}

			set
			{
				if (DoGrid)
				{
					m_grid.Text = value;
				}
			}
		}
		[Category("Grid")]
		[Description("")]
		public bool GridVisible
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_grid.Visible;
			}

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (DoGrid)
				{
					m_grid.Visible = value;
				}
			}
		}
		[Category("Grid")]
		[Description("")]
		public Agilent.SA.Graph.DrawEngine.GridDrawType GridXLineType
		{
			get
			{
				return m_grid.XLineType;
			}

			set
			{
				if (DoGrid)
				{
					m_grid.XLineType = value;
				}
			}
		}
		[Category("Grid")]
		[Description("")]
		public short GridXTicks
		{
			get
			{
				return m_grid.XTicks;
			}

			set
			{
				if (DoGrid)
				{
					m_grid.XTicks = value;
				}
			}
		}
		[Category("Grid")]
		[Description("")]
		public double GridXMaxDecades
		{
			get
			{
				return m_grid.XMaxDecades;
			}

			set
			{
				if (DoGrid)
				{
					m_grid.XMaxDecades = value;
				}
			}
		}
		[Category("Grid")]
		[Description("")]
		public Agilent.SA.Graph.DrawEngine.GridDrawType GridYLineType
		{
			get
			{
				return m_grid.YLineType;
			}

			set
			{
				if (DoGrid)
				{
					m_grid.YLineType = value;
				}
			}
		}
		[Category("Grid")]
		[Description("")]
		public short GridYTicks
		{
			get
			{
				return m_grid.YTicks;
			}

			set
			{
				if (DoGrid)
				{
					m_grid.YTicks = value;
				}
			}
		}
		/// <summary>
		/// Same ShouldSerialize convention as above: the designer always writes out the
		/// GridDataPerimeter property.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool ShouldSerializeGridDataPerimeter ()
		{
			return true;
		}
		#endregion
		#region --- Mkr[n] ---
		[Category("Marker")]
		[Description("")]
		public Color MkrColor
		{
			get
			{
				// With no markers, the getters return fixed defaults without creating one: Red
				// here, true for IsOnDataPoint, Auto for Shape and false for Visible.
				if (m_markers.Count < 1)
				{
					return Color.Red;
				}
				else
				{
					return m_markers[0].Color;
				}
			}

			set
			{
				if (DoMkr)
				{
					// Setters create the first marker when the count is below 1, so setting a Mkr*
					// property on an empty collection leaves the count at 1.
					if (m_markers.Count < 1)
					{
						m_markers.Count = 1;
					}
					// The color is set through the Markers collection's own Color property, not on
					// m_markers[0] as the other Mkr* setters do.
					m_markers.Color = value;
				}
			}
		}
		[Category("Marker")]
		[Description("")]
		public bool MkrIsOnDataPoint
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				if (m_markers.Count < 1)
				{
					return true;
				}
				else
				{
					return m_markers[0].IsOnDataPoint;
				}
			}

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (DoMkr)
				{
					if (m_markers.Count < 1)
					{
						m_markers.Count = 1;
					}
					m_markers[0].IsOnDataPoint = value;
				}
			}
		}
		[Category("Marker")]
		[Description("")]
		public Agilent.SA.Graph.DrawEngine.MkrShapeType MkrShape
		{
			get
			{
				if (m_markers.Count < 1)
				{
					return MkrShapeType.Auto;
				}
				else
				{
					return m_markers[0].Shape;
				}
			}

			set
			{
				if (DoMkr)
				{
					if (m_markers.Count < 1)
					{
						m_markers.Count = 1;
					}
					m_markers[0].Shape = value;
				}
			}
		}
		[Category("Marker")]
		[Description("")]
		public bool MkrVisible
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				if (m_markers.Count < 1)
				{
					return false;
				}
				else
				{
					return m_markers[0].Visible;
				}
			}

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (DoMkr)
				{
					if (m_markers.Count < 1)
					{
						m_markers.Count = 1;
					}
					m_markers[0].Visible = value;
				}
			}
		}
		#endregion
		#region --- Markers ---
		/// <summary>
		/// Gated by the Markers bit, unlike the Mkr* properties, which use the Mkr bit.
		/// </summary>
		[Category("Markers")]
		[Description("")]
		[DefaultValue(1)]
		public int MkrsCount
		{
			get
			{
				return m_markers.Count;
			}

			set
			{
				if (DoMkrs)
				{
					m_markers.Count = value;
				}
			}
		}
		[Category("Markers")]
		[Description("")]
		[DefaultValue(true)]
		public bool MkrsIsAnnotVisible
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_markers.IsAnnotVisible;
			}

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (DoMkrs)
				{
					m_markers.IsAnnotVisible = value;
				}
			}
		}
		[Category("Markers")]
		[Description("")]
		[DefaultValue(true)]
		public bool MkrsIsKeyEnable
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_markers.IsKeyEnable;
			}

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (DoMkrs)
				{
					m_markers.IsKeyEnable = value;
				}
			}
		}
		[Category("Markers")]
		[Description("")]
		[DefaultValue(true)]
		public bool MkrsIsMouseEnable
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_markers.IsMouseEnable;
			}

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (DoMkrs)
				{
					m_markers.IsMouseEnable = value;
				}
			}
		}
		[Category("Markers")]
		[Description("")]
		[DefaultValue(0.0f)]
		public float MkrsLineWidth
		{
			get
			{
				return m_markers.LineWidth;
			}

			set
			{
				if (DoMkrs)
				{
					m_markers.LineWidth = value;
				}
			}
		}
		[Category("Markers")]
		[Description("")]
		[DefaultValue(false)]
		public bool MkrsIsCustom
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_markers.IsCustom;
			}

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (DoMkrs)
				{
					m_markers.IsCustom = value;
				}
			}
		}
		#endregion
		#region --- Scale ---
		[Category("Scale")]
		[Description("")]
		public Agilent.SA.Graph.DrawEngine.XCoordType SclXCoordinate
		{
			get
			{
				return m_scale.XCoordinate;
			}

			set
			{
				// The Scale setters are gated by the Scale bit. No ordering between min and max
				// values is checked here.
				if (DoScl)
				{
					m_scale.XCoordinate = value;
				}
			}
		}
		[Category("Scale")]
		[Description("")]
		public double SclXDataMax
		{
			get
			{
				return m_scale.XDataMax;
			}

			set
			{
				if (DoScl)
				{
					m_scale.XDataMax = value;
				}
			}
		}
		[Category("Scale")]
		[Description("")]
		public double SclXDataMin
		{
			get
			{
				return m_scale.XDataMin;
			}

			set
			{
				if (DoScl)
				{
					m_scale.XDataMin = value;
				}
			}
		}
		[Category("Scale")]
		[Description("")]
		public Agilent.SA.Graph.DrawEngine.XAxisType SclXStyle
		{
			get
			{
				return m_scale.XStyle;
			}

			set
			{
				if (DoScl)
				{
					m_scale.XStyle = value;
				}
			}
		}
		[Category("Scale")]
		[Description("")]
		public Agilent.SA.Graph.DrawEngine.YCoordType SclYCoordinate
		{
			get
			{
				return m_scale.YCoordinate;
			}

			set
			{
				if (DoScl)
				{
					m_scale.YCoordinate = value;
				}
			}
		}
		[Category("Scale")]
		[Description("")]
		public double SclYMax
		{
			get
			{
				return m_scale.YMax;
			}

			set
			{
				if (DoScl)
				{
					m_scale.YMax = value;
				}
			}
		}
		[Category("Scale")]
		[Description("")]
		public double SclYMin
		{
			get
			{
				return m_scale.YMin;
			}

			set
			{
				if (DoScl)
				{
					m_scale.YMin = value;
				}
			}
		}
		[Category("Scale")]
		[Description("")]
		public Agilent.SA.Graph.DrawEngine.YAxisType SclYStyle
		{
			get
			{
				return m_scale.YStyle;
			}

			set
			{
				if (DoScl)
				{
					m_scale.YStyle = value;
				}
			}
		}
		#endregion
		#endregion
		#endregion

		/// <summary>
		/// Does not call base, so WinForms never erases the background before painting; nothing is
		/// drawn here.
		/// </summary>
		protected override void OnPaintBackground (PaintEventArgs pevent)
		{
		}

		unsafe protected override void OnKeyDown (System.Windows.Forms.KeyEventArgs e)
		{
			// Arrow-style keys reach the markers only when the byte at offset 1 of the trace is
			// nonzero; base handling still runs afterwards.
			if (0 != *((byte*)m_trc + 1))
			{
				m_markers.KeyDown(e.KeyCode, e.Control);
			}
			base.OnKeyDown(e);
		}

		protected override void OnGotFocus (EventArgs e)
		{
			// With translation disabled this stores null, which also clears any other control that
			// held s_focusCtl.
			DrawEngineCtl ctl = (!m_isKeyTranslateEnable) ? null : this;
			s_focusCtl = ctl;
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus (EventArgs e)
		{
			// Clears the static only if this control still owns it, so it does not undo focus
			// already taken by another control.
			if (this == s_focusCtl)
			{
				s_focusCtl = null;
			}
			base.OnLostFocus(e);
		}

		unsafe protected override void OnMouseWheel (MouseEventArgs e)
		{
			// Wheel movement is turned into repeated marker key presses when the byte at offset 0
			// of the trace is nonzero.
			if (0 != *(byte*)m_trc)
			{
				// Steps are Delta / 120 with integer division. A Delta of 240 gives two Right
				// presses and -360 gives three Left presses. A partial notch such as 60 gives 0
				// and moves nothing.
				if (0 < (e.Delta / 120))
				{
					for (int count = (e.Delta / 120); 0 < count; count--)
					{
						m_markers.KeyDown(Keys.Right, false /* ctrl */);
					}
				}

				if (0 > (e.Delta / 120))
				{
					for (int count = -(e.Delta / 120); 0 < count; count--)
					{
						m_markers.KeyDown(Keys.Left, false /* ctrl */);
					}
				}
			}
			base.OnMouseWheel(e);
		}

		protected override void OnMouseUp (MouseEventArgs e)
		{
			if (MouseButtons.Left == e.Button)
			{
				// Only a left-button release clears the pressed flag; other buttons leave it as it
				// is.
				m_bMouseDown = false;
			}
			base.OnMouseUp(e);
		}

		unsafe protected override void OnBackColorChanged (EventArgs e)
		{
			Color color;
			// The colour is packed with blue in the high byte and red in the low byte, the byte
			// order of a Win32 COLORREF, and alpha is dropped. For example, R=0x12, G=0x34, B=0x56
			// becomes 0x563412 at byte offset 1228.
			color = BackColor;
			*(int*)((byte*)m_trc + 1228) = color.B << 16 | color.G << 8 | color.R;
			InvalidateControl();
			base.OnBackColorChanged (e);
		}

		unsafe protected override void OnForeColorChanged (EventArgs e)
		{
			Color color;
			// Packed the same way as the back colour and stored at byte offset 1232.
			color = ForeColor;
			* (int*) ((byte*)m_trc + 1232) = color.B << 16 | color.G << 8 | color.R;
			InvalidateControl();
			base.OnForeColorChanged (e);
		}

		unsafe protected override void OnFontChanged (EventArgs e)
		{
			// The trace's font slot at byte offset 16 must be updated right after NewFont, or
			// native drawing would keep using the deleted handle.
			NewFont();
			*(int*)((byte*)m_trc + 16) = (int)m_hFont;
			InvalidateControl();
			base.OnFontChanged (e);
		}

		/// <summary>
		/// Raise the DrawBeforeBackground event.
		/// </summary>
		protected virtual void OnDrawBeforeBackground (DrawTraceEventArgs e)
		{
			// Each On* raiser returns early when nothing is subscribed, so derived classes that
			// override it can add behaviour even with no handlers.
			if (null == DrawBeforeBackground)
			{
				return;
			}
			raise_DrawBeforeBackground(this, e);
		}

		/// <summary>
		/// Raise the DrawAfterBackground event.
		/// </summary>
		protected virtual void OnDrawAfterBackground (DrawTraceEventArgs e)
		{
			if (null == DrawAfterBackground)
			{
				return;
			}
			raise_DrawAfterBackground(this, e);
		}

		/// <summary>
		/// Raise the DrawBeforeData event.
		/// </summary>
		protected virtual void OnDrawBeforeData (DrawTraceEventArgs e)
		{
			if (null == DrawBeforeData)
			{
				return;
			}
			raise_DrawBeforeData(this, e);
		}

		/// <summary>
		/// Raise the DrawAfterData event.
		/// </summary>
		protected virtual void OnDrawAfterData (DrawTraceEventArgs e)
		{
			if (null == DrawAfterData)
			{
				return;
			}
			raise_DrawAfterData(this, e);
		}

		/// <summary>
		/// Raise the DrawBeforeDataTrace event.
		/// </summary>
		protected virtual void OnDrawBeforeDataTrace (DrawTraceEventArgs e)
		{
			if (null == DrawBeforeDataTrace)
			{
				return;
			}
			raise_DrawBeforeDataTrace(this, e);
		}

		/// <summary>
		/// Raise the DrawAfterDataTrace event.
		/// </summary>
		protected virtual void OnDrawAfterDataTrace (DrawTraceEventArgs e)
		{
			if (null == DrawAfterDataTrace)
			{
				return;
			}
			raise_DrawAfterDataTrace(this, e);
		}

		/// <summary>
		/// Raise the DrawBeforeMarker event.
		/// </summary>
		protected virtual void OnDrawBeforeMarker (DrawTraceEventArgs e)
		{
			if (null == DrawBeforeMarker)
			{
				return;
			}
			raise_DrawBeforeMarker(this, e);
		}

		/// <summary>
		/// Raise the DrawAfterMarker event.
		/// </summary>
		protected virtual void OnDrawAfterMarker (DrawTraceEventArgs e)
		{
			if (null == DrawAfterMarker)
			{
				return;
			}
			raise_DrawAfterMarker(this, e);
		}

		/// <summary>
		/// Raise the DrawCustomMarker event.
		/// </summary>
		protected virtual void OnDrawCustomMarker (DrawTraceEventArgs e)
		{
			if (null == DrawCustomMarker)
			{
				return;
			}
			raise_DrawCustomMarker(this, e);
		}

		/// <summary>
		/// Protected setters for the object wrappers. A null argument is ignored, so the field is
		/// never cleared through them.
		/// </summary>
		protected void SetCAnnotation(Annotation value)
		{
			if (value != null)
			{
				m_ann = value;
			}
		}

		protected void SetCData(Data value)
		{
			if (value != null)
			{
				m_data = value;
			}
		}

		protected void SetCDraw(Draw value)
		{
			if (value != null)
			{
				m_draw = value;
			}
		}

		protected void SetCGrid(Grid value)
		{
			if (value != null)
			{
				m_grid = value;
			}
		}

		protected void SetCMap(Agilent.SA.Graph.DrawEngine.Map value)
		{
			if (value != null)
			{
				m_map = value;
			}
		}

		protected void SetCMarkers(Markers value)
		{
			if (value != null)
			{
				m_markers = value;
			}
		}

		protected void SetCScale(Scale value)
		{
			if (value != null)
			{
				m_scale = value;
			}
		}

		#region --- EventHandler ---
		/// <summary>
		/// Occurs every time before the background part of the display is drawn.
		/// </summary>
		[Category("Appearance")]
		[Description("")]
		public event DrawBeforeBackgroundEventHandler DrawBeforeBackground;

		/// <summary>
		/// Raises the <see cref="DrawBeforeBackground"/> event.
		/// </summary>
		protected void raise_DrawBeforeBackground(object sender, DrawTraceEventArgs e)
		{
			// The delegate is copied to a local before the null check, so an unsubscribe on
			// another thread between check and call cannot leave a null delegate to invoke. The
			// other raise_* methods follow the same pattern.
			DrawBeforeBackgroundEventHandler pDrawBeforeBackgroundEvent = DrawBeforeBackground;
			if (null != pDrawBeforeBackgroundEvent)
			{
				pDrawBeforeBackgroundEvent(sender, e);
			}
		}

		/// <summary>
		/// Occurs every time after the background part of the display is drawn.
		/// </summary>
		[Category("Appearance")]
		[Description("")]
		public event DrawAfterBackgroundEventHandler DrawAfterBackground;

		/// <summary>
		/// Raises the <see cref="DrawAfterBackground"/> event.
		/// </summary>
		protected void raise_DrawAfterBackground(object sender, DrawTraceEventArgs e)
		{
			DrawAfterBackgroundEventHandler pDrawAfterBackgroundEvent = DrawAfterBackground;
			if (null != pDrawAfterBackgroundEvent)
			{
				pDrawAfterBackgroundEvent(sender, e);
			}
		}

		/// <summary>
		/// Occurs every time before the measured data is drawn.
		/// </summary>
		[Category("Appearance")]
		[Description("")]
		public event DrawBeforeDataEventHandler DrawBeforeData;

		/// <summary>
		/// Raises the <see cref="DrawBeforeData"/> event.
		/// </summary>
		protected void raise_DrawBeforeData(object sender, DrawTraceEventArgs e)
		{
			DrawBeforeDataEventHandler pDrawBeforeDataEvent = DrawBeforeData;
			if (null != pDrawBeforeDataEvent)
			{
				pDrawBeforeDataEvent(sender, e);
			}
		}

		/// <summary>
		/// Occurs every time after the measured data is drawn.
		/// </summary>
		[Category("Appearance")]
		[Description("")]
		public event DrawAfterDataEventHandler DrawAfterData;

		/// <summary>
		/// Raises the <see cref="DrawAfterData"/> event.
		/// </summary>
		protected void raise_DrawAfterData(object sender, DrawTraceEventArgs e)
		{
			DrawAfterDataEventHandler pDrawAfterDataEvent = DrawAfterData;
			if (null != pDrawAfterDataEvent)
			{
				pDrawAfterDataEvent(sender, e);
			}
		}

		/// <summary>
		/// Occurs every time before a single measured data trace is drawn.
		/// </summary>
		[Category("Appearance")]
		[Description("")]
		public event DrawBeforeDataTraceEventHandler DrawBeforeDataTrace;

		/// <summary>
		/// Raises the <see cref="DrawBeforeDataTrace"/> event.
		/// </summary>
		protected void raise_DrawBeforeDataTrace(object sender, DrawTraceEventArgs e)
		{
			DrawBeforeDataTraceEventHandler pDrawBeforeDataTraceEvent = DrawBeforeDataTrace;
			if (null != pDrawBeforeDataTraceEvent)
			{
				pDrawBeforeDataTraceEvent(sender, e);
			}
		}

		/// <summary>
		/// Occurs every time after a single measured data trace is drawn.
		/// </summary>
		[Category("Appearance")]
		[Description("")]
		public event DrawAfterDataTraceEventHandler DrawAfterDataTrace;

		/// <summary>
		/// Raises the <see cref="DrawAfterDataTrace"/> event.
		/// </summary>
		protected void raise_DrawAfterDataTrace(object sender, DrawTraceEventArgs e)
		{
			DrawAfterDataTraceEventHandler pDrawAfterDataTraceEvent = DrawAfterDataTrace;
			if (null != pDrawAfterDataTraceEvent)
			{
				pDrawAfterDataTraceEvent(sender, e);
			}
		}

		/// <summary>
		/// Occurs every time before the marker and annotation parts of the display are drawn.
		/// </summary>
		[Category("Appearance")]
		[Description("")]
		public event DrawBeforeMarkerEventHandler DrawBeforeMarker;

		/// <summary>
		/// Raises the <see cref="DrawBeforeMarker"/> event.
		/// </summary>
		protected void raise_DrawBeforeMarker(object sender, DrawTraceEventArgs e)
		{
			DrawBeforeMarkerEventHandler pDrawBeforeMarkerEvent = DrawBeforeMarker;
			if (null != pDrawBeforeMarkerEvent)
			{
				pDrawBeforeMarkerEvent(sender, e);
			}
		}

		/// <summary>
		/// Occurs every time after the marker and annotation parts of the display are drawn.
		/// </summary>
		[Category("Appearance")]
		[Description("")]
		public event DrawAfterMarkerEventHandler DrawAfterMarker;

		/// <summary>
		/// Raises the <see cref="DrawAfterMarker"/> event.
		/// </summary>
		protected void raise_DrawAfterMarker(object sender, DrawTraceEventArgs e)
		{
			DrawAfterMarkerEventHandler pDrawAfterMarkerEvent = DrawAfterMarker;
			if (null != pDrawAfterMarkerEvent)
			{
				pDrawAfterMarkerEvent(sender, e);
			}
		}

		/// <summary>
		/// Occurs every time when the marker's Custom property is set.
		/// </summary>
		[Category("Appearance")]
		[Description("")]
		public event DrawCustomMarkerEventHandler DrawCustomMarker;

		/// <summary>
		/// Raises the <see cref="DrawCustomMarker"/> event.
		/// </summary>
		protected void raise_DrawCustomMarker(object sender, DrawTraceEventArgs e)
		{
			DrawCustomMarkerEventHandler pDrawCustomMarkerEvent = DrawCustomMarker;
			if (null != pDrawCustomMarkerEvent)
			{
				pDrawCustomMarkerEvent(sender, e);
			}
		}
		#endregion
	} // public class DrawEngineCtl

} // namespace Agilent.SA.Graph.DrawEngine
