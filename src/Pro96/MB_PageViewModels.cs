/*
 * Six singleton view models each drive one lighting mode, exposing colour or speed fields of the
 * shared mixButtom settings held by NavigationViewModel.Instance as bindable properties. A page's
 * OPEN command initialises its page thread once, sets mre, records its mode in
 * NavigationViewModel.Instance.MB_Mode, bumps newTaskID and enables the page. CLOSE resets mre and
 * disables the page. PageThread_Proc writes one row into the send buffer of the selected fast
 * connection: bytes 0 and 1 are fixed, byte 2 carries a mode, and later bytes carry that mode's
 * settings as low/high byte pairs. Rows go into a 512-row ring indexed by writeAddr, and setters
 * that change a value bump newTaskID without writing the buffer themselves.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.Pro96
{
    #region MB_ALONE
    //常亮
    public class MB_NormallyViewModel : ViewModelBase
    {


        /// <summary>
        /// Created on the first read of Instance and kept until the setter replaces it.
        /// </summary>
        private static MB_NormallyViewModel _Instance;
        /// <summary>
        /// Assigning null makes the next read build a fresh view model.
        /// </summary>
        public static MB_NormallyViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_NormallyViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Reads and writes the r, g and b bytes of mixButtom.normally. The getter builds a new
        /// brush on every read through Color.FromRgb, so alpha is never stored and the brush is
        /// always opaque.
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r, NavigationViewModel.Instance.mixButtom.normally.g, NavigationViewModel.Instance.mixButtom.normally.b));
            }
            set
            {
                // Only R, G and B are compared. A brush that differs only in alpha returns here
                // without storing anything, bumping newTaskID or reopening the page.
                if (NavigationViewModel.Instance.mixButtom.normally.r == value.Color.R && NavigationViewModel.Instance.mixButtom.normally.g == value.Color.G && NavigationViewModel.Instance.mixButtom.normally.b == value.Color.B)
                    return;
                NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                // After the colour is stored the page is sent OPEN again, which sets MB_Mode back
                // to NORMALLY and bumps newTaskID a second time. Picking a colour therefore also
                // makes this the current mode.
                newTaskID++;
                PageCmd.Execute("OPEN");
            }
        }

        /// <summary>
        /// Flag byte copied unchanged into byte 7 of each row. Unlike the colour and speed setters,
        /// it bumps newTaskID even when the new value equals the old one.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Loading the page sends OPEN through the page command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parses case-insensitively, so "open" and "OPEN" both match. A string naming no
            // member throws, and a non-string parameter fails the cast before parsing.
            switch ((MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true))
            {
                case MB_NormallyPageCmd.OPEN:
                    {
                        // PageThreadInit runs only while tPage is still null, so any later OPEN
                        // that finds tPage set skips straight to setting mre.
                        if (tPage == null)
                            PageThreadInit(30);
                        mre.Set();

                        // MB_Mode is shared by all six view models, so whichever page opened last
                        // decides the value held here.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
                        newTaskID++;
                        // IsEnabled goes true on OPEN and false on CLOSE, in step with mre being
                        // set and reset.
                        IsEnabled = true;
                        break;
                    }
                case MB_NormallyPageCmd.CLOSE:
                    {
                        // CLOSE leaves tPage, MB_Mode and newTaskID unchanged. It only resets mre
                        // and disables the page.
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
                
            }
        }

        /// <summary>
        /// Appends one row per call to the selected connection's send buffer. Nothing is written
        /// while conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The connection and writeAddr are looked up afresh on every line, so all seven
                // writes land in the same row until writeAddr is advanced below.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 here is MB_Mode cast to a byte, whereas the other five view models take
                // it from mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)NavigationViewModel.Instance.MB_Mode;
                // Bytes 3 to 6 are not written, so they keep whatever an earlier row in this slot
                // held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                // Each of these three reads calls the NormallyColor getter, building a new brush
                // from the stored r, g and b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.B;
                // Advance, then wrap: from 511 the index becomes 512 and %= 512 returns it to 0.
                // The 513th row written therefore lands on slot 0 again.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }


    }

    //涟漪
    public class MB_RippleViewModel : ViewModelBase
    {
        /// <summary>
        /// The same lazy singleton as the other mode pages; reassigning Instance replaces the
        /// shared object.
        /// </summary>
        private static MB_RippleViewModel _Instance;
        public static MB_RippleViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_RippleViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Exposes mixButtom.ripple.speed1 as an int. The setter casts to ushort, so in the default
        /// unchecked context out-of-range values wrap: 65536 stores 0 and -1 stores 65535.
        /// </summary>
        public int RippleSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ripple.speed1;
            }
            set
            {
                // The comparison uses the int before the cast. A wrapped value such as 70000
                // stores 4464, never compares equal afterwards, and so bumps newTaskID on every
                // such set.
                if (NavigationViewModel.Instance.mixButtom.ripple.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ripple.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }



        /// <summary>
        /// Loading the page opens it, which sets MB_Mode to RIPPLE.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Always true, so OPEN and CLOSE run at any time, even with no connection selected.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Any parsed value other than OPEN or CLOSE falls through the switch with no effect.
            switch ((MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (string)parameter, true))
            {
                case MB_RipplePageCmd.OPEN:
                    {
                        if (tPage == null)
                            PageThreadInit(30);
                        mre.Set();

                        // The mode is recorded here, but this page's rows take byte 2 from
                        // mixButtom.mode rather than from MB_Mode.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RIPPLE;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_RipplePageCmd.CLOSE:
                    {
                        // Only mre and IsEnabled change. The speed and MB_Mode stay as they were.
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// Writes a five-byte row: two fixed bytes, the mode, then the speed.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 comes from mixButtom.mode, not from the MB_Mode this page set on OPEN.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed is split little-endian over bytes 3 and 4. For example, 300 (0x012C)
                // gives 0x2C in byte 3 and 0x01 in byte 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)RippleSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(RippleSpeed >> 8);
                // Advances and wraps the ring index, so the next call writes the following slot.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }

    //滚筒
    public class MB_RollViewModel : ViewModelBase
    {
        /// <summary>
        /// A lazily built singleton. The setter allows a replacement instance to be installed.
        /// </summary>
        private static MB_RollViewModel _Instance;
        public static MB_RollViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_RollViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Maps to mixButtom.roll.speed1. Values are narrowed to ushort on set, so only 0–65535
        /// survive unchanged.
        /// </summary>
        public int RollSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.speed1;
            }
            set
            {
                // Setting the same value leaves newTaskID untouched; any change bumps it once.
                if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.roll.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }



        /// <summary>
        /// Opening on load makes ROLL the current MB_Mode as soon as this page appears.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The same case-insensitive parse as the other pages. A null parameter reaches
            // Enum.Parse and throws there.
            switch ((MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), (string)parameter, true))
            {
                case MB_RollPageCmd.OPEN:
                    {
                        if (tPage == null)
                            PageThreadInit(30);
                        mre.Set();

                        // Overwrites whatever mode another page stored.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROLL;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_RollPageCmd.CLOSE:
                    {
                        // Resetting mre is the only change to the page thread state. tPage is kept
                        // for the next OPEN.
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// Does nothing without a selected connection. Otherwise it fills bytes 0–4 of one row and
        /// advances the ring.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 is read from mixButtom.mode, as in the ripple, star, stream and wind
                // rows.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Low byte first, then the high byte via >> 8. A speed of 255 gives 0xFF and 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)RollSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(RollSpeed >> 8);
                // The index wraps at 512, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }

    public class MB_StarViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily created singleton instance, shared by every caller of Instance.
        /// </summary>
        private static MB_StarViewModel _Instance;
        public static MB_StarViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_StarViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Backed by mixButtom.star.speed1. The setter narrows to ushort and bumps newTaskID only
        /// on a change.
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
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Despite its type, this is stored in mixButtom.star.speed2 and travels in bytes 5 and 6
        /// of each row.
        /// </summary>
        public int StarCnt
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed2;
            }
            set
            {
                // The same change check as the speed setter, so equal values do not bump
                // newTaskID.
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed2 = (ushort)value;
                    newTaskID++;
                }
            }
        }





        /// <summary>
        /// Load triggers OPEN, making STAR the current MB_Mode.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Unknown command strings throw from Enum.Parse before the switch is reached.
            switch ((MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true))
            {
                case MB_StarPageCmd.OPEN:
                    {
                        if (tPage == null)
                            PageThreadInit(30);
                        mre.Set();

                        // Stores STAR for every page to see, replacing the previous page's mode.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_StarPageCmd.CLOSE:
                    {
                        // Disables the page and resets mre. The star settings are kept for the
                        // next OPEN.
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// Writes a seven-byte row: fixed bytes, the mode, then the speed and count as two
        /// little-endian pairs.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;

                // StarSpeed goes to bytes 3 and 4. For example, 1000 (0x03E8) gives 0xE8 then
                // 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StarSpeed >> 8);

                // StarCnt goes to bytes 5 and 6 the same way. A count of 12 gives 0x0C then 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(StarCnt >> 8);

                // Each call consumes one slot of the 512-row ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }

    public class MB_StreamViewModel : ViewModelBase
    {



        /// <summary>
        /// Created on first use of Instance; later reads return the same object.
        /// </summary>
        private static MB_StreamViewModel _Instance;
        public static MB_StreamViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_StreamViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Wraps mixButtom.stream.speed1. A change is stored as ushort and bumps newTaskID.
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
                    NavigationViewModel.Instance.mixButtom.stream.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }



        /// <summary>
        /// Opening on load sets MB_Mode to STREAM.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
           // The parameter must be a string matching a member name in any letter case.
           switch ((MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), (string)parameter, true))
            {
              case MB_StreamPageCmd.OPEN:
                    {
                        if (tPage == null)
                            PageThreadInit(30);
                        mre.Set();

                        // Marks STREAM as the mode shared through NavigationViewModel.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STREAM;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
              case MB_StreamPageCmd.CLOSE:
                    {
                        // The page thread is not torn down here. Only mre is reset and the page
                        // disabled.
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// No row is written while conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Little-endian speed: 513 (0x0201) gives 0x01 in byte 3 and 0x02 in byte 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed >> 8);
                // Advances writeAddr and wraps it to 0 after slot 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }

    //风车
    public class MB_WindViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazy singleton, like the other five mode pages.
        /// </summary>
        private static MB_WindViewModel _Instance;
        public static MB_WindViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_WindViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Reads and writes mixButtom.wind.speed1. The setter narrows to ushort and bumps newTaskID
        /// only on a change.
        /// </summary>
        public int WindSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wind.speed1;
            }
            set
            {
                // The comparison uses the uncast int, so equal in-range values return without side
                // effects.
                if (NavigationViewModel.Instance.mixButtom.wind.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wind.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }



        /// <summary>
        /// Load opens the page, making WIND the current MB_Mode.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores letter case. Any parsed value other than OPEN or CLOSE is ignored.
            switch ((MB_WindPageCmd)Enum.Parse(typeof(MB_WindPageCmd), (string)parameter, true))
            {
                case MB_WindPageCmd.OPEN:
                    {
                        if (tPage == null)
                            PageThreadInit(30);
                        mre.Set();

                        // Overwrites MB_Mode with WIND for every page to read.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WIND;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_WindPageCmd.CLOSE:
                    {
                        // CLOSE resets mre and disables the page. The wind speed is kept for the
                        // next OPEN.
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }

            }
        }

        /// <summary>
        /// Builds one five-byte row per call when a connection is selected.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The low byte of WindSpeed goes to byte 3 and the high byte to byte 4. For
                // example, 2 gives 0x02 then 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)WindSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(WindSpeed >> 8);
                // Moves to the next ring slot, and %= 512 brings 512 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }


    #endregion
}
