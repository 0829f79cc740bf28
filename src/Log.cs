/*
 * Collects error, warning, info and debug messages in static lists and shows them in a window with
 * a virtual, owner-drawn list. write tags each entry with a running sequence number and puts it in
 * visibleLines or hiddenLines according to the current type mask. filter redistributes the two
 * lists and re-sorts them by that number, and the list view reads its rows from visibleLines by
 * index. At most one window is tracked in active, which is set in Log_Load and cleared on closing,
 * so writes made while it is open grow the list live. State snapshots the per-type counts so a
 * caller can open the window only when chosen types changed since then.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;

namespace PlateDraw_Pxml
{
    /// <summary>
    /// Form and static store in one: all message data and settings are static, so entries written
    /// while no window is open are kept and shown when one opens.
    /// </summary>
    public class Log : System.Windows.Forms.Form
    {
        /// <summary>
        /// Revit external command that opens the log window and reports Succeeded whatever the log
        /// holds.
        /// </summary>
        [Transaction(TransactionMode.Manual)]
        [Regeneration(RegenerationOption.Manual)]
        public class ShowLog : SingleStageCommand<ShowLog>
        {
            public override Result onExecute(ExternalCommandData commandData, out string message, ElementSet elements, ref TransactionGroup transactionGroup)
            {
                message = "";
                Log.ShowErrors();
                return Result.Succeeded;
            }
        }

        /// <summary>
        /// Global switches read by write: with enabled false every message is dropped, and debug
        /// messages are dropped unless debugEnabled is true; dropped messages are not counted
        /// either.
        /// </summary>
        protected static bool enabled = true;
        protected static bool debugEnabled = false;

        /// <summary>
        /// The open window, or null; write, filter and clear reach the list view only through it.
        /// </summary>
        private static Log active = null;
        /// <summary>
        /// Together these hold every entry since the last clear. visibleLines backs the virtual
        /// list by index, and hiddenLines keeps the entries the current mask excludes so they can
        /// come back and are still saved to file.
        /// </summary>
        private static List<ListViewItem> visibleLines = new List<ListViewItem>(32000);
        private static List<ListViewItem> hiddenLines = new List<ListViewItem>(32000);

        /// <summary>
        /// Icons scaled to iconSize, built once by the first Log_Load and reused by later windows.
        /// </summary>
        private static Image errorIcon = null;
        private static Image warningIcon = null;
        private static Image infoIcon = null;
        private static Image debugIcon = null;

        /// <summary>
        /// Per-type totals incremented in write, snapshotted by getState and compared by
        /// State.modified; hiding an entry does not change them.
        /// </summary>
        private static int countError = 0;
        private static int countWarning = 0;
        private static int countInfo = 0;
        private static int countDebug = 0;

        /// <summary>
        /// Bit mask of the types to show; it starts as All, which is Error, Warning and Info but
        /// not Debug.
        /// </summary>
        private static Type curFilterType = Type.All;

        private System.ComponentModel.IContainer components;
        private ToolStrip toolStrip;
        private ToolStripButton enableLoggingButton;
        private ToolStripButton clearButton;
        private ListView messageList;
        private ColumnHeader columnHeader1;
        private ToolStripButton toolStripButtonShowError;
        private ToolStripButton toolStripButtonShowWarning;
        private ToolStripButton toolStripButtonShowInfo;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton toolStripSaveFile;
        private SaveFileDialog saveFileDialog;
        private ToolStripButton toolStripButtonShowDebug;
        private ToolStripSeparator toolStripSeparator2;
        /// <summary>
        /// Default toolbar button colour, captured in Log_Load and restored when the error button
        /// is unchecked.
        /// </summary>
        private Color buttonBackgroundColor = Color.Black;
        /// <summary>
        /// Side of the drawn type icons in pixels; it also drives the vertical centring in
        /// messageList_DrawItem.
        /// </summary>
        private int iconSize = 12;
        

        /// <summary>
        /// Snapshot of the four counts at one moment, used later to tell which types changed.
        /// </summary>
        public class State
        {
            private int errorCount;
            private int warningCount;
            private int infoCount;
            private int debugCount;

            public State(int errorCount, int warningCount, int infoCount, int debugCount)
            {
                this.errorCount = errorCount;
                this.warningCount = warningCount;
                this.infoCount = infoCount;
                this.debugCount = debugCount;
            }

            /// <summary>
            /// Returns the flags of the types whose count differs from the snapshot. Any difference
            /// counts, so a drop after clear also shows up; for example, snapshot (2,0,5,0) against
            /// current (3,0,5,0) gives Error only.
            /// </summary>
            public Log.Type modified(int errorCount, int warningCount, int infoCount, int debugCount)
            {
                Log.Type diff = Type.None;
                if (this.errorCount != errorCount)
                {
                    diff = diff | Log.Type.Error;
                }
                if (this.warningCount != warningCount)
                {
                    diff = diff | Log.Type.Warning;
                }
                if (this.infoCount != infoCount)
                {
                    diff = diff | Log.Type.Info;
                }
                if (this.debugCount != debugCount)
                {
                    diff = diff | Log.Type.Debug;
                }
                return diff;
            }
        }

        
        public Log()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Take this before a piece of work and pass it to ShowErrors(State, Type) afterwards.
        /// </summary>
        public static State getState()
        {
            return new State(countError, countWarning, countInfo, countDebug);
        }

        /// <summary>
        /// Opens the window only when a type in the mask changed since lastState; with type
        /// Error|Warning and only infos written in between, nothing opens.
        /// </summary>
        public static void ShowErrors(State lastState, Type type)
        {
            if (modified(lastState, type))
            {
                ShowErrors();
            }
        }

        /// <summary>
        /// With no window open, this creates one and shows it modally, so the caller waits until it
        /// closes; otherwise it calls Show on the existing window.
        /// </summary>
        public static void ShowErrors()
        {
            if (active == null)
            {
                Log log = new Log();
                log.ShowDialog();
            }
            else
            {
                active.Show();
            }
        }

        /// <summary>
        /// True when at least one type is both requested in type and changed in the snapshot diff,
        /// a bitwise intersection written out one flag at a time.
        /// </summary>
        public static bool modified(State lastState, Log.Type type)
        {
            Log.Type diff = lastState.modified(countError, countWarning, countInfo, countDebug);

            if ((type & Log.Type.Error) == Log.Type.Error &&
                (diff & Log.Type.Error) == Log.Type.Error)
                return true;
            if ((type & Log.Type.Warning) == Log.Type.Warning &&
                (diff & Log.Type.Warning) == Log.Type.Warning)
                return true;
            if ((type & Log.Type.Info) == Log.Type.Info &&
                (diff & Log.Type.Info) == Log.Type.Info)
                return true;
            if ((type & Log.Type.Debug) == Log.Type.Debug &&
                (diff & Log.Type.Debug) == Log.Type.Debug)
                return true;
            return false;
        }

        public static void enable()
        {
            enabled = true;
        }
        public static void disable()
        {
            enabled = false;
        }
        /// <summary>
        /// Log_FormClosing also sets this from the debug button, so closing the window overrides a
        /// call made here.
        /// </summary>
        public static void debugEnable()
        {
            debugEnabled = true;
        }
        public static void debugDisable()
        {
            debugEnabled = false;
        }

        /// <summary>
        /// Flag values, so types combine into masks with | and &amp;; All is 0x7, which leaves
        /// Debug out.
        /// </summary>
        public enum Type
        {
            None = 0,
            Error = 0x1,
            Warning = 0x2,
            Info = 0x4,
            Debug = 0x8,
            All = 0x7
        }

        public static bool isEnabled()
        {
            return enabled;
        }
        
        public static bool isDebugEnabled()
        {
            return debugEnabled;
        }

        /// <summary>
        /// Returns true when the item should be hidden, that is when its one-letter Name matches no
        /// type in filterType; an item named E stays visible under Error|Info but is hidden under
        /// Warning.
        /// </summary>
        public static bool filtered(ListViewItem item, Type filterType)
        {
            if ((filterType & Type.Error) == Type.Error &&
                item.Name == "E")
                return false;
            if ((filterType & Type.Warning) == Type.Warning &&
                item.Name == "W")
                return false;
            if ((filterType & Type.Info) == Type.Info &&
                item.Name == "I")
                return false;
            if ((filterType & Type.Debug) == Type.Debug &&
                item.Name == "D")
                return false;
            return true;
        }

        /// <summary>
        /// Orders items by the sequence number write stored in Tag, which restores write order.
        /// </summary>
        private static int sortLine(ListViewItem i1, ListViewItem i2) 
        {
            return (int)i1.Tag - (int)i2.Tag;
        }

        /// <summary>
        /// Rebuilds both lists for a new mask: every entry goes back into visibleLines, those the
        /// mask excludes move to hiddenLines, and the rest are sorted by sequence. BeginUpdate and
        /// EndUpdate keep the list from redrawing in between.
        /// </summary>
        public static void filter(Type filterType)
        {
            curFilterType = filterType;
            if (active != null)
            {
                active.messageList.BeginUpdate();
            }
            // Appending puts the formerly hidden entries after the visible ones and out of order,
            // which the sort below repairs; visible tags 0,2 and hidden 1 become 0,2,1 and then
            // 0,1,2.
            visibleLines.AddRange(hiddenLines);
            hiddenLines.Clear();
            for (int i = 0; i < visibleLines.Count; i++)
            {
                if (Log.filtered(visibleLines[i], filterType))
                {
                    ListViewItem item = visibleLines[i];
                    visibleLines.RemoveAt(i);
                    // Step back after RemoveAt so the entry that slid into index i is checked as
                    // well.
                    i -= 1;
                    hiddenLines.Add(item);
                }
            }
            visibleLines.Sort(sortLine);
            if (active != null)
            {
                // The virtual size must match visibleLines, since rows are fetched from it by
                // index.
                active.messageList.VirtualListSize = visibleLines.Count;
                active.messageList.EndUpdate();
            }
        }

        /// <summary>
        /// Next sequence number; each new entry takes one, which gives the chronological order used
        /// for sorting and saving.
        /// </summary>
        private static int seq = 0;

        private static ListViewItem lastItem = null;

        /// <summary>
        /// Checked states of the type buttons, kept across windows: loaded into the buttons in
        /// Log_Load and saved back in Log_FormClosing.
        /// </summary>
        private static bool errorState = true;
        private static bool warningState = true;
        private static bool infoState = true;
        private static bool debugState = false;

        /// <summary>
        /// Adds one entry of the given type and increments its count, unless logging is off or it
        /// is a debug message while debug is off. The entry goes to hiddenLines if the current mask
        /// excludes it; otherwise it goes to visibleLines, and an open window grows by one row and
        /// scrolls to that row.
        /// </summary>
        public static void write(Type type, string txt, bool newLine)
        {
            if (!isEnabled())
                return;
            if (!isDebugEnabled() && type == Type.Debug)
                return;
            ListViewItem item = lastItem;
            if (item == null)
            {
                item = new ListViewItem(txt);
                switch (type)
                {
                    case Type.Error:
                        item.Name = "E";
                        countError++;
                        break;

                    case Type.Warning:
                        item.Name = "W";
                        countWarning++;
                        break;

                    case Type.Info:
                        item.Name = "I";
                        countInfo++;
                        break;

                    case Type.Debug:
                        item.Name = "D";
                        countDebug++;
                        break;
                }
                // The sequence number is set before filtering, so the entry keeps its place
                // whichever list it lands in.
                item.Tag = seq++;
                if (Log.filtered(item, curFilterType))
                {
                    hiddenLines.Add(item);
                }
                else
                {
                    visibleLines.Add(item);
                    if (active != null)
                    {
                        // The size grows before EnsureVisible so that the new last index exists in
                        // the list.
                        active.messageList.VirtualListSize += 1;
                        active.messageList.EnsureVisible(active.messageList.VirtualListSize - 1);
                    }
                }
            }
            else
            {
                item.Text = item.Text + txt;
            }
            if (!newLine)
            {
                lastItem = null;
            }
        }

        /// <summary>
        /// Empties visibleLines and hiddenLines and resets the error, warning and info counts. The
        /// virtual size is zeroed first so the list never asks for an index past the emptied list.
        /// </summary>
        public static void clear()
        {
            if(active!=null)
                active.messageList.VirtualListSize = 0;
            visibleLines.Clear();
            hiddenLines.Clear();
            countError = countWarning = countInfo = 0;
        }

        /// <summary>
        /// Every write variant formats with string.Format and passes the text to write; the plain
        /// and Ln forms differ only in the newLine flag. A format whose placeholders outnumber the
        /// parameters throws FormatException.
        /// </summary>
        public static void writeError(string format, params object[] parameters)
        {
            string txt = string.Format(format, parameters);
            write(Type.Error, txt, false);
        }

        public static void writeErrorLn(string format, params object[] parameters)
        {
            string txt = string.Format(format, parameters);
            write(Type.Error, txt, true);
        }

        public static void writeWarning(string format, params object[] parameters)
        {
            string txt = string.Format(format, parameters);
            write(Type.Warning, txt, false);
        }

        public static void writeWarningLn(string format, params object[] parameters)
        {
            string txt = string.Format(format, parameters);
            write(Type.Warning, txt, true);
        }

        public static void writeInfo(string format, params object[] parameters)
        {
            string txt = string.Format(format, parameters);
            write(Type.Info, txt, false);
        }


        public static void writeInfoLn(string format, params object[] parameters)
        {
            string txt = string.Format(format, parameters);
            write(Type.Info, txt, true);
        }


        public static void writeDebug(string format, params object[] parameters)
        {
            string txt = string.Format(format, parameters);
            write(Type.Debug, txt, false);
        }

        public static void writeDebugLn(string format, params object[] parameters)
        {
            string txt = string.Format(format, parameters);
            write(Type.Debug, txt, true);
        }

        /// <summary>
        /// Flips the static enabled switch that write checks and relabels the button with the
        /// action it now offers.
        /// </summary>
        private void enableLoggingButton_Click(object sender, EventArgs e)
        {
            enabled = !enabled;
            if (enabled)
            {
                this.enableLoggingButton.Text = "Stop logging";
            }
            else
            {
                this.enableLoggingButton.Text = "Start logging";
            }
        }

        private void clearButton_Click(object sender, EventArgs e)
        {
            Log.clear();
        }

        /// <summary>
        /// Restores the saved button states, captures the default button colour and builds any
        /// missing icons by scaling system icons down to iconSize with bicubic filtering. It then
        /// sizes the list to visibleLines; active is set last, so writes reach this list only from
        /// then on.
        /// </summary>
        private void Log_Load(object sender, EventArgs e)
        {
            toolStripButtonShowError.Checked = errorState;
            toolStripButtonShowInfo.Checked = infoState;
            toolStripButtonShowWarning.Checked = warningState;
            toolStripButtonShowDebug.Checked = debugState;
            buttonBackgroundColor = toolStripButtonShowError.BackColor;

            if (errorIcon == null)
            {
                errorIcon = new Bitmap(this.iconSize, this.iconSize);
                Graphics g = Graphics.FromImage(errorIcon);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(SystemIcons.Error.ToBitmap(), 0, 0, this.iconSize, this.iconSize);
                g.Dispose();
            }
            if (warningIcon == null)
            {
                warningIcon = new Bitmap(this.iconSize, this.iconSize);
                Graphics g = Graphics.FromImage(warningIcon);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(SystemIcons.Warning.ToBitmap(), 0, 0, this.iconSize, this.iconSize);
                g.Dispose();
            }
            if (infoIcon == null)
            {
                infoIcon = new Bitmap(this.iconSize, this.iconSize);
                Graphics g = Graphics.FromImage(infoIcon);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(SystemIcons.Information.ToBitmap(), 0, 0, this.iconSize, this.iconSize);
                g.Dispose();
            }
            if (debugIcon == null)
            {
                debugIcon = new Bitmap(this.iconSize, this.iconSize);
                Graphics g = Graphics.FromImage(debugIcon);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(SystemIcons.Shield.ToBitmap(), 0, 0, this.iconSize, this.iconSize);
                g.Dispose();
            }
            messageList.VirtualListSize = visibleLines.Count;
            active = this;
        }

        /// <summary>
        /// Clears active so the next ShowErrors builds a new window, and stores the button states.
        /// It also applies the debug button to debug logging itself, so unchecking it stops new
        /// debug messages from being recorded.
        /// </summary>
        private void Log_FormClosing(object sender, FormClosingEventArgs e)
        {
            active = null;
            errorState = toolStripButtonShowError.Checked;
            infoState = toolStripButtonShowInfo.Checked;
            warningState = toolStripButtonShowWarning.Checked;
            debugState = toolStripButtonShowDebug.Checked;
            if (debugState)
                Log.debugEnable();
            else
                Log.debugDisable();
        }

        /// <summary>
        /// Draws each row by hand: the type icon chosen by the first letter of Name, centred
        /// vertically, then the text to its right in black.
        /// </summary>
        private void messageList_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            if (e.Item == null)
                return;
            Point origin = e.Bounds.Location;
            Point textOrigin = e.Bounds.Location;
            // Centres the icon in the row; with a 17 pixel row and a 12 pixel icon, the offset is
            // (17 - 12) / 2 = 2 after integer division.
            origin.Y += ((e.Bounds.Bottom - e.Bounds.Top) - this.iconSize) / 2;
            switch (e.Item.Name[0])
            {
                case 'E':
                    e.Graphics.DrawImage(errorIcon, origin);
                    break;

                case 'W':
                    e.Graphics.DrawImage(warningIcon, origin);
                    break;

                case 'I':
                    e.Graphics.DrawImage(Log.infoIcon, origin);
                    break;

                case 'D':
                    e.Graphics.DrawImage(Log.debugIcon, origin);
                    break;
            }
            // Text starts 8 pixels past the icon width, which is 20 pixels with 12 pixel icons.
            textOrigin.X += 8 + errorIcon.Width;
            e.Graphics.DrawString(e.Item.Text, messageList.Font, Brushes.Black, textOrigin);
        }

        /// <summary>
        /// Serves rows from visibleLines by index; an index at or past its count gets a blank item
        /// instead of an out-of-range exception.
        /// </summary>
        private void messageList_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            if (e.ItemIndex < visibleLines.Count)
            {
                e.Item = visibleLines[e.ItemIndex];
            }
            else
            {
                e.Item = new ListViewItem();
            }
        }

        /// <summary>
        /// With CheckOnClick, the button has already toggled when Click fires, so Checked holds the
        /// new state; this sets or clears the Error bit and refilters. Only this button also
        /// changes its background.
        /// </summary>
        private void toolStripButtonShowError_Click(object sender, EventArgs e)
        {
            if (toolStripButtonShowError.Checked)
            {
                toolStripButtonShowError.BackColor = Color.LightSteelBlue;
                curFilterType = curFilterType | Type.Error;
            }
            else
            {
                toolStripButtonShowError.BackColor = buttonBackgroundColor;
                curFilterType = curFilterType & ~Type.Error;
            }
            Log.filter( curFilterType );
        }




        /// <summary>
        /// Same as the error button but for the Warning bit, without the colour change.
        /// </summary>
        private void toolStripButtonShowWarning_Click(object sender, EventArgs e)
        {
            if (toolStripButtonShowWarning.Checked)
            {
                curFilterType = curFilterType | Type.Warning;
            }
            else
            {
                curFilterType = curFilterType & ~Type.Warning;
            }
            Log.filter(curFilterType);
        }

        private void toolStripButtonShowInfo_Click(object sender, EventArgs e)
        {
            if (toolStripButtonShowInfo.Checked)
            {
                curFilterType = curFilterType | Type.Info;
            }
            else
            {
                curFilterType = curFilterType & ~Type.Info;
            }
            Log.filter(curFilterType);
        }

        /// <summary>
        /// Showing Debug only reveals debug entries already recorded; whether new ones are recorded
        /// follows this button once the window closes.
        /// </summary>
        private void toolStripButtonShowDebug_Click(object sender, EventArgs e)
        {
            if (toolStripButtonShowDebug.Checked)
            {
                curFilterType = curFilterType | Type.Debug;
            }
            else
            {
                curFilterType = curFilterType & ~Type.Debug;
            }
            Log.filter(curFilterType);
        }

        /// <summary>
        /// Keeps the single headerless column as wide as the view, less 8 pixels.
        /// </summary>
        private void messageList_Resize(object sender, EventArgs e)
        {
            this.messageList.Columns[0].Width = this.messageList.ClientRectangle.Width - 8;
        }


        /// <summary>
        /// Writes every entry, hidden ones included, in sequence order with a type prefix, after a
        /// timestamped header line, then opens the saved file through the shell. Any exception
        /// while writing or opening is shown in a message box.
        /// </summary>
        private void toolStripSaveFile_Click(object sender, EventArgs e)
        {
            saveFileDialog.AddExtension = true;
            saveFileDialog.CheckPathExists = true;
            saveFileDialog.DefaultExt = "txt";
            saveFileDialog.Filter = "Text file(*.txt)|*.txt";
            saveFileDialog.FilterIndex = 0;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    TextWriter sw = new StreamWriter(saveFileDialog.FileName);
                    sw.WriteLine("garviNor Revit Logfile " + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + sw.NewLine);
                    List<ListViewItem> msgList = new List<ListViewItem>(visibleLines.Count + hiddenLines.Count);
                    msgList.AddRange(visibleLines);
                    msgList.AddRange(hiddenLines);
                    // Merging the two lists breaks write order, so the entries are sorted by Tag
                    // again.
                    msgList.Sort((l1, l2) => (int)l1.Tag - (int)l2.Tag);
                    foreach (ListViewItem item in msgList)
                    {
                        switch (item.Name[0])
                        {
                            case 'E':
                                sw.Write("ERROR: ");
                                break;

                            case 'W':
                                sw.Write("WARN:  ");
                                break;

                            case 'I':
                                sw.Write("INFO:  ");
                                break;

                            case 'D':
                                sw.Write("DEBUG:  ");
                                break;

                            default:
                                sw.Write("????:  ");
                                break;
                        }
                        sw.WriteLine(item.Text);
                    }
                    sw.Close();
                    System.Diagnostics.Process.Start(saveFileDialog.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the toolbar and the owner-drawn, virtual-mode list and wires the handlers above;
        /// the debug button starts unchecked, while the other type buttons start checked.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Log));
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.messageList = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.enableLoggingButton = new System.Windows.Forms.ToolStripButton();
            this.clearButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonShowError = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonShowWarning = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonShowInfo = new System.Windows.Forms.ToolStripButton();
            this.toolStripSaveFile = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonShowDebug = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.enableLoggingButton,
            this.clearButton,
            this.toolStripSeparator1,
            this.toolStripButtonShowError,
            this.toolStripButtonShowWarning,
            this.toolStripButtonShowInfo,
            this.toolStripSaveFile,
            this.toolStripSeparator2,
            this.toolStripButtonShowDebug});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(950, 25);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "toolStrip1";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // messageList
            // 
            this.messageList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.messageList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.messageList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.messageList.Location = new System.Drawing.Point(0, 25);
            this.messageList.MultiSelect = false;
            this.messageList.Name = "messageList";
            this.messageList.OwnerDraw = true;
            this.messageList.ShowItemToolTips = true;
            this.messageList.Size = new System.Drawing.Size(950, 239);
            this.messageList.TabIndex = 1;
            this.messageList.UseCompatibleStateImageBehavior = false;
            this.messageList.View = System.Windows.Forms.View.Details;
            this.messageList.VirtualMode = true;
            this.messageList.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.messageList_DrawItem);
            this.messageList.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.messageList_RetrieveVirtualItem);
            this.messageList.Resize += new System.EventHandler(this.messageList_Resize);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 150;
            // 
            // enableLoggingButton
            // 
            this.enableLoggingButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.enableLoggingButton.Image = ((System.Drawing.Image)(resources.GetObject("enableLoggingButton.Image")));
            this.enableLoggingButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.enableLoggingButton.Name = "enableLoggingButton";
            this.enableLoggingButton.Size = new System.Drawing.Size(79, 22);
            this.enableLoggingButton.Text = "Stop logging";
            this.enableLoggingButton.Click += new System.EventHandler(this.enableLoggingButton_Click);
            // 
            // clearButton
            // 
            this.clearButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.clearButton.Image = ((System.Drawing.Image)(resources.GetObject("clearButton.Image")));
            this.clearButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.clearButton.Name = "clearButton";
            this.clearButton.Size = new System.Drawing.Size(38, 22);
            this.clearButton.Text = "Clear";
            this.clearButton.Click += new System.EventHandler(this.clearButton_Click);
            // 
            // toolStripButtonShowError
            // 
            this.toolStripButtonShowError.Checked = true;
            this.toolStripButtonShowError.CheckOnClick = true;
            this.toolStripButtonShowError.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripButtonShowError.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonShowError.Image = global::BrareVel_PXML.Properties.Resources.log_error;
            this.toolStripButtonShowError.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonShowError.Margin = new System.Windows.Forms.Padding(4, 1, 0, 2);
            this.toolStripButtonShowError.Name = "toolStripButtonShowError";
            this.toolStripButtonShowError.Padding = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.toolStripButtonShowError.Size = new System.Drawing.Size(24, 22);
            this.toolStripButtonShowError.Text = "toolStripButton1";
            this.toolStripButtonShowError.Click += new System.EventHandler(this.toolStripButtonShowError_Click);
            // 
            // toolStripButtonShowWarning
            // 
            this.toolStripButtonShowWarning.Checked = true;
            this.toolStripButtonShowWarning.CheckOnClick = true;
            this.toolStripButtonShowWarning.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripButtonShowWarning.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonShowWarning.Image = global::BrareVel_PXML.Properties.Resources.log_warning;
            this.toolStripButtonShowWarning.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonShowWarning.Margin = new System.Windows.Forms.Padding(4, 1, 0, 2);
            this.toolStripButtonShowWarning.Name = "toolStripButtonShowWarning";
            this.toolStripButtonShowWarning.Padding = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.toolStripButtonShowWarning.Size = new System.Drawing.Size(24, 22);
            this.toolStripButtonShowWarning.Text = "toolStripButton2";
            this.toolStripButtonShowWarning.Click += new System.EventHandler(this.toolStripButtonShowWarning_Click);
            // 
            // toolStripButtonShowInfo
            // 
            this.toolStripButtonShowInfo.Checked = true;
            this.toolStripButtonShowInfo.CheckOnClick = true;
            this.toolStripButtonShowInfo.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripButtonShowInfo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonShowInfo.Image = global::BrareVel_PXML.Properties.Resources.log_info;
            this.toolStripButtonShowInfo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonShowInfo.Margin = new System.Windows.Forms.Padding(4, 1, 0, 2);
            this.toolStripButtonShowInfo.Name = "toolStripButtonShowInfo";
            this.toolStripButtonShowInfo.Padding = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.toolStripButtonShowInfo.Size = new System.Drawing.Size(24, 22);
            this.toolStripButtonShowInfo.Text = "toolStripButton3";
            this.toolStripButtonShowInfo.Click += new System.EventHandler(this.toolStripButtonShowInfo_Click);
            // 
            // toolStripSaveFile
            // 
            this.toolStripSaveFile.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSaveFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripSaveFile.Image = ((System.Drawing.Image)(resources.GetObject("toolStripSaveFile.Image")));
            this.toolStripSaveFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripSaveFile.Name = "toolStripSaveFile";
            this.toolStripSaveFile.Size = new System.Drawing.Size(23, 22);
            this.toolStripSaveFile.Text = "toolStripButton1";
            this.toolStripSaveFile.Click += new System.EventHandler(this.toolStripSaveFile_Click);
            // 
            // toolStripButtonShowDebug
            // 
            this.toolStripButtonShowDebug.CheckOnClick = true;
            this.toolStripButtonShowDebug.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonShowDebug.Image = global::BrareVel_PXML.Properties.Resources.log_debug;
            this.toolStripButtonShowDebug.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonShowDebug.Name = "toolStripButtonShowDebug";
            this.toolStripButtonShowDebug.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonShowDebug.Text = "toolStripButton1";
            this.toolStripButtonShowDebug.Click += new System.EventHandler(this.toolStripButtonShowDebug_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // Log
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(950, 264);
            this.Controls.Add(this.messageList);
            this.Controls.Add(this.toolStrip);
            this.Name = "Log";
            this.Text = "Log";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Log_FormClosing);
            this.Load += new System.EventHandler(this.Log_Load);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
