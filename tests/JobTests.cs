/*
 * Drive the whole Form1 window through the Chart harness: each test opens a new chart over the
 * same generated file tree, then checks what hovering, the long-press folder menu and the toolbar
 * buttons do to the label text and to the map of hovered folder names. Tests run one at a time, so
 * a PATH change made here stays in place for every later test in the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ThrottleStorage.Tests
{
	public class JobTests
	{
		[Fact]
		public void StartScansTheRootAndNamesItWithItsSizes()
		{
			using (Chart chart = Chart.Open())
				Assert.Equal(@"\ (Total: 121.06 KB, Files: 1000 B)", chart.Label);
		}

		[Fact]
		public void HoverNamesTheFolderUnderThePointer()
		{
			using (Chart chart = Chart.Open())
			{
				Assert.Equal("big (Total: 80.08 KB, Files: 60 KB)", chart.Hover(chart.Find("big")));
				// The centre of the client area belongs to the root, so hovering it gives the same
				// text as the label shows once the scan is done.
				Assert.Equal(@"\ (Total: 121.06 KB, Files: 1000 B)", chart.Hover(chart.Centre));
				// A point near the bottom-left corner lies outside every ring, so hovering it
				// empties the label.
				Assert.Equal("", chart.Hover(new System.Drawing.Point(1, chart.ClientSize.Height-1)));
			}
		}

		[Fact]
		public void HoldingASectorOpensFolderOptionsWithExcludeAndAnalizeOffOnTheCentre()
		{
			using (Chart chart = Chart.Open())
			{
				// A null option opens the menu and only dismisses it, so the Enabled state that
				// the press set can still be read afterwards.
				Assert.True(chart.LongPress(chart.Find("big"), null));
				Assert.True(chart.Option("Exclude from report").Enabled && chart.Option("Analize").Enabled);
				// Held on the root at the centre, the menu turns Exclude and Analize off but
				// leaves Open on.
				Assert.True(chart.LongPress(chart.Centre, null));
				Assert.False(chart.Option("Exclude from report").Enabled || chart.Option("Analize").Enabled);
				Assert.True(chart.Option("Open").Enabled);
			}
		}

		[Fact]
		public void ExcludeTakesTheFolderOutAndItsSiblingsFillTheRing()
		{
			using (Chart chart = Chart.Open())
			{
				var before = chart.Map();
				Assert.True(chart.LongPress(Chart.Middle(before["mid"]), "Exclude from report"));
				var after = chart.Map();
				Assert.False(after.ContainsKey("mid"));
				// Excluding mid must leave big and small covering at least 97% of the points that
				// big, mid and small covered before; the margin allows for pixels along the sector
				// edges.
				Assert.InRange(after["big"].Count + after["small"].Count,
					0.97 * (before["big"].Count + before["mid"].Count + before["small"].Count), double.MaxValue);
			}
		}

		[Fact]
		public void AnalizeMakesTheFolderTheCentre()
		{
			using (Chart chart = Chart.Open())
			{
				Assert.True(chart.LongPress(chart.Find("big"), "Analize"));
				Assert.StartsWith("big (", chart.Hover(chart.Centre));
				// With big at the centre, l6 and slim are named, though neither shows when the
				// root is the centre.
				Assert.Equal(new[] { "big", "inner", "l3", "l4", "l5", "l6", "slim" }, chart.Map().Keys.OrderBy(k => k));
			}
		}

		[Fact]
		public void OpenRunsTheFileExplorerOnTheFolder()
		{
			using (Chart chart = Chart.Open())
			{
				string bin = Chart.NewDir(), log = Path.Combine(bin, "opened");
				File.WriteAllText(Path.Combine(bin, "fexplore"), "#!/bin/sh\necho \"$*\" > " + log + "\n");
				Process.Start("chmod", "+x " + Path.Combine(bin, "fexplore")).WaitForExit();
				Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
				Assert.True(chart.LongPress(chart.Find("mid"), "Open"));
				// The launch runs apart from the test, so the log is polled for text for up to 10
				// seconds.
				chart.Pump(10, () => File.Exists(log) && File.ReadAllText(log) != "");
				Assert.EndsWith("/mid", File.ReadAllText(log).Trim());
			}
		}

		[Fact]
		public void GoToRootLeavesTheAnalizedFolders()
		{
			using (Chart chart = Chart.Open())
			{
				chart.Analize("big");
				chart.Analize("inner");
				// After two Analize steps down, big then inner, Go to root returns straight to the
				// root rather than one level up.
				chart.Click("Go to root");
				Assert.StartsWith(@"\ (", chart.Hover(chart.Centre));
			}
		}

		[Fact]
		public void GoToParentFolderStepsOneLevelOut()
		{
			using (Chart chart = Chart.Open())
			{
				chart.Analize("big");
				chart.Analize("inner");
				// From inner, the parent button goes back exactly one level, to big.
				chart.Click("Go to parent folder");
				Assert.StartsWith("big (", chart.Hover(chart.Centre));
			}
		}

		[Fact]
		public void RefreshRescansAndShowsAFolderAddedSince()
		{
			using (Chart chart = Chart.Open())
			{
				// The new 40960-byte folder takes the total from 123965 to 164925 bytes, that is
				// from 121.06 to 161.06 KB, while the root's own files stay at 1000 B.
				Chart.Write(chart.Root, "fresh/fresh.bin", 40960);
				chart.Click("Refresh");
				// Refresh starts a new scan, so the label is read only after WaitScan.
				chart.WaitScan();
				Assert.Equal(@"\ (Total: 161.06 KB, Files: 1000 B)", chart.Label);
				Assert.True(chart.Map().ContainsKey("fresh"));
			}
		}

		[Fact]
		public void ClearExclusionListBringsExcludedFoldersBack()
		{
			using (Chart chart = Chart.Open())
			{
				chart.Hover(chart.Find("mid"));
				// The option is clicked straight after hovering mid, with no long press, so the
				// folder acted on is the one last hovered.
				chart.Option("Exclude from report").PerformClick();
				Assert.False(chart.Map().ContainsKey("mid"));
				chart.Click("Clear exclusion list");
				Assert.True(chart.Map().ContainsKey("mid"));
			}
		}

		[Fact]
		public void AboutOpensANewWindowOnEachClick()
		{
			using (Chart chart = Chart.Open())
			{
				chart.Click("About");
				chart.Click("About");
				About[] abouts = Application.OpenForms.OfType<About>().ToArray();
				Assert.Equal(2, abouts.Length);
				Assert.All(abouts, a => Assert.True(a.Visible));
				// Both windows are closed so that later tests start without them.
				foreach (About a in abouts) a.Close();
			}
		}
	}
}
