/*
 * Scans the whole file system from the root on a background thread into a tree of Folder objects,
 * then paints the current folder as concentric rings in which each subfolder is a sector sized by
 * its share of bytes. While painting, a ClickableArea tree records each ring's radii and each
 * sector's angles, so a pointer position converted to polar coordinates maps back to a folder.
 * Holding still on a sector for two seconds opens a menu to exclude, drill into or open that
 * folder, and toolbar buttons move to the root or parent, clear exclusions, rescan or show About.
 * The scan thread and the hold timer reach the UI only through Invoke.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;

namespace ThrottleStorage
{
	public class Form1 : Form
	{
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.FolderSelected = new System.Windows.Forms.Label();
			this.context = new System.Windows.Forms.ContextMenu();
			this.menuExclude = new System.Windows.Forms.MenuItem();
			this.menuAnalize = new System.Windows.Forms.MenuItem();
			this.menuOpen = new System.Windows.Forms.MenuItem();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.toolRoot = new System.Windows.Forms.ToolBarButton();
			this.toolBack = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.toolExclusion = new System.Windows.Forms.ToolBarButton();
			this.tools = new System.Windows.Forms.ImageList();
			this.refresh = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.toolAbout = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
			this.Tooltip = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// FolderSelected
			// 
			this.FolderSelected.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
			this.FolderSelected.Location = new System.Drawing.Point(0, 0);
			this.FolderSelected.Name = "FolderSelected";
			this.FolderSelected.Size = new System.Drawing.Size(5000, 15);
			this.FolderSelected.Text = "label1";
			// 
			// context
			// 
			this.context.MenuItems.Add(this.menuExclude);
			this.context.MenuItems.Add(this.menuAnalize);
			this.context.MenuItems.Add(this.menuOpen);
			this.context.Popup += new System.EventHandler(this.context_Popup);
			// 
			// menuExclude
			// 
			this.menuExclude.Text = "Exclude from report";
			this.menuExclude.Click += new System.EventHandler(this.menuExclude_Click);
			// 
			// menuAnalize
			// 
			this.menuAnalize.Text = "Analize";
			this.menuAnalize.Click += new System.EventHandler(this.menuAnalize_Click);
			// 
			// menuOpen
			// 
			this.menuOpen.Text = "Open";
			this.menuOpen.Click += new System.EventHandler(this.menuOpen_Click);
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolRoot,
            this.toolBack,
            this.toolBarButton2,
            this.refresh,
            this.toolBarButton1,
            this.toolExclusion,
            this.toolBarButton4,
            this.toolAbout});
			this.toolBar1.ImageList = this.tools;
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// toolRoot
			// 
			this.toolRoot.ImageIndex = 0;
			this.toolRoot.ToolTipText = "Go to root";
			// 
			// toolBack
			// 
			this.toolBack.ImageIndex = 2;
			this.toolBack.ToolTipText = "Go to parent folder";
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolExclusion
			// 
			this.toolExclusion.DropDownMenu = this.context;
			this.toolExclusion.ImageIndex = 1;
			this.toolExclusion.ToolTipText = "Clear exclusion list";
			// 
			// tools
			// 
			this.tools.Images.Clear();
			this.tools.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource"))));
			this.tools.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource1"))));
			this.tools.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource2"))));
			this.tools.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource3"))));
			this.tools.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource4"))));
			// 
			// refresh
			// 
			this.refresh.ImageIndex = 3;
			this.refresh.ToolTipText = "Refresh";
			// 
			// toolBarButton2
			// 
			this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolAbout
			// 
			this.toolAbout.ImageIndex = 4;
			this.toolAbout.ToolTipText = "About";
			// 
			// toolBarButton4
			// 
			this.toolBarButton4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// Tooltip
			// 
			this.Tooltip.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.Tooltip.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
			this.Tooltip.Location = new System.Drawing.Point(0, 253);
			this.Tooltip.Name = "Tooltip";
			this.Tooltip.Size = new System.Drawing.Size(240, 15);
			this.Tooltip.Text = "Tap&&hold on a sector to display folder options";
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.Tooltip);
			this.Controls.Add(this.FolderSelected);
			this.Controls.Add(this.toolBar1);
			this.MinimizeBox = false;
			this.Name = "Form1";
			this.Text = "ThrottleStorage";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseUp);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseMove);
			this.ResumeLayout(false);

		}
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.ComponentModel.IContainer components = null;
		#endregion

		/// <summary>
		/// Static so the nested Folder constructor can post the path being scanned; it is assigned
		/// before InitializeComponent and before any Folder exists.
		/// </summary>
		private static Form1 instance;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			instance = this;
			InitializeComponent();
		}

		private delegate void VoidDelegate();
		/// <summary>
		/// Number of rings drawn outside the centre disk; recursion stops at this depth.
		/// </summary>
		private int maxlevels = 5;
		/// <summary>
		/// Ring thickness in pixels, recomputed on every paint from the client size.
		/// </summary>
		private int levelsincrease = 30;
		private Folder root;
		private Folder currentroot;

		/// <summary>
		/// Nulling caroot makes the mouse handlers return early and makes OnPaint show
		/// "Loading....", until the scan thread sets currentroot and re-enables the buttons.
		/// </summary>
		private void RefreshFolders()
		{
			foreach (ToolBarButton b in toolBar1.Buttons)
					b.Enabled = false;
			root = null;
			caroot = null;
			currentroot = null;
			// A rescan builds new Folder objects, so the old exclusion list would point at
			// discarded folders.
			excluded.Clear();
			Refresh();
			Thread rth = new Thread(delegate()
			{
				// Closing the window during the scan makes Invoke throw, which ends the scan here.
				try
				{
					// The constructor recurses through every directory before returning, so
					// currentroot is set only once the tree is complete.
					root = new Folder("\\");
					currentroot = root;
					Invoke(new VoidDelegate(delegate()
						{
							foreach (ToolBarButton b in toolBar1.Buttons)
									b.Enabled = true;
							Refresh();
					}));
				}
				catch (Exception) {}
			});
			rth.Start();
		}

		private void Form1_Load(object sender, EventArgs e)
		{
			RefreshFolders();
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground (e);
		}

		ClickableArea caroot;
		protected override void OnPaint(PaintEventArgs e)
		{
			// Example: a 240x268 client gives (240-10)/2/6 = 19 with integer division, so a 19 px
			// centre disk and five 19 px rings reaching radius 114.
			levelsincrease = (Math.Min(ClientSize.Width, ClientSize.Height)-10)/2/(maxlevels+1);
			if (currentroot==null)
				FolderSelected.Text = "Loading....";
			else
			{
				FolderSelected.Text = currentroot.ToString();
				// The click map is rebuilt on each paint, so hit-testing always matches what is on
				// screen.
				caroot = new ClickableArea(0,0,null);
				Bitmap b = new Bitmap(Width, Height);
				Graphics g = Graphics.FromImage(b);
				g.Clear(BackColor);

				// The first ring (0 to levelsincrease) gets one full-circle sector tagged with
				// currentroot, so tapping the centre disk selects the current folder itself.
				caroot.Add(0, levelsincrease, null).Add(0, Math.PI*2, currentroot);

				g.FillEllipse(Brushes.LightGray, new Rectangle(Width/2-levelsincrease, Height/2-levelsincrease, 2*levelsincrease, 2*levelsincrease));
				DrawFolders(currentroot, 0, Math.PI*2, levelsincrease, g, 0);
				g.Dispose();
				e.Graphics.DrawImage(b, 0, 0);
				b.Dispose();
			}
		}

		/// <summary>
		/// Draws one ring for the children of parent, between radius and radius+levelsincrease,
		/// inside the sector that begins at start and spans max radians, then recurses so each
		/// child's children sit directly outside it.
		/// </summary>
		protected void DrawFolders(Folder parent, double start, double max, int radius, Graphics g, int level)
		{
			double angle;
			int outerradius = radius+levelsincrease;
			ImageAttributes transact = new ImageAttributes();
			// Making BackColor transparent lets only the sector pixels of each arc bitmap
			// overwrite what is already drawn.
			transact.SetColorKey(BackColor, BackColor);
			// Add returns the existing ring whose range holds the midpoint, so sectors from every
			// parent at the same depth share a single ring node.
			ClickableArea carea = caroot.Add(radius, outerradius, null);
			Rectangle cR = new Rectangle(Width/2-outerradius, Height/2-outerradius, outerradius*2, outerradius*2);
			int decreaser = 0;
			// FoldersSize counts subfolders only, not files directly in parent; subtracting
			// excluded children lets the visible sectors fill the whole span.
			long foldersize = parent.FoldersSize;
			foreach (Folder f in parent.SubFolders)
			{
				if (f.Exclude)
					foldersize -= f.Size;
			}
			// First pass counts the sectors that will be drawn, so a 0.02 rad gap can be reserved
			// for each; with max=2π and 3 sectors drawn, 2π-0.06 ≈ 6.223 rad is shared out.
			foreach (Folder f in parent.SubFolders)
			{
				angle = (((double)f.Size)/foldersize)*(max-0.02*parent.SubFolders.Count);
				// Sectors of 0.02 rad or less are neither drawn nor clickable. A NaN ratio from a
				// zero foldersize also fails this test.
				if (angle>0.02 && !f.Exclude)
					decreaser++;
			}
			foreach (Folder f in parent.SubFolders)
			{
				// Second pass uses the real gap count; because decreaser ≤ Count, each angle is at
				// least its first-pass value.
				angle = (((double)f.Size)/foldersize)*(max-0.02*decreaser);
				if (angle>0.02 && !f.Exclude)
				{
					// The click area uses the same start and end as the drawn sector.
					carea.Add(start, start+angle, f);
					Bitmap b = PaintArc(start, angle, outerradius, radius, GetColor(start, level));
					
					g.DrawImage(b, cR, 0, 0, outerradius*2, outerradius*2, GraphicsUnit.Pixel, transact);
					if (level+1<maxlevels)
					{
						DrawFolders(f, start, angle, outerradius, g, level+1);
					}
					b.Dispose();
					// Skipping the gap keeps siblings apart both on screen and in the click map,
					// where ranges must not overlap.
					start+=angle+0.02;
				}
			}
			transact.Dispose();
		}

		/// <summary>
		/// Angles run clockwise from 12 o'clock. A coloured disc, two radial edges and an inner
		/// hole are drawn, then BackColor polygons erase everything outside the sector; the
		/// caller's colour key turns BackColor transparent.
		/// </summary>
		protected Bitmap PaintArc(double start, double angle, int radius, int innerradius, Color color)
		{

			// Example with radius 100: start 0 gives (100,0), the top centre; start π/2 gives
			// (200,100), the right edge.
			int sx = (int)((Math.Sin(start)+1)*radius);
			int sy = (int)((-Math.Cos(start)+1)*radius);
			int ex = (int)((Math.Sin(start+angle)+1)*radius);
			int ey = (int)((-Math.Cos(start+angle)+1)*radius);

			Bitmap b = new Bitmap(radius*2, radius*2);
			Graphics g = Graphics.FromImage(b);

			g.Clear(this.BackColor);
			g.FillEllipse(new SolidBrush(color), new Rectangle(0, 0, radius*2-1, radius*2-1));
			g.DrawEllipse(new Pen(Color.Black, 1), new Rectangle(0, 0, radius*2-1, radius*2-1));
			g.DrawLine(new Pen(Color.Black, 2), sx, sy, radius, radius);
			g.DrawLine(new Pen(Color.Black, 2), ex, ey, radius, radius);
			g.FillEllipse(new SolidBrush(BackColor), new Rectangle(radius-innerradius, radius-innerradius, innerradius*2-1, innerradius*2-1));
			g.DrawEllipse(new Pen(Color.Black, 1), new Rectangle(radius-innerradius, radius-innerradius, innerradius*2-1, innerradius*2-1));
			
			// End on the left half: erase the area from the end edge round to 12 o'clock. End on
			// the right half: erase the whole left half plus the right-side area from the end edge
			// down to 6 o'clock.
			if (ex<=radius)
				g.FillPolygon(new SolidBrush(BackColor), new Point[]{new Point(radius, radius), new Point(ex, ey), new Point(0, ey), new Point(0, 0), new Point(radius, 0)});
			else
			{
				g.FillRectangle(new SolidBrush(BackColor), 0, 0, radius, radius*2);
				g.FillPolygon(new SolidBrush(BackColor), new Point[]{new Point(radius, radius), new Point(ex, ey), new Point(radius*2, ey), new Point(radius*2, radius*2), new Point(radius, radius*2)});
			}

			// Mirror of the end mask: start on the right erases from 12 o'clock to the start edge;
			// start on the left erases the whole right half and the left area from 6 o'clock up to
			// the start edge.
			if (sx>=radius)
				g.FillPolygon(new SolidBrush(BackColor), new Point[]{new Point(radius, radius), new Point(sx, sy), new Point(radius*2, sy), new Point(radius*2, 0), new Point(radius, 0)});
			else
			{
				g.FillRectangle(new SolidBrush(BackColor), radius, 0, radius, radius*2);
				g.FillPolygon(new SolidBrush(BackColor), new Point[]{new Point(radius, radius), new Point(sx, sy), new Point(0, sy), new Point(0, radius*2), new Point(radius, radius*2)});
			}
			g.Dispose();
			return b;
		}

		/// <summary>
		/// The hue cycles around the circle in thirds, each blending two channels. b is the floor:
		/// level 0 gives b=128, c=127, and level 4 gives b=25, c=230, so deeper rings are more
		/// saturated. c+b is at most 255, so no byte overflows.
		/// </summary>
		protected Color GetColor(double angle, int level)
		{
			byte b = (byte)((float)(maxlevels-level)/maxlevels*128);
			byte c = (byte)(255-b);
			byte red=0,green=0,blue=0;
			double third=Math.PI*2.0/3.0;
			// Example at level 0 with angle = third/2: green = red = 0.5*127+128 ≈ 191 and blue =
			// 128.
			if (angle<third)
			{
				green = (byte)((angle/third)*c+b);
				red = (byte)(((third-angle)/third)*c+b);
				blue = b;
			}
			else if (angle<2*third)
			{
				blue = (byte)(((angle-third)/third)*c+b);
				green = (byte)(((third*2-angle)/third)*c+b);
				red = b;
			}
			else
			{
				red = (byte)(((angle-2*third)/third)*c+b);
				blue = (byte)(((third*3-angle)/third)*c+b);
				green = b;
			}
			return Color.FromArgb(red, green, blue);
		}

		/// <summary>
		/// Node covering the open interval (min, max). The root's children are rings keyed by
		/// radius, and each ring's children are sectors keyed by angle and tagged with a folder.
		/// </summary>
		public class ClickableArea
		{
			private double min, max;
			public Folder Tag;
			
			public List<ClickableArea> subareas = new List<ClickableArea>();
			public ClickableArea(double min, double max, Folder tag)
			{
				Tag = tag;
				this.min = min;
				this.max = max;
			}

			/// <summary>
			/// True only for a double strictly inside the range; any other object, including
			/// another ClickableArea, gives false.
			/// </summary>
			public override bool Equals(object obj)
			{
				if (obj is double)
				{
					double d = (double)obj;
					return d<max && d>min;
				}
				return false;
			}

			/// <summary>
			/// Matches a child whose range strictly contains r, then searches that child with alpha
			/// as the key and -1 as the marker that ends the descent. Example: rings (0,19) and
			/// (19,38) with r=30 pick the second ring, then its sector holding alpha. A point on a
			/// boundary matches nothing and gives null.
			/// </summary>
			public ClickableArea Find(double r, double alpha)
			{
				foreach (ClickableArea a in subareas)
				{
					if (a.max>r && a.min<r)
					{
						if (alpha<0)
						{
							return a;
						}
						return a.Find(alpha, -1);
					}
				}
				return null;
			}

			public ClickableArea Add(double min, double max, Folder tag)
			{
				// Looks up by the midpoint of the new range. If an existing child covers it, that
				// child is returned and the new bounds and tag are ignored. Sibling ranges must
				// not overlap.
				ClickableArea a = Find(min+(max-min)/2, -1);
				if (a==null)
				{
					a = new ClickableArea(min, max, tag);
					subareas.Add(a);
				}
				return a;
			}

			public override string ToString()
			{
				if (Tag==null) return "";
				else return Tag.ToString();
			}
		}

		/// <summary>
		/// The constructor builds the whole subtree: it sums file lengths, then constructs a Folder
		/// for each subdirectory and adds its total. Size covers files and subfolders, FoldersSize
		/// covers subfolders only. An exception stops counting for that directory and keeps the
		/// partial sums.
		/// </summary>
		public class Folder
		{
			long sizeInBytes;
			long foldersSizeInBytes;
			public DirectoryInfo DirectoryInfo;
			public bool Exclude;
			public Folder Parent;
			public List<Folder> SubFolders;
			public long Size
			{get {return sizeInBytes;}}
			public long FoldersSize
			{get {return foldersSizeInBytes;}}
			
			public Folder(string directory)
			{
				sizeInBytes = 0;
				foldersSizeInBytes = 0;
				Exclude = false;
				Parent = null;
				SubFolders = new List<Folder>();
				DirectoryInfo = new DirectoryInfo(directory);
				// This Invoke sits outside the try, so an exception from it escapes every nested
				// constructor up to the scan thread.
				instance.Invoke(new VoidDelegate(delegate()
				{
					instance.FolderSelected.Text = directory;
				}));
				try
				{
					foreach (FileInfo f in DirectoryInfo.GetFiles())
						sizeInBytes+=f.Length;
					foreach (DirectoryInfo d in DirectoryInfo.GetDirectories())
					{
						SubFolders.Add(new Folder(d.FullName));
						foldersSizeInBytes+=SubFolders[SubFolders.Count-1].Size;
						sizeInBytes+=SubFolders[SubFolders.Count-1].Size;
						// Parent is what the go-to-parent button follows.
						SubFolders[SubFolders.Count-1].Parent = this;
					}
				}
				catch (Exception){}
			}

			public override string ToString()
			{
				// Example: Size 3 MB and FoldersSize 1 MB give "name (Total: 3 MB, Files: 2 MB)";
				// Files counts bytes directly in this directory.
				return DirectoryInfo.Name+" (Total: "+GetSizeText(sizeInBytes)+", Files: "+GetSizeText(sizeInBytes-foldersSizeInBytes)+")";
			}

			/// <summary>
			/// Uses binary units rounded to two decimals; 1536 gives "1.5 KB".
			/// </summary>
			private string GetSizeText(long sizeInBytes)
			{
				if (sizeInBytes<1024)
					return sizeInBytes+" B";
				else if (sizeInBytes<Math.Pow(2,20))
					return Math.Round(sizeInBytes/Math.Pow(2,10),2)+" KB";
				else if (sizeInBytes<Math.Pow(2,30))
					return Math.Round(sizeInBytes/Math.Pow(2,20),2)+" MB";
				else
					return Math.Round(sizeInBytes/Math.Pow(2,30),2)+" GB";
			}
		}
		
		private MenuItem menuExclude;
		private MenuItem menuAnalize;
		private ContextMenu context;
		/// <summary>
		/// Identifies the current press; MouseUp resets it so a pending hold timer sees a mismatch.
		/// </summary>
		private int hash = 0;

		ClickableArea selected = null;
		Point initPoint = Point.Empty;
		bool moved = false;

		private void Form1_MouseUp(object sender, MouseEventArgs e)
		{
			hash = 0;
		}

		private void Form1_MouseMove(object sender, MouseEventArgs e)
		{
			if (caroot==null) return;
			// A move of more than 20 px from the press point cancels the hold menu.
			if (Math.Sqrt(Math.Pow(initPoint.X-e.X, 2)+Math.Pow(initPoint.Y-e.Y, 2))>20) moved = true;

			// The origin is the form centre with y flipped upward; alpha runs clockwise from 12
			// o'clock to match PaintArc. Example: x=-10, y=-10 gives atan(1)=π/4, +π = 5π/4, lower
			// left.
			double x = e.X-Width/2; double y = -(e.Y-Height/2);
			double r = Math.Sqrt(Math.Pow(x, 2)+Math.Pow(y, 2));
			double alpha = Math.Atan(x/y);
			if (y<0) alpha+=Math.PI;
			if (alpha<0) alpha+=Math.PI*2;

			// Outside every ring or sector Find returns null, and the ToString call then throws;
			// the catch clears the label and the selection.
			try
			{selected = caroot.Find(r, alpha); FolderSelected.Text = selected.ToString();}
			catch (Exception) {FolderSelected.Text = ""; selected = null;}
		}
		private void context_Popup(object sender, EventArgs e)
		{
			Tooltip.Visible = false;
			if (selected!=null)
			{
				// The centre disk is the current root, so it cannot be analysed or excluded.
				menuAnalize.Enabled = selected.Tag != currentroot;
				menuExclude.Enabled = selected.Tag != currentroot;
				menuExclude.Checked = (selected.Tag.Exclude);
			}
			else
				this.Hide();
		}
		private void Form1_MouseDown(object sender, MouseEventArgs e)
		{
			if (caroot==null) return;
			initPoint = new Point(e.X, e.Y);
			moved = false;
			hash = new Random().Next(10000000);
			// Selects whatever is under the finger at once, so the hold timer has a target.
			Form1_MouseMove(sender, e);

			// The context menu is shown after 2000 ms only if this same press is still held, has
			// not moved, and something is still selected when the UI thread shows it.
			int h = hash;
			new Thread(delegate()
				{
					Thread.Sleep(2000);
					if (!moved && h==hash && selected!=null)
						Invoke(new VoidDelegate(delegate() { if (selected!=null) context.Show(this, new Point(e.X, e.Y)); }));
				}).Start();
		}
		
		List<Folder> excluded = new List<Folder>();
		private void menuExclude_Click(object sender, EventArgs e)
		{
			if (selected!=null)
			{
				// Popup set Checked from Exclude, so this toggles it. Repeat exclusions can add
				// duplicates; clearing only resets flags, so that does no harm.
				selected.Tag.Exclude = !menuExclude.Checked;
				excluded.Add(selected.Tag);
				Refresh();
			}
		}
		private void menuAnalize_Click(object sender, EventArgs e)
		{
			if (selected!=null)
			{
				// The next paint rebuilds the rings and click map with the tapped folder at the
				// centre.
				currentroot = selected.Tag;
				Refresh();
			}
		}

		private void menuParent_Click(object sender, EventArgs e)
		{
			if (currentroot.Parent!=null)
			{
				currentroot = currentroot.Parent;
				Refresh();
			}
		}

		private void menuOpen_Click(object sender, EventArgs e)
		{
			try {System.Diagnostics.Process.Start("fexplore", selected.Tag.DirectoryInfo.FullName);} catch (Exception) {}
		}

		private MenuItem menuOpen;

		private void toolBar1_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			// Buttons are told apart by image index: 0 root, 1 clear exclusions, 2 parent, 3
			// rescan, 4 About. Reordering the icons changes this mapping.
			switch (e.Button.ImageIndex)
				{
						case 0:
							currentroot = root;
							Refresh();
							break;
						case 1:
							foreach (Folder f in excluded) f.Exclude = false;
							excluded.Clear();
							Refresh();
							break;
						case 2:
							// Buttons stay disabled during a scan, so currentroot is set whenever
							// this runs.
							if (currentroot.Parent!=null)
							{
								currentroot = currentroot.Parent;
								Refresh();
							}
							break;
						case 3:
							RefreshFolders();
							break;
					case 4:
						new About().Show();
						break;
				}
			
			
		}

		private ToolBar toolBar1;
		private ImageList tools;
		private ToolBarButton toolRoot;
		private ToolBarButton toolExclusion;
		private ToolBarButton toolBack;
		private ToolBarButton toolBarButton1;
		private ToolBarButton toolBarButton2;
		private ToolBarButton refresh;
		internal Label FolderSelected;
		private ToolBarButton toolBarButton4;
		private ToolBarButton toolAbout;
		internal Label Tooltip;
	}
}
