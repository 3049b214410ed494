/*
 * Holds view models for several mode pages that edit speed and colour settings. Every setting is
 * read from and written to the shared NavigationViewModel.Instance.mixCircle object rather than to
 * the view model itself. Each mode page's worker copies its settings into the next slot of the
 * connected device's send ring buffer. Opening a mode page starts its worker once, sets mre,
 * stores the mode in NavigationViewModel.Instance.MC_Mode and bumps newTaskID; closing it resets
 * mre. MixCircleViewModel chooses the mode page to show through CurPage, and on SUB_CLOSE passes
 * the command string from StringTable entry 16882 to the view model of the page being shown.
 */
using System;
using System.Windows.Media;
using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64SE
{
    #region MC_BreathViewModel
    /// <summary>
    /// Mode page whose settings are held in mixCircle.breath: a speed, an RGB colour and a
    /// custom-colour flag. Its worker sends all three in every report slot it writes.
    /// </summary>
    public class MC_BreathViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Shared instance, created lazily on first read. The public setter can replace it.
        /// </summary>
        private static MC_BreathViewModel _Instance = null;
        public static MC_BreathViewModel Instance
        {
            get
            {
                // The first read creates the instance, and later reads return that same object. If
                // the setter stores null, the next read builds a new instance, and any state held
                // by the old one is not carried over.
                if (_Instance == null)
                {
                    _Instance = new MC_BreathViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }

        /// <summary>
        /// The value is stored as a UInt16 in breath.speed1, so the cast keeps only the low 16
        /// bits: 70000 is stored as 4464 and -1 as 65535. newTaskID is bumped only when the
        /// incoming int differs from the stored value.
        /// </summary>
        public int BreathSpeed { get { return NavigationViewModel.Instance.mixCircle.breath.speed1; } set { if (NavigationViewModel.Instance.mixCircle.breath.speed1 != value) { NavigationViewModel.Instance.mixCircle.breath.speed1 = (UInt16)value; newTaskID++; } } }

        /// <summary>
        /// Each read builds a new brush from breath.r, g and b using Color.FromRgb, so the result
        /// is always fully opaque and two reads never return the same object.
        /// </summary>
        public SolidColorBrush BreathColor { 
            get {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r,
                    NavigationViewModel.Instance.mixCircle.breath.g,
                    NavigationViewModel.Instance.mixCircle.breath.b));
            } 
            set {
                // Only the red, green and blue channels are compared. A brush that differs only in
                // alpha counts as unchanged, is not stored and does not bump newTaskID. A null
                // value throws NullReferenceException when value.Color is read.
                if (NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R ||
                     NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G ||
                     NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    // This setter bumps newTaskID but does not call PropertyChangedSupport, unlike
                    // the NormallyColor setter further down.
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Unlike the speed and colour setters, this setter stores the value and bumps newTaskID on
        /// every assignment, even when the value has not changed.
        /// </summary>
        public Byte IsCustomRGB { get { return NavigationViewModel.Instance.mixCircle.breath.isCustomRGB; } set { NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value; newTaskID++; } }


        /// <summary>
        /// Loading the page issues OPEN through PageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Always returns true. Checking the command name is left to Enum.Parse in PageCmd_Execute.
        /// </summary>
        public override bool PageCmd_CanExecute(Object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(Object parameter)
        {
            // The parameter must be a string naming an MC_BreathPageCmd member, matched without
            // regard to case, so "open" and "OPEN" behave alike. A non-string parameter throws
            // InvalidCastException, null throws ArgumentNullException, and an unknown name throws
            // ArgumentException.
            switch ((MC_BreathPageCmd)Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true))
            {
                case MC_BreathPageCmd.OPEN:
                    // PageThreadInit is called only while tPage is null. Later OPEN commands skip
                    // it, and only set mre, update the mode and bump newTaskID.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Stores this page's mode in the shared MC_Mode, then bumps newTaskID in the
                    // same way the setters do.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BREATH;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                // CLOSE only resets mre and clears IsEnabled. The worker, MC_Mode and the stored
                // settings are left as they are, so a later OPEN carries on with the same values.
                case MC_BreathPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        /// <summary>
        /// Writes one report into the sendBuf of the device at fastConnList[conn_index]. When
        /// conn_index is -1, nothing is written and writeAddr does not move.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Slot layout used here: byte 0 = 8, byte 1 = 11, byte 3 = 3, bytes 4 and 5 hold
                // the speed, byte 8 the custom flag, and bytes 9 to 11 hold red, green and blue.
                // Bytes 2, 6 and 7 are not assigned by this method.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 3;
                // The speed is written low byte first. A BreathSpeed of 300 gives byte 4 = 44 and
                // byte 5 = 1, because 300 = 1 * 256 + 44.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each BreathColor read builds a fresh brush, so these three lines create three
                // brushes; the bytes copied come from the stored breath channels.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;
                
                // writeAddr moves forward only after every byte of the slot has been written. The
                // modulo keeps it within 0 to 511, so 511 goes to 512 and then wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;         
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
    #endregion
    #region MC_GradientViewModel
    /// <summary>
    /// Mode page with a single setting, mixCircle.gradient.speed1. Its reports carry the speed but
    /// no colour or flag bytes.
    /// </summary>
    public class MC_GradientViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Same lazy shared-instance pattern as MC_BreathViewModel.
        /// </summary>
        private static MC_GradientViewModel _Instance = null;
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_GradientViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }

        /// <summary>
        /// Uses the same UInt16 cast and change check as BreathSpeed, so 65536 is stored as 0.
        /// </summary>
        public int GradientSpeed { get { return NavigationViewModel.Instance.mixCircle.gradient.speed1; } set { if (NavigationViewModel.Instance.mixCircle.gradient.speed1 != value) { NavigationViewModel.Instance.mixCircle.gradient.speed1 = (UInt16)value; newTaskID++; } } }


        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(Object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(Object parameter)
        {
            // Parses a name from MC_GradientPageCmd without regard to case. Null, non-string or
            // unknown input throws the same exceptions as on the breath page.
            switch ((MC_GradientPageCmd)Enum.Parse(typeof(MC_GradientPageCmd), (string)parameter, true))
            {
                case MC_GradientPageCmd.OPEN:
                    // The worker is started only while tPage is null, and every OPEN sets mre.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // The value stored in MC_Mode here is what PageThread_Proc later copies into
                    // byte 3.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                // Leaves the worker and MC_Mode unchanged.
                case MC_GradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        /// <summary>
        /// Uses the same slot header as the breath page, but writes only bytes 0, 1, 3, 4 and 5.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Byte 3 takes whatever MC_Mode holds at the moment the slot is written, not a
                // fixed literal. The byte cast keeps only the low 8 bits of that int.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (Byte)NavigationViewModel.Instance.MC_Mode;
                // Low byte first, then high byte: a GradientSpeed of 1000 gives 232 and 3, because
                // 3 * 256 + 232 = 1000.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(GradientSpeed >> 8);
                // After slot 511, the index wraps back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
    #endregion
    #region MC_NormallyViewModel
    /// <summary>
    /// Mode page with a fixed colour stored in mixCircle.normally and a custom-colour flag. It has
    /// no speed setting.
    /// </summary>
    public class MC_NormallyViewModel : Helpers.ViewModelBase
    {
        private static MC_NormallyViewModel _Instance = null;
        public static MC_NormallyViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_NormallyViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }

        public SolidColorBrush NormallyColor
        {
            // Each read returns a new fully opaque brush built from the normally channels.
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r,
                    NavigationViewModel.Instance.mixCircle.normally.g,
                    NavigationViewModel.Instance.mixCircle.normally.b));
            }
            set
            {
                // Compares only the RGB channels, so a change in alpha alone is ignored. A null
                // value throws when value.Color is read.
                if (NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R ||
                     NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G ||
                     NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;
                    // Unlike BreathColor, a changed colour also calls PropertyChangedSupport with
                    // the name from StringTable entry 20778.
                    PropertyChangedSupport(StringTable.Get(20778));
                }
            }
        }
        /// <summary>
        /// Stores the value and bumps newTaskID on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public Byte IsCustomRGB { get { return NavigationViewModel.Instance.mixCircle.normally.isCustomRGB; } set { NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value; newTaskID++; } }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(Object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(Object parameter)
        {
            // Parses the name without regard to case. A null, non-string or unknown parameter
            // throws.
            switch ((MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true))
            {
                case MC_NormallyPageCmd.OPEN:
                    // PageThreadInit runs only on the first OPEN that finds tPage null.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                // Only resets mre and clears IsEnabled; the stored colour and MC_Mode stay as they
                // are.
                case MC_NormallyPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        /// <summary>
        /// Writes byte 0 = 8, byte 1 = 11, byte 3 = 7, the flag at byte 8 and the colour at bytes 9
        /// to 11. Bytes 4 and 5 are not written by this page.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 7;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each NormallyColor read builds a new brush, so the three channel bytes come from
                // three separate brushes made from the same stored values.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;
                
                // Advances writeAddr only after the whole slot is filled, wrapping it to 0 after
                // 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }
        }
    }
    #endregion
    #region MC_StarViewModel
    /// <summary>
    /// Mode page with a single setting, mixCircle.star.speed1.
    /// </summary>
    public class MC_StarViewModel : Helpers.ViewModelBase
    {
        private static MC_StarViewModel _Instance = null;
        public static MC_StarViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_StarViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }

        /// <summary>
        /// The UInt16 cast keeps the low 16 bits, and newTaskID changes only when the value differs
        /// from the stored one.
        /// </summary>
        public int StarSpeed { get { return NavigationViewModel.Instance.mixCircle.star.speed1; } set { if (NavigationViewModel.Instance.mixCircle.star.speed1 != value) { NavigationViewModel.Instance.mixCircle.star.speed1 = (UInt16)value; newTaskID++; } } }


        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(Object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(Object parameter)
        {
            // A null, non-string or unknown name throws before any case runs.
            switch ((MC_StarPageCmd)Enum.Parse(typeof(MC_StarPageCmd), (string)parameter, true))
            {
                case MC_StarPageCmd.OPEN:
                    // The worker is started once, while tPage is null; each later OPEN only sets
                    // mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STAR;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                // The worker stays as it is; only mre and IsEnabled change.
                case MC_StarPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        /// <summary>
        /// Writes byte 3 = 6 and the star speed, low byte then high byte, into bytes 4 and 5. Skips
        /// all writes when conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 6;
                // A StarSpeed of 258 gives byte 4 = 2 and byte 5 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(StarSpeed >> 8);
                // Wraps the index back to 0 after slot 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
    #endregion
    #region MC_StreamViewModel
    /// <summary>
    /// Mode page with a single setting, mixCircle.stream.speed1.
    /// </summary>
    public class MC_StreamViewModel : Helpers.ViewModelBase
    {
        private static MC_StreamViewModel _Instance = null;
        public static MC_StreamViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_StreamViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }

        /// <summary>
        /// Uses the same UInt16 cast and change check as the other speed properties.
        /// </summary>
        public int StreamSpeed { get { return NavigationViewModel.Instance.mixCircle.stream.speed1; } set { if (NavigationViewModel.Instance.mixCircle.stream.speed1 != value) { NavigationViewModel.Instance.mixCircle.stream.speed1 = (UInt16)value; newTaskID++; } } }


        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(Object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(Object parameter)
        {
            // The name is parsed without regard to case as an MC_StreamPageCmd.
            switch ((MC_StreamPageCmd)Enum.Parse(typeof(MC_StreamPageCmd), (string)parameter, true))
            {
                case MC_StreamPageCmd.OPEN:
                    // PageThreadInit is called only while tPage is null.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                // Only resets mre and clears IsEnabled.
                case MC_StreamPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        /// <summary>
        /// Byte 3 = 5 here; otherwise the slot has the same layout as the star page.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 5;
                // The speed is written low byte first into bytes 4 and 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(StreamSpeed >> 8);
                // Wraps the index back to 0 after slot 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
    #endregion
    #region MixCircleViewModel
    /// <summary>
    /// Host view model that chooses which mode page to show by setting CurPage, and closes the
    /// shown page on SUB_CLOSE. Its OPEN case only sets IsEnabled; it starts no worker.
    /// </summary>
    public class MixCircleViewModel : Helpers.ViewModelBase
    {
        private static MixCircleViewModel _Instance = null;
        /// <summary>
        /// Lazy shared instance; the setter can replace it, and a null value makes the next read
        /// build a new one.
        /// </summary>
        public static MixCircleViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MixCircleViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }


        /// <summary>
        /// Loading the page issues OPEN through PageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(Object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(Object parameter)
        {
            // Parsed once into cmd without regard to case. A null, non-string or unknown parameter
            // throws before any branch runs, so no state changes in that case.
            MixCirclePageCmd cmd = (MixCirclePageCmd)Enum.Parse(typeof(MixCirclePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MixCirclePageCmd.OPEN:
                    IsEnabled = true;
                    break;
                // Every page-choosing branch takes the same three steps: it clears MC_Sync, points
                // CurPage at a relative Uri built from a StringTable entry, and sets IsNaviEnabled
                // to false, which SUB_CLOSE checks later.
                case MixCirclePageCmd.MC_APM_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    // The entry used here must match the one SUB_CLOSE compares for this page, or
                    // closing will not reach the matching view model.
                    CurPage = new Uri(StringTable.Get(26752), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STREAM:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(StringTable.Get(26798), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(StringTable.Get(26838), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_STAR:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(StringTable.Get(26882), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_NORMALLY:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(StringTable.Get(26918), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BREATH:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(StringTable.Get(26962), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_GRADIENT:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(StringTable.Get(27002), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_BLINK:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(StringTable.Get(27052), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                case MixCirclePageCmd.MC_APM_REPTILE:
                    NavigationViewModel.Instance.MC_Sync = false;
                    CurPage = new Uri(StringTable.Get(27090), UriKind.Relative);
                    IsNaviEnabled = false;
                    break;
                // Acts only while CurPage is set and navigation is disabled. Because it re-enables
                // navigation, a second SUB_CLOSE in a row does nothing.
                case MixCirclePageCmd.SUB_CLOSE: 
                    if (CurPage != null && !IsNaviEnabled)
                    {
                        // CurPage is matched as text against the same entries the choosing
                        // branches used. The matching view model is sent the command string from
                        // entry 16882 through its PageCmd.
                        string curPage = CurPage.ToString();
                        if (curPage == StringTable.Get(26752))
                            MC_ApmStreamViewModel.Instance.PageCmd.Execute(StringTable.Get(16882));
                        else if (curPage == StringTable.Get(26798))
                            MC_StreamViewModel.Instance.PageCmd.Execute(StringTable.Get(16882));
                        else if (curPage == StringTable.Get(26838))
                            MC_GradientViewModel.Instance.PageCmd.Execute(StringTable.Get(16882));
                        else if (curPage == StringTable.Get(26882))
                            MC_StarViewModel.Instance.PageCmd.Execute(StringTable.Get(16882));
                        else if (curPage == StringTable.Get(26962))
                            MC_BreathViewModel.Instance.PageCmd.Execute(StringTable.Get(16882));
                        else if (curPage == StringTable.Get(27002))
                            MC_ApmGradientViewModel.Instance.PageCmd.Execute(StringTable.Get(16882));
                        else if (curPage == StringTable.Get(26918))
                            MC_NormallyViewModel.Instance.PageCmd.Execute(StringTable.Get(16882));
                        else if (curPage == StringTable.Get(27052))
                            MC_BlinkViewModel.Instance.PageCmd.Execute(StringTable.Get(16882));
                        else if (curPage == StringTable.Get(27090))
                            MC_ApmReptileViewModel.Instance.PageCmd.Execute(StringTable.Get(16882));
                        // Navigation is re-enabled even when no entry matched; in that case no
                        // view model receives the command.
                        IsNaviEnabled = true;
                    }
                    break;
                // CurPage is cleared only here and not in SUB_CLOSE. Between the two commands,
                // CurPage still names the closed page while IsNaviEnabled is true.
                case MixCirclePageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;

        }
        }

        /// <summary>
        /// Starts true, so SUB_CLOSE does nothing until a page-choosing command has disabled
        /// navigation.
        /// </summary>
        private bool _IsNaviEnabled = true;
        /// <summary>
        /// Calls PropertyChangedSupport with the name from StringTable entry 20416 on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        public bool IsNaviEnabled { get { return _IsNaviEnabled; } set { _IsNaviEnabled = value; PropertyChangedSupport(StringTable.Get(20416)); } }
    }
    #endregion
}
