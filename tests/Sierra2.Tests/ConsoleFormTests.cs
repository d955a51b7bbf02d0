/*
 * Tests Sierra2ConsoleForm by calling AppendText and clicking its pause button. Both controls are
 * found by position inside the form's SplitContainer. The tests cover lines shown in batches of
 * four, lines held while paused, the 1000-line limit, appends from several threads, and the
 * colours that ConsoleTrace passes to the console callback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Sierra2.Backend;
using Xunit;

namespace Sierra2.Tests
{
	// Needs an X display (Xvfb under .ci/run).
	public class ConsoleFormTests
	{
		/// <summary>
		/// The controls are taken by index, so changing the form's layout breaks these tests.
		/// </summary>
		static Sierra2ConsoleForm OpenForm(out ListBox list, out Button button)
		{
			var form = new Sierra2ConsoleForm();
			// Keeps the trace of the backend tests running beside these out of this window.
			ConsoleTrace.EnableConsole(null);
			form.Show();
			var split = (SplitContainer)form.Controls[0];
			list = (ListBox)split.Panel1.Controls[0];
			button = (Button)split.Panel2.Controls[0];
			return form;
		}

		[Fact]
		public void LinesArriveInBatchesOfFourAndPauseHoldsThem()
		{
			using (var form = OpenForm(out ListBox list, out Button button))
			{
				for (int i = 1; i <= 3; i++)
					form.AppendText("line " + i);
				// Three lines stay pending, and the fourth shows the whole batch at once.
				Assert.Empty(list.Items);
				form.AppendText("line 4", Color.Red);
				Assert.Equal(4, list.Items.Count);
				Assert.Equal(Color.Red, ((Sierra2ConsoleForm.ListItem)list.Items[3]).Color);

				form.AppendText("line 5");
				button.PerformClick();
				Assert.Equal(5, list.Items.Count);
				Assert.Equal("Unpause Scrolling", button.Text);
				for (int i = 6; i <= 9; i++)
					form.AppendText("line " + i);
				Assert.Equal(5, list.Items.Count);

				button.PerformClick();
				Assert.Equal("Pause Scrolling", button.Text);
				form.AppendText("line 10");
				Assert.Equal(10, list.Items.Count);
			}
		}

		[Fact]
		public void ListKeepsTheLast1000Lines()
		{
			using (var form = OpenForm(out ListBox list, out _))
			{
				for (int i = 0; i < 1004; i++)
					form.AppendText("line " + i);
				Assert.Equal(1000, list.Items.Count);
				Assert.Equal("line 4", ((Sierra2ConsoleForm.ListItem)list.Items[0]).Text);
			}
		}

		[Fact]
		public void LinesFromOtherThreadsAreAllKept()
		{
			using (var form = OpenForm(out ListBox list, out Button button))
			{
				var errors = new List<Exception>();
				var writers = new List<Thread>();
				// Four threads writing 250 lines each add up to exactly the 1000-line limit.
				for (int t = 0; t < 4; t++)
				{
					writers.Add(new Thread(() =>
					{
						try
						{
							for (int i = 0; i < 250; i++)
								form.AppendText("line " + i);
						}
						catch (Exception ex)
						{
							lock (errors) errors.Add(ex);
						}
					}));
					writers[t].Start();
				}
				while (writers.Exists(w => w.IsAlive))
					Application.DoEvents();
				button.PerformClick();

				Assert.Empty(errors);
				Assert.Equal(1000, list.Items.Count);
			}
		}

		[Fact]
		public void TraceLinesReachTheConsoleInTheirColours()
		{
			var lines = new List<Tuple<string, Color>>();
			// The callback gets each line and its colour, and the lock guards against calls from
			// other threads.
			ConsoleTrace.EnableConsole((s, c) => { lock (lines) lines.Add(Tuple.Create(s, c)); });
			ConsoleTrace.TraceInformation("colour information");
			ConsoleTrace.TraceWarning("colour warning");
			ConsoleTrace.TraceError("colour error");
			// Resetting to null keeps later trace output out of this list.
			ConsoleTrace.EnableConsole(null);

			lock (lines)
			{
				// Information lines are expected in black, warnings in orange and errors in red.
				Assert.Contains(Tuple.Create("colour information", Color.Black), lines);
				Assert.Contains(Tuple.Create("colour warning", Color.Orange), lines);
				Assert.Contains(Tuple.Create("colour error", Color.Red), lines);
			}
		}
	}
}
