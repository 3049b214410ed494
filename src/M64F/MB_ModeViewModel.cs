/*
 * Five page view models, one per lighting mode, each edit their own part of the shared
 * NavigationViewModel.Instance.mixButtom record and write it as one fixed-layout row into the
 * selected connection's send ring. None of them keeps a copy of its settings. Getters read
 * straight from mixButtom and setters write back into it, adding one to newTaskID when they store
 * a value. OPEN, which the Loaded command also issues, creates the page thread once, calls
 * mre.Set, records the mode in NavigationViewModel.Instance.MB_Mode and enables color edits; CLOSE
 * calls mre.Reset and disables them. PageThread_Proc fills the row at sendBuf.writeAddr with two
 * fixed header bytes, a mode byte, the speed low byte first, the RGB bytes and any per-mode
 * extras, then advances writeAddr modulo 512.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.M64F
{
    #region 旋转
    /// <summary>
    /// Rotation page: binds speed, the custom-RGB flag and the color to mixButtom.rotation, and
    /// sends them with the literal 17 in byte 2.
    /// </summary>
    public class MB_RotationViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created instance; the Instance setter can replace it, and
        /// assigning null makes the next read build a fresh one.
        /// </summary>
        private static MB_RotationViewModel _Instance;
        public static MB_RotationViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_RotationViewModel();
                }
                return MB_RotationViewModel._Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        /// <summary>
        /// Exposed as int for binding but stored as UInt16, so values outside 0..65535 wrap (70000
        /// is stored as 70000 - 65536 = 4464); newTaskID only moves when the incoming value differs
        /// from the stored one.
        /// </summary>
        public int RotationSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.rotation.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.rotation.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.rotation.speed1 = (UInt16)value;
                    newTaskID += 1;
                }
            }
        }
        /// <summary>
        /// Each read builds a new brush from the stored r, g and b bytes, so two reads never return
        /// the same object; compare .Color, not the brush.
        /// </summary>
        public SolidColorBrush RotationColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.rotation.r, NavigationViewModel.Instance.mixButtom.rotation.g, NavigationViewModel.Instance.mixButtom.rotation.b));
            }
            set
            {
                // Writes are dropped while IsEnabled is false, that is before the first OPEN or
                // after CLOSE, so a color pushed in while the page is closed leaves the stored
                // rotation color untouched.
                if (IsEnabled)
                {
                    // Stores and counts only when at least one channel changes; the incoming alpha
                    // is never kept, because only R, G and B are stored.
                    if (NavigationViewModel.Instance.mixButtom.rotation.r != value.Color.R || NavigationViewModel.Instance.mixButtom.rotation.g != value.Color.G || NavigationViewModel.Instance.mixButtom.rotation.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.rotation.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.rotation.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.rotation.b = value.Color.B;
                        newTaskID += 1;
                    }
                }
            }
        }
        /// <summary>
        /// Unlike the speed and color setters, this one has no equality check: writing the same
        /// byte again still adds one to newTaskID.
        /// </summary>
        public Byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.rotation.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.rotation.isCustomRGB = value;
                newTaskID += 1;
            }
        }
        /// <summary>
        /// Opens the page on load by passing the enum name "OPEN" to PageCmd, the same text that
        /// PageCmd_Execute parses back with Enum.Parse.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MB_RotationPageCmd.OPEN.ToString());
        }

        /// <summary>
        /// Always executable, so the parse in PageCmd_Execute is the only check made on the
        /// parameter.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MB_RotationPageCmd value. Case is ignored,
            // so "open" works. A non-string throws InvalidCastException, null throws
            // ArgumentNullException and an unknown name throws ArgumentException.
            switch ((MB_RotationPageCmd)Enum.Parse(typeof(MB_RotationPageCmd), (string)parameter, true))
            {
                case MB_RotationPageCmd.OPEN:
                    // The page thread is created only when tPage is null; CLOSE leaves tPage set,
                    // so after a CLOSE, OPEN here just calls mre.Set again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Records rotation as the active mode in the shared navigation model, then
                    // adds one to newTaskID as a property edit would.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROTATION;
                    newTaskID += 1;
                    // IsEnabled is set last in this sequence, so on this thread the color setter
                    // keeps rejecting writes until the mode has been recorded.
                    IsEnabled = true;
                    break;
                case MB_RotationPageCmd.CLOSE:
                    // CLOSE neither changes MB_Mode nor touches newTaskID; it only calls mre.Reset
                    // and turns color edits off.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        /// <summary>
        /// Writes one packet row for the selected connection; with conn_index at -1 nothing is
        /// written and writeAddr stays where it was.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Every index on these lines reads writeAddr again, so all fields land in one row
                // only because writeAddr is advanced after the last field. Bytes 0 and 1 carry the
                // same two constants in all five modes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 is the literal 17 here, whereas star, stream and wind send mixButtom.mode
                // in this slot.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 17;
                // The speed goes out little-endian in bytes 4 and 5: 300 = 0x012C gives 0x2C, then
                // 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RotationSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RotationSpeed >> 8);
                // Byte 8 carries the custom-RGB flag. Bytes 3, 6 and 7 are not written, so they
                // keep whatever this row held from an earlier pass round the ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each of these three reads builds its own brush from the same stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RotationColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RotationColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RotationColor.Color.B;
                // The ring has 512 rows: from 511 the address goes to 512 and then to 0, so the
                // oldest row is overwritten next.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }

        }
    }
    #endregion

    #region 流星
    /// <summary>
    /// Star page: like rotation, but it adds a second 16-bit value, StarCnt, kept in speed2, has no
    /// custom-RGB flag and takes byte 2 from mixButtom.mode.
    /// </summary>
    public class MB_StarViewModel : Helpers.ViewModelBase
    {
        private static MB_StarViewModel _Instance;
        /// <summary>
        /// Lazily created shared instance; each read returns the same object until the setter swaps
        /// it.
        /// </summary>
        public static MB_StarViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_StarViewModel();
                }
                return MB_StarViewModel._Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        /// <summary>
        /// Stored in star.speed1 under the same UInt16 rule as the other speeds: it wraps above
        /// 65535 and is counted only when it changes.
        /// </summary>
        public int StarSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (UInt16)value;
                    newTaskID += 1;
                }
            }
        }
        /// <summary>
        /// Kept in star.speed2 as UInt16. Negative input wraps as well, so -1 is stored as 65535
        /// and reads back as 65535, not -1.
        /// </summary>
        public int StarCnt
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed2;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed2 = (UInt16)value;
                    newTaskID += 1;
                }
            }
        }
        /// <summary>
        /// Read-side brush built afresh from star.r, g and b on every access.
        /// </summary>
        public SolidColorBrush StarColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.star.r, NavigationViewModel.Instance.mixButtom.star.g, NavigationViewModel.Instance.mixButtom.star.b));
            }
            set
            {
                // Ignored unless the page is open; an unchanged color is ignored even then.
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.star.r != value.Color.R || NavigationViewModel.Instance.mixButtom.star.g != value.Color.G || NavigationViewModel.Instance.mixButtom.star.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.star.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.star.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.star.b = value.Color.B;
                        newTaskID += 1;
                    }
                }
            }
        }
        /// <summary>
        /// Routes load through PageCmd with "OPEN", so loading and an explicit OPEN take the same
        /// steps.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MB_StarPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Same parsing rule as the other pages: any string that names a MB_StarPageCmd value,
            // in any case; anything else throws.
            switch ((MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true))
            {
                case MB_StarPageCmd.OPEN:
                    // The thread is set up only once; repeat OPENs reuse it and only call mre.Set.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Marks star as the active mode before color edits are enabled.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR;
                    newTaskID += 1;
                    IsEnabled = true;
                    break;
                case MB_StarPageCmd.CLOSE:
                    // Leaves MB_Mode and the stored star settings as they are.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        /// <summary>
        /// Builds one star row at the current write slot; nothing happens while no connection is
        /// selected (conn_index is -1).
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 is mixButtom.mode as it stands at send time, not MB_MODE_CMD.STAR.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Speed in bytes 4 and 5, low byte first, e.g. 1000 = 0x03E8 gives 0xE8, then
                // 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);
                // StarCnt takes bytes 6 and 7, low byte first, e.g. 5 gives 0x05, then 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(StarCnt >> 8);
                // Bytes 3 and 8 are not written for this mode, so both keep the row's earlier
                // contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = StarColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = StarColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = StarColor.Color.B;
                // The step comes after all fields so that the whole packet sits in one row; the
                // modulo keeps writeAddr within 0..511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }

        }
    }
    #endregion

    #region 光流
    /// <summary>
    /// Stream page: speed, direction, custom-RGB flag and color from mixButtom.stream; of these
    /// five modes, it alone fills both byte 3 and byte 8.
    /// </summary>
    public class MB_StreamViewModel : Helpers.ViewModelBase
    {
        private static MB_StreamViewModel _Instance;
        /// <summary>
        /// Lazily created shared instance; the setter may swap or clear it.
        /// </summary>
        public static MB_StreamViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_StreamViewModel();
                }
                return MB_StreamViewModel._Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        /// <summary>
        /// Stored in stream.speed1 as UInt16 and counted only on a real change; values above 65535
        /// wrap.
        /// </summary>
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.stream.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.stream.speed1 = (UInt16)value;
                    newTaskID += 1;
                }
            }
        }
        /// <summary>
        /// The direction byte is passed through unchanged into byte 3. Any value from 0 to 255 is
        /// accepted, and each write, even a repeat, adds one to newTaskID.
        /// </summary>
        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.stream.dir;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.stream.dir = value;
                newTaskID += 1;
            }
        }
        /// <summary>
        /// Sent in byte 8; with no equality check, every write adds one to newTaskID.
        /// </summary>
        public Byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.stream.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.stream.isCustomRGB = value;
                newTaskID += 1;
            }
        }
        /// <summary>
        /// A fresh brush on every read, built from stream.r, g and b.
        /// </summary>
        public SolidColorBrush StreamColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.stream.r, NavigationViewModel.Instance.mixButtom.stream.g, NavigationViewModel.Instance.mixButtom.stream.b));
            }
            set
            {
                // Drops writes while the page is closed, so a closed page cannot alter the stored
                // stream color.
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.stream.r != value.Color.R || NavigationViewModel.Instance.mixButtom.stream.g != value.Color.G || NavigationViewModel.Instance.mixButtom.stream.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.stream.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.stream.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.stream.b = value.Color.B;
                        newTaskID += 1;
                    }
                }
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Load goes through the same OPEN path as an explicit command.
            PageCmd.Execute(MB_StreamPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a MB_StreamPageCmd name as a string; case is ignored and any
            // other input throws.
            switch ((MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), (string)parameter, true))
            {
                case MB_StreamPageCmd.OPEN:
                    // The page thread is created on the first OPEN only; later OPENs call mre.Set
                    // on the existing one.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Records stream as the active mode, then counts the change before enabling
                    // edits.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STREAM;
                    newTaskID += 1;
                    IsEnabled = true;
                    break;
                case MB_StreamPageCmd.CLOSE:
                    // CLOSE only calls mre.Reset and disables color edits; the stored settings
                    // stay.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        /// <summary>
        /// One stream row per call, written only while a connection is selected.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 is mixButtom.mode at send time; byte 3 is the direction.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // These fields are written in a different order from the other modes (color, flag,
                // then speed), but the layout is the same: RGB in 9 to 11, the flag in 8, speed in
                // 4 and 5. Only the final writeAddr step ends the row. Bytes 6 and 7 are left as
                // they were.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = StreamColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = StreamColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = StreamColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // The row is complete before the step; 511 wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }

        }
    }
    #endregion

    #region 波浪
    /// <summary>
    /// Wave page: the same fields as rotation (speed, flag, color) from mixButtom.wave, with the
    /// literal 10 in byte 2.
    /// </summary>
    public class MB_WaveViewModel : Helpers.ViewModelBase
    {
        private static MB_WaveViewModel _Instance;
        /// <summary>
        /// Lazily created shared instance; assigning null forces a new one on the next read.
        /// </summary>
        public static MB_WaveViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_WaveViewModel();
                }
                return MB_WaveViewModel._Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        /// <summary>
        /// Stored in wave.speed1 as UInt16; a value above 65535 wraps, and an equal value is
        /// neither stored nor counted.
        /// </summary>
        public int WaveSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wave.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.wave.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wave.speed1 = (UInt16)value;
                    newTaskID += 1;
                }
            }
        }
        /// <summary>
        /// A new brush is built from wave.r, g and b on each read.
        /// </summary>
        public SolidColorBrush WaveColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.wave.r, NavigationViewModel.Instance.mixButtom.wave.g, NavigationViewModel.Instance.mixButtom.wave.b));
            }
            set
            {
                // Accepted only while IsEnabled is true, i.e. between OPEN and CLOSE.
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.wave.r != value.Color.R || NavigationViewModel.Instance.mixButtom.wave.g != value.Color.G || NavigationViewModel.Instance.mixButtom.wave.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.wave.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wave.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wave.b = value.Color.B;
                        newTaskID += 1;
                    }
                }
            }
        }

        /// <summary>
        /// Sent in byte 8; every write, even of the same byte, adds one to newTaskID.
        /// </summary>
        public Byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wave.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.wave.isCustomRGB = value;
                newTaskID += 1;
            }
        }
        /// <summary>
        /// Opens on load through PageCmd with the name "OPEN".
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MB_WavePageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse of a MB_WavePageCmd name; a non-string, null or unknown name
            // throws.
            switch ((MB_WavePageCmd)Enum.Parse(typeof(MB_WavePageCmd), (string)parameter, true))
            {
                case MB_WavePageCmd.OPEN:
                    // Thread creation happens once; after a CLOSE, OPEN only calls mre.Set again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Sets MB_Mode to wave and counts the change; only then does IsEnabled open
                    // color edits.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WAVE;
                    newTaskID += 1;
                    IsEnabled = true;
                    break;
                case MB_WavePageCmd.CLOSE:
                    // Only calls mre.Reset and disables color edits; nothing is recorded or
                    // counted.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        /// <summary>
        /// Writes one wave row at writeAddr, but only while conn_index is not -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 is the literal 10 for this mode, not mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 10;
                // Speed low byte, then high byte: 256 gives 0x00, then 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WaveSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WaveSpeed >> 8);
                // The flag goes in byte 8; bytes 3, 6 and 7 are not written and keep their old
                // values.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WaveColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WaveColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WaveColor.Color.B;
                // Advanced only after the last field; 512 wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }

        }
    }
    #endregion

    #region 风起云涌
    /// <summary>
    /// Wind page: speed, direction and color from mixButtom.wind, with no custom-RGB flag; byte 2
    /// comes from mixButtom.mode.
    /// </summary>
    public class MB_WindViewModel : Helpers.ViewModelBase
    {
        private static MB_WindViewModel _Instance;
        /// <summary>
        /// Lazily created shared instance that the setter can replace.
        /// </summary>
        public static MB_WindViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_WindViewModel();
                }
                return MB_WindViewModel._Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        /// <summary>
        /// Stored in wind.speed1 as UInt16 and counted only when it differs; values above 65535
        /// wrap.
        /// </summary>
        public int WindSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wind.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.wind.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wind.speed1 = (UInt16)value;
                    newTaskID += 1;
                }
            }
        }
        /// <summary>
        /// Sent unchanged in byte 3; any write, even a repeat, adds one to newTaskID.
        /// </summary>
        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wind.dir;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.wind.dir = value;
                newTaskID += 1;
            }
        }
        /// <summary>
        /// Each read returns a new brush over wind.r, g and b.
        /// </summary>
        public SolidColorBrush WindColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.wind.r, NavigationViewModel.Instance.mixButtom.wind.g, NavigationViewModel.Instance.mixButtom.wind.b));
            }
            set
            {
                // No effect while the page is closed; an unchanged color is also ignored.
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.wind.r != value.Color.R || NavigationViewModel.Instance.mixButtom.wind.g != value.Color.G || NavigationViewModel.Instance.mixButtom.wind.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.wind.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wind.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wind.b = value.Color.B;
                        newTaskID += 1;
                    }
                }
            }
        }
        /// <summary>
        /// Load issues OPEN through PageCmd, so it takes the same steps as an explicit OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MB_WindPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Accepts any case of a MB_WindPageCmd name; other input throws before any state
            // changes.
            switch ((MB_WindPageCmd)Enum.Parse(typeof(MB_WindPageCmd), (string)parameter, true))
            {
                case MB_WindPageCmd.OPEN:
                    // The page thread is created on the first OPEN only.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Records wind as the active mode and counts the change before enabling edits.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WIND;
                    newTaskID += 1;
                    IsEnabled = true;
                    break;
                case MB_WindPageCmd.CLOSE:
                    // CLOSE only calls mre.Reset and turns color edits off.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        /// <summary>
        /// Writes one wind row; while no connection is selected, writeAddr does not move.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 is mixButtom.mode when the row is built; byte 3 is the direction.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // Speed low byte first in bytes 4 and 5, e.g. 0x0102 gives 0x02, then 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WindSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WindSpeed >> 8);
                // RGB in bytes 9 to 11. Bytes 6, 7 and 8 are not written for this mode and keep
                // the row's earlier bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WindColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WindColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WindColor.Color.B;
                // Moving writeAddr last keeps every field of this packet in one row; the modulo
                // wraps 511 + 1 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }

        }
    }
    #endregion
}
