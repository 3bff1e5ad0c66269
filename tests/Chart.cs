using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ThrottleStorage.Tests
{
	/// <summary>
	/// Form1 as Program.Main runs it, scanning the storage root "\" of a new working directory
	/// as ./run.sh lays it out, and driven through its own mouse and toolbar handlers.
	/// </summary>
	public class Chart : Form1
	{
		public string Root;

		public static Chart Open()
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			string work = NewDir();
			string root = Path.Combine(work, "\\");
			Write(root, "root.bin", 1000);
			Write(root, "big/big.bin", 61440);
			Write(root, "big/inner/l3/l4/l5/l6/deep.bin", 20480);
			Write(root, "big/inner/l3/l4/slim/slim.bin", 85);
			Write(root, "mid/mid.bin", 30720);
			Write(root, "small/small.bin", 10240);
			Environment.CurrentDirectory = work;
			Chart chart = new Chart();
			chart.Root = root;
			chart.Show();
			chart.WaitScan();
			return chart;
		}

		public static string NewDir()
		{
			return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
		}

		public static void Write(string dir, string file, long size)
		{
			string path = Path.Combine(dir, file);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (FileStream s = File.Create(path))
				s.SetLength(size);
		}

		public string Label
		{
			get { return Controls["FolderSelected"].Text; }
		}

		public Point Centre
		{
			get { return new Point(ClientSize.Width/2, ClientSize.Height/2); }
		}

		ToolBar Bar
		{
			get { return (ToolBar)Controls["toolBar1"]; }
		}

		ContextMenu Options
		{
			get { return (ContextMenu)Bar.Buttons.Cast<ToolBarButton>().First(b => b.DropDownMenu != null).DropDownMenu; }
		}

		public MenuItem Option(string text)
		{
			return Options.MenuItems.Cast<MenuItem>().First(i => i.Text == text);
		}

		public void Pump(double seconds, Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (DateTime.Now < end && !done())
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		public void WaitScan()
		{
			Pump(30, () => Bar.Buttons.Cast<ToolBarButton>().All(b => b.Enabled) && Label.Contains(" (Total: "));
		}

		static MouseEventArgs At(Point p, MouseButtons button)
		{
			return new MouseEventArgs(button, 1, p.X, p.Y, 0);
		}

		public string Hover(Point p)
		{
			OnMouseMove(At(p, MouseButtons.None));
			return Label;
		}

		/// <summary>
		/// Hovers every other pixel of the window; each folder named maps to the points that name it.
		/// </summary>
		public Dictionary<string, List<Point>> Map()
		{
			Dictionary<string, List<Point>> map = new Dictionary<string, List<Point>>();
			for (int y = 0; y < ClientSize.Height; y += 2)
				for (int x = 0; x < ClientSize.Width; x += 2)
				{
					string text = Hover(new Point(x, y));
					if (text == "") continue;
					string name = text.Substring(0, text.IndexOf(" ("));
					if (!map.ContainsKey(name)) map[name] = new List<Point>();
					map[name].Add(new Point(x, y));
				}
			return map;
		}

		public static Point Middle(List<Point> points)
		{
			return points[points.Count/2];
		}

		public Point Find(string name)
		{
			return Middle(Map()[name]);
		}

		/// <summary>
		/// Presses at a point, moves to another, releases after the given time and waits out the
		/// 2 s hold; tells whether the folder options came up. An open menu is closed by a click
		/// outside it, then the option named, if any, is clicked, as the menu does on a click on it.
		/// </summary>
		public bool LongPress(Point at, Point moveTo, double releaseAfter, string option)
		{
			bool shown = false;
			System.Windows.Forms.Timer dismiss = new System.Windows.Forms.Timer();
			dismiss.Interval = 100;
			dismiss.Tick += delegate
			{
				dismiss.Stop();
				Cursor.Position = new Point(Screen.PrimaryScreen.Bounds.Right-1, Screen.PrimaryScreen.Bounds.Bottom-1);
				Message down = Message.Create(Handle, 0x201, (IntPtr)1, (IntPtr)((moveTo.Y<<16)|moveTo.X));
				WndProc(ref down);
				if (option != null) Option(option).PerformClick();
			};
			EventHandler popup = delegate { shown = true; dismiss.Start(); };
			Options.Popup += popup;
			OnMouseDown(At(at, MouseButtons.Left));
			OnMouseMove(At(moveTo, MouseButtons.Left));
			Pump(releaseAfter, () => false);
			OnMouseUp(At(moveTo, MouseButtons.Left));
			Pump(2.5-releaseAfter, () => false);
			Options.Popup -= popup;
			return shown;
		}

		public bool LongPress(Point at, string option)
		{
			return LongPress(at, at, 2.5, option);
		}

		public void Analize(string name)
		{
			Hover(Find(name));
			Option("Analize").PerformClick();
		}

		/// <summary>
		/// Clicks the toolbar button with that tool tip; the toolbar raises its click only from a
		/// real mouse press, so its protected handler is called.
		/// </summary>
		public void Click(string toolTip)
		{
			ToolBarButton button = Bar.Buttons.Cast<ToolBarButton>().First(b => b.ToolTipText == toolTip);
			typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(Bar, new object[] { new ToolBarButtonClickEventArgs(button) });
		}
	}
}
