/*
 * Check Form1's rules one at a time: the ClickableArea lookup by a band range and then a sector
 * range, recursive Folder sizes and their text in binary units, how a folder whose listing fails
 * is counted, and, on a live chart, which rings are drawn and how much movement and hold time
 * still count as a long press. Folder scans are built while a Form1 handle exists.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace ThrottleStorage.Tests
{
	public class RuleTests
	{
		[Fact]
		public void ClickableAreaFindsBandThenSectorWithExclusiveBoundsAndAddKeepsTheCoveringChild()
		{
			Form1.ClickableArea root = new Form1.ClickableArea(0, 0, null);
			Form1.ClickableArea band = root.Add(10, 20, null);
			Form1.ClickableArea sector = band.Add(1, 2, null);
			// The range 14 to 18 lies inside 10 to 20, so Add returns the existing band instead of
			// making a new child.
			Assert.Same(band, root.Add(14, 18, null));
			Assert.Same(sector, root.Find(19, 1.5));
			// Both ends of each range are excluded: 10 and 20 miss the band, and 1 and 2 miss the
			// sector.
			Assert.Null(root.Find(10, 1.5));
			Assert.Null(root.Find(20, 1.5));
			Assert.Null(root.Find(15, 1));
			Assert.Null(root.Find(15, 2));
			// The range 20 to 30 starts on the band's excluded upper end, so the band does not
			// cover it and a new child is made.
			Assert.NotSame(band, root.Add(20, 30, null));
		}

		static Form1.Folder Scan(string dir)
		{
			using (Form1 form = new Form1())
			{
				IntPtr handle = form.Handle;
				return new Form1.Folder(dir);
			}
		}

		[Fact]
		public void FolderSizeCountsOwnFilesAndAllSubfoldersInBinaryUnits()
		{
			System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
			string top = Chart.NewDir();
			Chart.Write(top, "own.bin", 1536);
			Chart.Write(top, "sub/sub.bin", 1023);
			Chart.Write(top, "sub/deeper/deeper.bin", 1);
			Chart.Write(top, "mb/mb.bin", 1572864);
			Chart.Write(top, "gb/gb.bin", 3L << 30);
			Form1.Folder folder = Scan(top);
			// sub totals 1023 + 1 = 1024 bytes through its nested deeper folder; own.bin's 1536
			// bytes count in Size but not in FoldersSize.
			long subfolders = 1024 + 1572864 + (3L << 30);
			Assert.Equal(subfolders, folder.FoldersSize);
			Assert.Equal(subfolders + 1536, folder.Size);
			// The total, 3222800896 bytes, is about 3.0015 GB and is expected as 3 GB, and 1536 B
			// is expected as 1.5 KB.
			Assert.Equal(Path.GetFileName(top) + " (Total: 3 GB, Files: 1.5 KB)", folder.ToString());
			Form1.Folder sub = folder.SubFolders.Single(f => f.DirectoryInfo.Name == "sub");
			// 1023 B stays in bytes, while 1024 B becomes 1 KB.
			Assert.Equal("sub (Total: 1 KB, Files: 1023 B)", sub.ToString());
			Assert.Equal("mb (Total: 1.5 MB, Files: 1.5 MB)", folder.SubFolders.Single(f => f.DirectoryInfo.Name == "mb").ToString());
			Assert.Same(sub, sub.SubFolders.Single().Parent);
		}

		/// <summary>
		/// creat takes raw bytes, so it can make a name that a .NET string cannot hold; the
		/// trailing 0 ends the C string, and mode 420 is octal 644.
		/// </summary>
		[DllImport("libc")]
		static extern int creat(byte[] path, int mode);

		[Fact]
		public void AFolderWhoseListingFailsKeepsWhatWasGathered()
		{
			string top = Chart.NewDir();
			Chart.Write(top, "own.bin", 100);
			Chart.Write(top, "broken/lost/lost.bin", 50);
			// A name that is not UTF-8 is listed but cannot be opened, so the listing stops there.
			byte[] bad = Encoding.UTF8.GetBytes(Path.Combine(top, "broken", "bad")).Concat(new byte[] { 0xff, 0 }).ToArray();
			Assert.True(creat(bad, 420) >= 0);
			Form1.Folder folder = Scan(top);
			Form1.Folder broken = folder.SubFolders.Single();
			// The failed listing leaves broken with no size and no subfolders, so lost.bin's 50
			// bytes drop out and the top keeps only own.bin's 100.
			Assert.Equal(0, broken.Size);
			Assert.Empty(broken.SubFolders);
			Assert.Equal(100, folder.Size);
		}

		[Fact]
		public void RingsLeaveOutSlimSectorsAndStopAtFiveLevels()
		{
			using (Chart chart = Chart.Open())
			{
				var map = chart.Map();
				// The rings stop five levels below the centre (big, inner, l3, l4, l5), so l6 is
				// never named; slim's 85-byte sector is too slim to be drawn.
				Assert.True(map.ContainsKey("l5"));
				Assert.False(map.ContainsKey("l6"));
				Assert.False(map.ContainsKey("slim"));
			}
		}

		[Fact]
		public void LongPressNeedsTheHoldWithoutAMoveOfOver20Pixels()
		{
			using (Chart chart = Chart.Open())
			{
				var big = chart.Map()["big"];
				Point at = Chart.Middle(big);
				// away(d) picks the first sampled point of big whose distance from the start lies
				// within 1.5 px of d.
				Func<double, Point> away = d => big.First(p => Math.Abs(Math.Sqrt((p.X-at.X)*(p.X-at.X) + (p.Y-at.Y)*(p.Y-at.Y)) - d) < 1.5);
				// A move of about 19 px still opens the menu, about 22 px cancels it, and a
				// release after 0.5 s falls short of the hold.
				Assert.True(chart.LongPress(at, away(19), 2.5, null));
				Assert.False(chart.LongPress(at, away(22), 2.5, null));
				Assert.False(chart.LongPress(at, at, 0.5, null));
			}
		}
	}
}
