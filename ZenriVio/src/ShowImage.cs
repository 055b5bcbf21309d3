/*
 * Shows one image file in a form with a caption and a toolbar, and can flash nearly pure red
 * pixels by swapping the picture between the loaded image and a derived composite. SetImage stores
 * the file name and caption, and mUpdateImage loads the file into the 24bpp bitmap Image1 and
 * drops any earlier Image2. The flash button starts an 800 ms timer, and each tick calls
 * mAnimateImage to swap the picture. The first swap after a load builds Image2 through
 * ComputeImage2, which chains RedOnly, Smooth and EdgeDetectHomogenity. The zoom buttons scale the
 * whole form by 1.5.
 */
using System;
using TestStepLib;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Collections;
using AgtAppUtilClass;

namespace ZenriVio
{
	/// <summary>
	/// Summary description for ShowImage.
	/// </summary>
	public class ShowImage : AppFormBase
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox picImage;
		private System.Windows.Forms.Label lblCaption;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton btnFlash;
		private System.Windows.Forms.ToolBarButton btnZoomIn;
		private System.Windows.Forms.ToolBarButton btnZoomOut;

		/// <summary>
		/// Holds the loaded picture redrawn as 24bpp, which is the pixel format the pixel loops
		/// lock it with; it is reused when a new file has the same size.
		/// </summary>
		private Bitmap	Image1;
		private System.Windows.Forms.Timer timer1;
        /// <summary>
        /// Composite shown on alternate flash ticks; null until the first flash after each load,
        /// which is how mAnimateImage knows to rebuild it.
        /// </summary>
        private Bitmap Image2;

		private string	mFilename, mCaption;
		/// <summary>
		/// Mirrors btnFlash.Pushed and decides whether mAnimateImage alternates images or shows
		/// only Image1.
		/// </summary>
		private bool	mFlashing;
		
		public ShowImage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				// Frees whichever bitmap the picture box shows at close.
				if (picImage != null && picImage.Image != null) 
				{
					picImage.Image.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ShowImage));
            this.picImage = new System.Windows.Forms.PictureBox();
            this.lblCaption = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.btnFlash = new System.Windows.Forms.ToolBarButton();
            this.btnZoomIn = new System.Windows.Forms.ToolBarButton();
            this.btnZoomOut = new System.Windows.Forms.ToolBarButton();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // picImage
            // 
            this.picImage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.picImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.picImage.Location = new System.Drawing.Point(0, 51);
            this.picImage.Name = "picImage";
            this.picImage.Size = new System.Drawing.Size(392, 222);
            this.picImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picImage.TabIndex = 0;
            this.picImage.TabStop = false;
            // 
            // lblCaption
            // 
            this.lblCaption.BackColor = System.Drawing.SystemColors.ControlDark;
            this.lblCaption.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblCaption.Location = new System.Drawing.Point(0, 0);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(392, 23);
            this.lblCaption.TabIndex = 1;
            this.lblCaption.Text = "label1";
            this.lblCaption.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // toolBar1
            // 
            this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.btnFlash,
            this.btnZoomIn,
            this.btnZoomOut});
            this.toolBar1.ButtonSize = new System.Drawing.Size(16, 16);
            this.toolBar1.DropDownArrows = true;
            this.toolBar1.ImageList = this.imageList1;
            this.toolBar1.Location = new System.Drawing.Point(0, 23);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ShowToolTips = true;
            this.toolBar1.Size = new System.Drawing.Size(392, 28);
            this.toolBar1.TabIndex = 2;
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // btnFlash
            // 
            this.btnFlash.ImageIndex = 0;
            this.btnFlash.ToolTipText = "Flash Red Pixels";
            // 
            // btnZoomIn
            // 
            this.btnZoomIn.ImageIndex = 1;
            // 
            // btnZoomOut
            // 
            this.btnZoomOut.ImageIndex = 2;
            // 
            // timer1
            // 
            this.timer1.Interval = 800;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // ShowImage
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(392, 273);
            this.Controls.Add(this.picImage);
            this.Controls.Add(this.toolBar1);
            this.Controls.Add(this.lblCaption);
            this.Name = "ShowImage";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ShowImage";
            this.Resize += new System.EventHandler(this.ShowImage_Resize);
            this.ResumeLayout(false);

		}

        //===============================================================
        public static unsafe bool EdgeDetectHomogenity(Bitmap b, Bitmap bOut, byte nThreshold)
        {
            //Clone bitmap for memory work, because we can't return a different 
            //bitmap b from the function
            Bitmap tmp = (Bitmap)b.Clone();

            //Lock source Bitmaps for speed
            System.Drawing.Imaging.BitmapData bd  = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            System.Drawing.Imaging.BitmapData bdt = tmp.LockBits(new Rectangle(0, 0, b.Width, b.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            System.Drawing.Imaging.BitmapData bdOut= bOut.LockBits(new Rectangle(0, 0, b.Width, b.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            int pit = bd.Stride;
            IntPtr Scan0 = bd.Scan0;
            IntPtr Scan0t = bdt.Scan0;
            IntPtr Scan0out = bdOut.Scan0;

            byte * p    = (byte *)(void *)Scan0;
            byte * pt   = (byte*)(void*)Scan0t;
            byte* pout = (byte*)(void*)Scan0out;

            // Bytes left over at the end of each row, since Stride is rounded up. For example, a
            // width of 5 gives 15 pixel bytes; with a stride of 16 the pad is 1.
            int pad = pit - b.Width * 3;

            bool bPatch = false;
            for(int i=0; i < b.Height; i++)
            {
                for(int j=0; j < b.Width; j++)
                {
                    // Reads offset 2 of the clone of b, which is the red byte in GDI+'s blue,
                    // green, red layout. Any nonzero value paints the pixel with a fixed color;
                    // otherwise the pixel is copied from bOut.
                    bPatch = *(pt + 2) > 0;
                    if (bPatch != false)
                    {
                        *p       = 226;
                        *(p + 1) = 249;
                        *(p + 2) = 23;
                    }
                    else
                    {
                        *p       = *(pout);
                        *(p + 1) = *(pout+1);
                        *(p + 2) = *(pout + 2);
                    }

                    p+=3;
                    pt+=3;
                    pout += 3;

                }
                //at the end of the line adjust offset
                p+=pad;
                // All three pointers use the pad from b's stride. The bitmaps share width and
                // format, so their rows line up.
                pt+=pad;
                pout += pad;
                
            }
            b.UnlockBits(bd);
            tmp.UnlockBits(bdt);
            bOut.UnlockBits(bdOut);

            return true;
        }

        //===============================================================
        public static bool Smooth(Bitmap b, int nWeight)
        {
            BitmapFilter.Smooth(b, 10);
            return BitmapFilter.Smooth(b, 10);
        }

        //===============================================================
        public unsafe void RedOnly(Bitmap Image1, Bitmap Image2)
        {
            //lock Images for speed
            System.Drawing.Imaging.BitmapData bd = Image2.LockBits(new Rectangle(0, 0, Image1.Width, Image1.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            // Image1 is the source read through pb, and Image2 is the stencil written through p.
            System.Drawing.Imaging.BitmapData bds = Image1.LockBits(new Rectangle(0, 0, Image1.Width, Image1.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            //get image buffers
            IntPtr Scan0 = bd.Scan0;
            int i, j;
            int pit = bd.Stride;
            IntPtr Scan0b = bds.Scan0;

            byte * p = (byte*)(void*)Scan0;
            byte * pb = (byte*)(void*)Scan0b;

            int padding = pit - Image1.Width * 3;
            int width = Image1.Width;
            int height = Image1.Height;

            double redWeight =	0.299, // y.r,
				    greenWeight	=	0.587, // y.g,
				    blueWeight = 	0.114; // y.b;

            for(i=0; i < height; i++)
            {
                for(j=0; j < width; j++)
                {
                    byte red, green, blue;
                    
                    red = *(pb);
                    green = *(pb+1);
                    blue = *(pb+2);

                    //where red
                    if (blue > 250 && red < 5 && green < 5)
                    {
                        //mark red
                        *p       = 0;
                        *(p + 1) = 0;
                        *(p + 2) = 0xff;
                    }

                    p+=3;
                    pb+=3;

                }
                //at the end of the line adjust offset
                p+=padding;
                pb+=padding;
                
            }

            Image1.UnlockBits(bds);
            Image2.UnlockBits(bd);
        }

        //===========================================================
        public void ComputeImage2()
        {
            int			redWinCount	= 0;
            ArrayList	blueRects = new ArrayList(100);
            Color		redColor = Color.Red;

            redColor.ToArgb();

            Pen			p = new Pen(Color.FromArgb((60),redColor),1);
            Brush		blueBrush = new SolidBrush(Color.FromArgb((100),Color.Blue));	
       
            Graphics g = Graphics.FromImage(Image1);

            // create stencil image
            Image2 = new Bitmap(Image1.Width, Image1.Height, PixelFormat.Format24bppRgb);
            // Image2 first receives red marks where Image1 is nearly pure red.
            RedOnly(Image1, Image2);

            Smooth(Image2, 5);
            // Overwrites Image2 so that pixels whose red byte is nonzero after smoothing get the
            // fixed patch color, and all other pixels take Image1's value.
            EdgeDetectHomogenity(Image2, Image1, 50);
        }
	
		public void SetImage(string filename, string caption)
		{
			mFilename = filename;
			mCaption = caption;
			mUpdateImage();
		}

		private void mUpdateImage()
		{
		    try 
			{
				// The picture box is cleared before Image2 is disposed, so it never holds a
				// disposed bitmap.
				picImage.Image = null;
				if (Image2 != null)
				{
					Image2.Dispose();
					// Resetting Image2 to null makes the next flash recompute the composite for
					// the new file.
					Image2 = null;
				}
                TestStepLib.Settings settings = TestStepLib.Settings.GetInstance();
                // Since mFilename is fully resolved in paths.ini file, it may not be relative to 
                // the ProjectDir.  To handle this, call AgtAppUtilClass.Utils.GetFile() to return
                // the file specified by mFilename if it exists, or try to find ProjectDir + mFilename
                // otherwise.
                Image image = Image.FromFile(AgtAppUtilClass.Utils.GetFile(settings.ProjectDir, mFilename));
                
                //make the image bitmap big enough for image
				if (Image1 == null || Image1.Width != image.Width || Image1.Height != image.Height)
					Image1 = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb);

				Graphics g = Graphics.FromImage(Image1);
				// SourceCopy replaces every pixel of a reused Image1 instead of blending with the
				// previous image.
				g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
				ImageAttributes ia = new ImageAttributes();
				ia.SetNoOp();
				g.DrawImage(image, new System.Drawing.Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, ia);
				// The loaded image is drawn into Image1 and then disposed, so the file is not kept
				// open by the displayed bitmap.
				image.Dispose();
				g.Dispose();
				picImage.Image = Image1;
		        lblCaption.Text = mCaption;
				this.Text = mCaption;
			}
			catch (System.IO.FileNotFoundException) 
			{
				picImage.Image = null;
		        lblCaption.Text = "File Not Found: " + mFilename;
			}
		}

		private void ShowImage_Resize(object sender, System.EventArgs e)
		{
	
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if (e.Button == btnFlash) 
			{
				btnFlash.Pushed = !btnFlash.Pushed;
				mFlashing = btnFlash.Pushed;
				// The timer runs only while the button is pushed. The immediate call shows the
				// first swap, or restores Image1 when flashing stops.
				timer1.Enabled = mFlashing;
                mAnimateImage();
            }
			else if (e.Button == btnZoomIn) 
			{
				System.Drawing.Size sizeDelta = new Size((int)(Size.Width*1.5), (int)(Size.Height*1.5));
                // Grows the form by 1.5 in each direction; for example, a 400x300 form becomes
                // 600x450.
                Size = new Size((int)(Size.Width * 1.5), (int)(Size.Height * 1.5));
            }
			else if (e.Button == btnZoomOut) 
			{
				Size sizeDelta = new Size((int)(Size.Width*1.0/1.5), (int)(Size.Height*1.0/1.5));
                // Shrinking stops once the result would not exceed 100 pixels in height. A height
                // of 150 gives exactly 100, so the size is left unchanged.
                if (sizeDelta.Height > 100)
                {
                    Size = sizeDelta;
                }
                
            }
		}
		private void mAnimateImage()
		{
			if (mFlashing) 
			{
				// Each call while flashing flips between Image1 and Image2. Image2 is built only
				// when it is null, behind a wait message, because the pixel passes can take a
				// while.
				if (picImage.Image == Image1) 
				{
					// create stencil image
					if (Image2 == null) 
					{
					    PleaseWaitCancelling waitCancel = new PleaseWaitCancelling();
    					waitCancel.SetMessage("Processing Image");
                        waitCancel.Show();
                        waitCancel.Update();

                        ComputeImage2();

                        waitCancel.Close();
                    }
					picImage.Image = Image2;
				} 
				else 
				{
					picImage.Image = Image1;
				}
			}
			else
			{
			   	picImage.Image = Image1;
            }

        }

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// Called every 800 ms while flashing, which produces the blinking.
			mAnimateImage();
		}

	   
	}
}
