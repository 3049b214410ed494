/*
 * Five page view models (gradient, helix, ladder, love and moba) edit lighting settings kept in
 * NavigationViewModel.Instance.mixButtom, where each class owns one sub-structure. Property
 * setters write straight into that shared structure and add one to newTaskID, so the settings live
 * in mixButtom and never in the view model itself. PageCmd_Execute handles the page's OPEN and
 * CLOSE commands: OPEN creates the page thread on first use, calls mre.Set, stores the page's mode
 * in MB_Mode and sets IsEnabled, while CLOSE calls mre.Reset and clears IsEnabled. PageThread_Proc
 * packs the current settings into the next row of the connected device's send buffer and advances
 * a 512-row ring index. All five classes follow the same pattern and differ only in the
 * sub-structure they use, the byte they write at column 2, and which extra columns they fill.
 */
using System;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using System.Windows.Threading;
using System.IO.IsolatedStorage;

using System.IO.Compression;

using RenraDex.Helpers;

using WinState = System.Windows.WindowState;

namespace RenraDex.Keyboard.M75F
{
    /// <summary>
    /// Edits mixButtom.gradient, which has only a speed, so its send row carries no colour or
    /// custom-RGB bytes.
    /// </summary>
    public class MB_GradientViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created singleton; it stays null until Instance is first
        /// read.
        /// </summary>
        private static MB_GradientViewModel instance = null;
        /// <summary>
        /// The first read builds the instance. Assigning null through the setter makes the next
        /// read build a new one, and assigning another object replaces the shared one for every
        /// caller that reads Instance afterwards.
        /// </summary>
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_GradientViewModel();
                }
                return MB_GradientViewModel.instance;
            }
            set
            {
                MB_GradientViewModel.instance = value;
            }
        }

        /// <summary>
        /// Speed is exposed as an int but stored as the ushort speed1. The setter only changes the
        /// stored value and newTaskID when the new value differs, so rebinding an equal value has
        /// no effect.
        /// </summary>
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.gradient.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    // The cast keeps only the low 16 bits. For example, 70000 is stored as 4464,
                    // and because 4464 still differs from 70000, setting 70000 again takes this
                    // branch a second time.
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (ushort)(value);
                    newTaskID += 1;
                }
            }
        }

        /// <summary>
        /// When the page loads, it sends the string returned by HiddenStrings.Get through PageCmd,
        /// so that string has to name a member of MB_GradientPageCmd or the parse in
        /// PageCmd_Execute throws.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(0x4160));
        }
        /// <summary>
        /// Always returns true, so the page command is never disabled.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Turns the command parameter into an MB_GradientPageCmd and runs the open or close steps.
        /// Any other enum member falls through to default and changes nothing.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "open" and "OPEN" both match. A parameter that isn't a
            // string throws InvalidCastException, null throws ArgumentNullException, and a name
            // that isn't in the enum throws ArgumentException.
            MB_GradientPageCmd cmd = (MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_GradientPageCmd.OPEN:
                    {
                        // The thread is created only on the first OPEN. Later OPENs reuse it and
                        // only call mre.Set again, so reopening never starts a second thread.
                        if (tPage == null)
                        {
                            PageThreadInit(0x1e);// 30
                        }
                        mre.Set();
                        // Records which effect page is active in the navigation model. The
                        // existing comment gives the GRADIENT value as 4.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;// 4
                        newTaskID += 1;
                        // IsEnabled is set last, after the thread, MB_Mode and newTaskID are
                        // updated.
                        this.IsEnabled = true;
                        break;
                    }
                case MB_GradientPageCmd.CLOSE:
                    {
                        // CLOSE resets mre and clears IsEnabled but keeps tPage, so the next OPEN
                        // reuses the same thread.
                        mre.Reset();
                        this.IsEnabled = false;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Writes one row for the current connection into its send buffer. The row is indexed as
        /// data[writeAddr, column], so the buffer needs at least six columns for this method.
        /// </summary>
        public override void PageThread_Proc()
        {
            // When conn_index is -1, nothing is written and writeAddr stays the same.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Columns 0 and 1 hold the same fixed pair, 0x08 and 0x05, in all five page
                // threads; only the content from column 2 onward differs.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Unlike the other four pages, column 2 is read from mixButtom.mode instead of a
                // fixed constant, so it carries whatever mode is stored at the time of the call.
                // Column 3 is not written and keeps its earlier contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;

                // Speed is split little-endian across columns 4 and 5. For example, a speed of 300
                // (0x012C) gives 0x2C (44) in column 4 and 0x01 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(GradientSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);

                // Moves to the next row so the next call doesn't overwrite this one.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                // Wraps the index to make a 512-row ring. After row 511 the next write goes to row
                // 0 and overwrites whatever that row held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }

    /// <summary>
    /// Edits mixButtom.helix: speed, a custom-RGB flag and an RGB colour. All three go into the
    /// same send row.
    /// </summary>
    public class MB_HelixViewModel : ViewModelBase
    {
        private static MB_HelixViewModel instance = null;
        public static MB_HelixViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_HelixViewModel();
                }
                return MB_HelixViewModel.instance;
            }
            set
            {
                MB_HelixViewModel.instance = value;
            }
        }

        /// <summary>
        /// Same rule as the gradient speed: the value is cut to 16 bits, and newTaskID changes only
        /// when the stored value differs.
        /// </summary>
        public int HelixSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.helix.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.helix.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.helix.speed1 = (ushort)(value);
                    newTaskID += 1;
                }
            }
        }
        /// <summary>
        /// The colour is stored as three separate bytes (r, g, b) in mixButtom.helix and exposed to
        /// the UI as a brush.
        /// </summary>
        public SolidColorBrush HelixColor
        {
            get
            {
                // Every read creates a new brush from the stored bytes, so changing a returned
                // brush doesn't change the settings; only assigning through the setter does.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.helix.r, NavigationViewModel.Instance.mixButtom.helix.g, NavigationViewModel.Instance.mixButtom.helix.b));
            }
            set
            {
                // While the page is closed (IsEnabled false), assignments are ignored, so a colour
                // picker pushing values during load or after CLOSE leaves the stored colour
                // unchanged. A null brush throws here while the page is enabled.
                if (IsEnabled == true)
                {
                    // All three channels are written together, and only if at least one differs.
                    // For example, changing (255,0,0) to (255,0,1) rewrites all three and adds one
                    // to newTaskID once.
                    if ((NavigationViewModel.Instance.mixButtom.helix.r != value.Color.R) ||
                        (NavigationViewModel.Instance.mixButtom.helix.g != value.Color.G) ||
                        (NavigationViewModel.Instance.mixButtom.helix.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.helix.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.helix.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.helix.b = value.Color.B;
                        newTaskID += 1;
                    }
                }
            }
        }
        /// <summary>
        /// Unlike speed and colour, this setter adds one to newTaskID on every assignment, even
        /// when the value stays the same.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.helix.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.helix.isCustomRGB = value;
                newTaskID += 1;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(0x4160));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Same command handling as the gradient page, but OPEN stores MB_MODE_CMD.HELIX in
        /// MB_Mode.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            MB_HelixPageCmd cmd = (MB_HelixPageCmd)Enum.Parse(typeof(MB_HelixPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_HelixPageCmd.OPEN:
                    {
                        if (tPage == null)
                        {
                            PageThreadInit(0x1e);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.HELIX;// 23
                        newTaskID += 1;
                        this.IsEnabled = true;
                        break;
                    }
                case MB_HelixPageCmd.CLOSE:
                    {
                        mre.Reset();
                        this.IsEnabled = false;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Fills columns 0–2, 4–5 and 8–11 of the current row; columns 3, 6 and 7 keep their
        /// earlier contents. The buffer therefore needs at least 12 columns.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Column 2 is the fixed value 0x17 (23), the same number the existing comment
                // gives for MB_MODE_CMD.HELIX.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x17;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(HelixSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(HelixSpeed >> 8);

                // The custom-RGB byte goes in column 8 as stored, without any conversion.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                // Columns 9–11 take R, G and B. Each HelixColor read builds a new brush from the
                // same stored bytes, so the three reads agree unless another thread changes
                // mixButtom.helix between them.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = HelixColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = HelixColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = HelixColor.Color.B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }

    /// <summary>
    /// Edits mixButtom.ladder. It has the helix fields plus a direction byte, which is the only
    /// page that writes column 3.
    /// </summary>
    public class MB_LadderViewModel : ViewModelBase
    {
        private static MB_LadderViewModel instance = null;
        public static MB_LadderViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_LadderViewModel();
                }
                return MB_LadderViewModel.instance;
            }
            set
            {
                MB_LadderViewModel.instance = value;
            }
        }

        /// <summary>
        /// Cut to 16 bits like the other speeds; newTaskID changes only on a real change.
        /// </summary>
        public int LadderSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ladder.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.ladder.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ladder.speed1 = (ushort)(value);
                    newTaskID += 1;
                }
            }
        }
        /// <summary>
        /// Same brush mapping as the helix colour, but on mixButtom.ladder. Assignments count only
        /// while IsEnabled is true.
        /// </summary>
        public SolidColorBrush LadderColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.ladder.r, NavigationViewModel.Instance.mixButtom.ladder.g, NavigationViewModel.Instance.mixButtom.ladder.b));
            }
            set
            {
                if (IsEnabled == true)
                {
                    if ((NavigationViewModel.Instance.mixButtom.ladder.r != value.Color.R) ||
                        (NavigationViewModel.Instance.mixButtom.ladder.g != value.Color.G) ||
                        (NavigationViewModel.Instance.mixButtom.ladder.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.ladder.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.ladder.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.ladder.b = value.Color.B;
                        newTaskID += 1;
                    }
                }
            }
        }

        /// <summary>
        /// Adds one to newTaskID on every set, whether or not the value changes.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB = value;
                newTaskID += 1;
            }
        }
        /// <summary>
        /// Stores the byte that ends up in column 3 of the send row. Like IsCustomRGB, every
        /// assignment adds one to newTaskID, even when the value is the same.
        /// </summary>
        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ladder.dir;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.ladder.dir = value;
                newTaskID += 1;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(0x4160));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// OPEN stores MB_MODE_CMD.LADDER in MB_Mode; otherwise it works like the other pages.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            MB_LadderPageCmd cmd = (MB_LadderPageCmd)Enum.Parse(typeof(MB_LadderPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_LadderPageCmd.OPEN:
                    {
                        if (tPage == null)
                        {
                            PageThreadInit(0x1e);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.LADDER;
                        newTaskID += 1;
                        this.IsEnabled = true;
                        break;
                    }
                case MB_LadderPageCmd.CLOSE:
                    {
                        mre.Reset();
                        this.IsEnabled = false;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Fills columns 0–5 and 8–11. It is the only page thread shown that also fills column 3;
        /// columns 6 and 7 are left as they were.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Column 2 is the fixed value 0x0b (11) for this page.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x0b;
                // The direction byte goes into column 3 as stored.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;

                // Speed uses the same little-endian split as the other pages; for example, 1000
                // (0x03E8) gives 0xE8 in column 4 and 0x03 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(LadderSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LadderSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                // Columns 9–11 come from the stored ladder RGB bytes through a new brush on each
                // read.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = LadderColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = LadderColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = LadderColor.Color.B;

                // Advances and wraps the shared ring index of this connection's send buffer. Any
                // page thread writing to the same connection moves this same index.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }

    /// <summary>
    /// Edits mixButtom.love: speed, a custom-RGB flag and a colour, laid out in the send row the
    /// same way as the helix page.
    /// </summary>
    public class MB_LoveViewModel : ViewModelBase
    {
        private static MB_LoveViewModel instance = null;
        public static MB_LoveViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_LoveViewModel();
                }
                return MB_LoveViewModel.instance;
            }
            set
            {
                MB_LoveViewModel.instance = value;
            }
        }

        /// <summary>
        /// Same 16-bit narrowing and change check as the other speed properties.
        /// </summary>
        public int LoveSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.love.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.love.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.love.speed1 = (ushort)(value);
                    newTaskID += 1;
                }
            }
        }
        /// <summary>
        /// Stores the colour as three bytes in mixButtom.love. While the page is closed,
        /// assignments are ignored, so the stored colour only changes between OPEN and CLOSE.
        /// </summary>
        public SolidColorBrush LoveColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.love.r, NavigationViewModel.Instance.mixButtom.love.g, NavigationViewModel.Instance.mixButtom.love.b));
            }
            set
            {
                if (IsEnabled == true)
                {
                    if ((NavigationViewModel.Instance.mixButtom.love.r != value.Color.R) ||
                        (NavigationViewModel.Instance.mixButtom.love.g != value.Color.G) ||
                        (NavigationViewModel.Instance.mixButtom.love.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.love.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.love.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.love.b = value.Color.B;
                        newTaskID += 1;
                    }
                }
            }
        }

        /// <summary>
        /// Every assignment adds one to newTaskID, even without a change.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.love.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.love.isCustomRGB = value;
                newTaskID += 1;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(0x4160));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// OPEN stores MB_MODE_CMD.LOVE in MB_Mode; the thread is created only if tPage is still
        /// null.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            MB_LovePageCmd cmd = (MB_LovePageCmd)Enum.Parse(typeof(MB_LovePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_LovePageCmd.OPEN:
                    {
                        if (tPage == null)
                        {
                            PageThreadInit(0x1e);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.LOVE;
                        newTaskID += 1;
                        this.IsEnabled = true;
                        break;
                    }
                case MB_LovePageCmd.CLOSE:
                    {
                        mre.Reset();
                        this.IsEnabled = false;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Writes columns 0–2, 4–5 and 8–11 for the current connection, or nothing when conn_index
        /// is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Column 2 is the fixed value 0x14 (20) for this page.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x14;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(LoveSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LoveSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                // The colour bytes go into columns 9–11 in R, G, B order.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = LoveColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = LoveColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = LoveColor.Color.B;

                // With 512 rows, the 513th call for a connection writes to the same row as the
                // first call.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }

    /// <summary>
    /// Edits mixButtom.moba. The fields and send-row layout are the same as the love and helix
    /// pages; only the sub-structure and the column 2 value differ.
    /// </summary>
    public class MB_MobaViewModel : ViewModelBase
    {
        private static MB_MobaViewModel instance = null;
        public static MB_MobaViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_MobaViewModel();
                }
                return MB_MobaViewModel.instance;
            }
            set
            {
                MB_MobaViewModel.instance = value;
            }
        }

        /// <summary>
        /// The value is cut to a ushort when stored, so negative input wraps; for example, -1 is
        /// stored as 65535.
        /// </summary>
        public int MobaSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.moba.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.moba.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.moba.speed1 = (ushort)(value);
                    newTaskID += 1;
                }
            }
        }
        /// <summary>
        /// The colour writes are gated on IsEnabled and applied only when a channel changes, as on
        /// the other colour pages.
        /// </summary>
        public SolidColorBrush MobaColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.moba.r, NavigationViewModel.Instance.mixButtom.moba.g, NavigationViewModel.Instance.mixButtom.moba.b));
            }
            set
            {
                if (IsEnabled == true)
                {
                    if ((NavigationViewModel.Instance.mixButtom.moba.r != value.Color.R) ||
                        (NavigationViewModel.Instance.mixButtom.moba.g != value.Color.G) ||
                        (NavigationViewModel.Instance.mixButtom.moba.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.moba.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.moba.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.moba.b = value.Color.B;
                        newTaskID += 1;
                    }
                }
            }
        }

        /// <summary>
        /// Like the other custom-RGB flags, every assignment adds one to newTaskID.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.moba.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.moba.isCustomRGB = value;
                newTaskID += 1;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(0x4160));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// OPEN stores MB_MODE_CMD.MOBA in MB_Mode and sets IsEnabled last; CLOSE keeps the thread
        /// for reuse.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            MB_MobaPageCmd cmd = (MB_MobaPageCmd)Enum.Parse(typeof(MB_MobaPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_MobaPageCmd.OPEN:
                    {
                        if (tPage == null)
                        {
                            PageThreadInit(0x1e);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.MOBA;
                        newTaskID += 1;
                        this.IsEnabled = true;
                        break;
                    }
                case MB_MobaPageCmd.CLOSE:
                    {
                        mre.Reset();
                        this.IsEnabled = false;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Same row layout as the love page, with this page's own column 2 value.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Column 2 is the fixed value 0x15 (21) for this page.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x15;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(MobaSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(MobaSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                // Columns 9–11 are read from a new brush on each access to MobaColor.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = MobaColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = MobaColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = MobaColor.Color.B;

                // Advances to the next row and wraps after 511, so the index always stays between
                // 0 and 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
