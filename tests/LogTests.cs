/*
 * Drives the Log window and its static line store, reading the private fields messageList,
 * toolStripButtonShow plus a type, and visibleLines through reflection. Log state is static and
 * shared between tests, so each test first sets the filter to All before writing lines.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace PlateDraw_Pxml.Tests
{
    public class LogTests
    {
        private static T field<T>(Form form, string name)
        {
            // GetField returns null for a renamed or missing field, and the call then throws,
            // which fails the test.
            return (T)typeof(Log).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// The texts of the rows the window's list shows.
        /// </summary>
        private static List<string> lines(Form form)
        {
            ListView list = field<ListView>(form, "messageList");
            List<string> result = new List<string>();
            // The list runs in virtual mode, so its row count is VirtualListSize, and each
            // Items[i] read fetches the row from the window.
            for (int i = 0; i < list.VirtualListSize; i++)
            {
                result.Add(list.Items[i].Text);
            }
            return result;
        }

        /// <summary>
        /// Opens the log window modally on an STA thread; a timer inside its message loop clicks
        /// the error, warning and info buttons off and on again, records the shown lines after
        /// each click and closes the window.
        /// </summary>
        [Fact]
        public void LogWindowShowsWrittenLinesAndTypeButtonsHideAndShowThem()
        {
            // clear after filter(All) starts the store empty, so exactly these three lines are
            // expected.
            Log.filter(Log.Type.All);
            Log.clear();
            Log.writeErrorLn("error {0}", 1);
            Log.writeWarningLn("warning {0}", 2);
            Log.writeInfoLn("info {0}", 3);

            Dictionary<string, List<string>> seen = new Dictionary<string, List<string>>();
            Exception failure = null;
            // WinForms windows need an STA thread; ShowErrors blocks in its modal loop, so the
            // timer tick runs inside that loop.
            Thread thread = new Thread(() =>
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                timer.Interval = 300;
                timer.Tick += (s, e) =>
                {
                    // Stopping first keeps a second tick from running while the buttons are being
                    // clicked.
                    timer.Stop();
                    Form log = null;
                    foreach (Form f in Application.OpenForms)
                    {
                        if (f is Log) log = f;
                    }
                    try
                    {
                        seen["open"] = lines(log);
                        foreach (string type in new[] { "Error", "Warning", "Info" })
                        {
                            ToolStripButton button = field<ToolStripButton>(log, "toolStripButtonShow" + type);
                            button.PerformClick();
                            seen[type + " off"] = lines(log);
                            button.PerformClick();
                            seen[type + " on"] = lines(log);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception on this thread would not fail the test, so it is kept and
                        // asserted null after the Join.
                        failure = ex;
                    }
                    finally
                    {
                        // Closing the window ends the modal loop, so ShowErrors returns and the
                        // thread finishes even when a step throws.
                        if (log != null) log.Close();
                    }
                };
                timer.Start();
                Log.ShowErrors();
                timer.Dispose();
            });
            thread.SetApartmentState(ApartmentState.STA);
            // As a background thread it cannot keep the process alive if the window never closes;
            // Join waits at most 30 seconds.
            thread.IsBackground = true;
            thread.Start();
            Assert.True(thread.Join(30000), "the log window was not closed");
            Assert.Null(failure);

            List<string> all = new List<string> { "error 1", "warning 2", "info 3" };
            Assert.Equal(all, seen["open"]);
            // Each button, once off, hides only its own type, and once on again restores all three
            // lines in their written order.
            Assert.Equal(new List<string> { "warning 2", "info 3" }, seen["Error off"]);
            Assert.Equal(new List<string> { "error 1", "info 3" }, seen["Warning off"]);
            Assert.Equal(new List<string> { "error 1", "warning 2" }, seen["Info off"]);
            Assert.Equal(all, seen["Error on"]);
            Assert.Equal(all, seen["Warning on"]);
            Assert.Equal(all, seen["Info on"]);
        }

        /// <summary>
        /// Clear empties the store, also of the lines the filter hides at that moment.
        /// </summary>
        [Fact]
        public void ClearAlsoDropsTheLinesTheFilterHides()
        {
            Log.filter(Log.Type.All);
            Log.writeErrorLn("error {0}", 1);
            Log.writeInfoLn("info {0}", 2);
            Log.filter(Log.Type.Error);
            Log.clear();
            Log.filter(Log.Type.All);
            // With the filter set back to All, the static visibleLines list is still empty, so
            // clear also dropped the info line hidden at that moment.
            Assert.Empty((List<ListViewItem>)typeof(Log).GetField("visibleLines", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
        }
    }
}
