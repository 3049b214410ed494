/*
 * Five view models drive one keyboard lighting mode each: MOBA, normal, rain, ripple and roll.
 * Each one reads and writes its settings straight from a per-mode block of the shared
 * NavigationViewModel.Instance.mixButtom, so the values live there and survive the view model
 * being replaced. Opening a page with the OPEN command starts its page thread once, sets mre,
 * records the mode in MB_Mode, bumps newTaskID and only then enables the page. Each
 * PageThread_Proc pass packs mode, speed, colour and flags into the current row of the connected
 * device's sendBuf and moves writeAddr forward in a ring of 512 rows.
 */
using RenraDex.Keyboard;
using System;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;

#region -- 模式-MOBA --
namespace RenraDex.Keyboard.MOON65
{
    // MOBA模式
    public class MB_MobaViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing store for the lazily built singleton; it stays null until the first read of
        /// Instance.
        /// </summary>
        static MB_MobaViewModel _Instance = null;
        /// <summary>
        /// The getter builds the instance on first read and then returns that same object. The
        /// setter can swap in another instance, and assigning null makes the next read build a
        /// fresh one.
        /// </summary>
        public static MB_MobaViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_MobaViewModel();
                }
                return _Instance;
            }
            set
            {
                // Replacing the instance does not touch the settings, because every property reads
                // and writes NavigationViewModel.Instance.mixButtom.moba rather than fields of
                // this object.
                _Instance = value;
            }
        }

        /// <summary>
        /// The speed is stored as a ushort in mixButtom.moba.speed1 and shown as an int. The setter
        /// changes state only when the value differs, so writing the same speed again does not bump
        /// newTaskID.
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
                    // The cast keeps only the low 16 bits. For example, 70000 is stored as 70000 −
                    // 65536 = 4464, and the getter then returns 4464.
                    NavigationViewModel.Instance.mixButtom.moba.speed1 = (ushort)value;

                    // Every setter in these classes bumps newTaskID after a real change. OPEN
                    // bumps it as well.
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// The colour lives as three bytes in mixButtom.moba. The getter wraps them in a brand new
        /// brush on each read, and FromRgb gives it full alpha.
        /// </summary>
        public System.Windows.Media.SolidColorBrush MobaColor
        {
            get
            {
                // A new brush comes back on every read, so two reads are never the same object
                // even when the colour is unchanged.
                return new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.moba.r,
                    NavigationViewModel.Instance.mixButtom.moba.g,
                    NavigationViewModel.Instance.mixButtom.moba.b));
            }
            set
            {
                // The colour is taken only while the page is enabled. A set that arrives before
                // OPEN or after CLOSE is dropped, and the stored colour stays as it was.
                if (this.IsEnabled)
                {
                    // Only R, G and B are compared, so a brush that differs only in alpha counts
                    // as no change and is not stored.
                    if (NavigationViewModel.Instance.mixButtom.moba.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.moba.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.moba.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.moba.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.moba.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.moba.b = value.Color.B;

                        // The counter is bumped once for the whole colour, not once per channel.
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// 目前只有著色按鍵可以自定義顏色
        /// </summary>
        public byte IsCustomRGB   
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.moba.isCustomRGB;
            }
            // Unlike speed and colour, this setter bumps newTaskID even when the same value is
            // written again.
            set
            {
                NavigationViewModel.Instance.mixButtom.moba.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// On page load the localized text numbered 16800 is sent through PageCmd, so that text
        /// must name a member of mb_moba_page_cmd for PageCmd_Execute to parse it.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(Common.LocalizationProvider.instance.lib(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The parameter must be a string that names a member of mb_moba_page_cmd. Case is ignored.
        /// A non-string parameter fails the cast, and a null or unknown name makes Enum.Parse throw
        /// before the switch is reached.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            mb_moba_page_cmd _cmd = (mb_moba_page_cmd)Enum.Parse(typeof(mb_moba_page_cmd), (string)parameter, true);

            switch (_cmd)
            {
                case mb_moba_page_cmd.OPEN:

                    // The page thread is set up only while tPage is null, with 30 as its argument,
                    // so opening the page again reuses the existing thread.
                    if (tPage == null)
                    {
                        this.PageThreadInit(30);// ms
                    }
                    // Set is called on mre after the thread exists. CLOSE calls Reset on the same
                    // mre, so the two commands toggle it.
                    this.mre.Set();

                    // MB_Mode is shared by all five pages, so whichever page was opened last
                    // decides the value held there.
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.MOBA;
                    this.newTaskID++;

                    // IsEnabled becomes true last, so colour edits are accepted only after the
                    // mode and newTaskID have been updated.
                    this.IsEnabled = true;
                    break;

                case mb_moba_page_cmd.CLOSE:
                    // CLOSE resets mre and disables colour edits. It leaves tPage, MB_Mode and the
                    // stored settings untouched.
                    this.mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Each pass queues one report row for the selected connection. The row is written at the
        /// current writeAddr, and only then does writeAddr move on.
        /// </summary>
        public override void PageThread_Proc()
        {
            // When conn_index is -1 no device is selected, nothing is written and writeAddr stays
            // where it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The row is the first index of the two-dimensional data array, and the byte
                // within the row is the second. Bytes 0 and 1 are fixed header values that every
                // mode in this file writes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;

                // This page always writes its own mode constant in byte 2, whatever MB_Mode
                // currently holds.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)MB_MODE_CMD.MOBA;

                // Speed goes into bytes 4 and 5 with the low byte first. For example, speed 300 =
                // 0x012C gives byte 4 = 0x2C and byte 5 = 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.MobaSpeed;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.MobaSpeed >> 8);

                // Byte 8 carries IsCustomRGB. Bytes 3, 6 and 7 are not written on this page, so
                // they keep whatever that row held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;

                // Bytes 9–11 carry R, G and B. Each read of MobaColor builds a new brush, so these
                // three lines create three brushes per pass.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.MobaColor.Color.R;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.MobaColor.Color.G;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.MobaColor.Color.B;

                // writeAddr moves only after all bytes are filled, so every write in this pass
                // lands in the same row.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The row index wraps at 512, so row 511 is followed by row 0, and older rows are
                // overwritten in turn.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }

    // 普通模式
    public class MB_NormallyViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Same lazy singleton pattern as the MOBA page. Settings live in mixButtom.normally, not
        /// on the instance.
        /// </summary>
        static MB_NormallyViewModel _Instance = null;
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
        /// The normal mode has a colour and a custom-colour flag but no speed. The colour is stored
        /// in mixButtom.normally and rebuilt into a new full-alpha brush on each read.
        /// </summary>
        public System.Windows.Media.SolidColorBrush NormallyColor
        {
            get
            {
                return new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r,
                    NavigationViewModel.Instance.mixButtom.normally.g,
                    NavigationViewModel.Instance.mixButtom.normally.b));
            }
            set
            {
                // This setter has no IsEnabled check, so the colour is stored even while the page
                // is closed, provided R, G or B differs.
                if (NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R ||
                NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G ||
                NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;

                    newTaskID++;

                    // After storing the colour it raises a property-changed notification. The
                    // property name is the localized text numbered 20778, taken through CmdFromUi.
                    CmdFromUi(Common.LocalizationProvider.instance.lib(20778));
                }
            }
        }

        /// <summary>
        /// 目前只有著色按鍵可以自定義顏色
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
                // The flag is stored and newTaskID is bumped on every set, even when the value is
                // unchanged.
                newTaskID++;
            }
        }

        /// <summary>
        /// Raises OnPropertyChanged with the given text as the property name. Here that name comes
        /// from the localization lookup rather than from a literal.
        /// </summary>
        public void CmdFromUi(string info) => OnPropertyChanged(info);

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page sends the localized text numbered 16800 through PageCmd, the same
            // text the other pages use.
            PageCmd.Execute(Common.LocalizationProvider.instance.lib(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The command text is parsed case-insensitively against mb_normally_page_cmd. An
            // unknown name, a null or a non-string parameter throws.
            mb_normally_page_cmd _cmd = (mb_normally_page_cmd)Enum.Parse(typeof(mb_normally_page_cmd), (string)parameter, true);

            switch (_cmd)
            {
                case mb_normally_page_cmd.OPEN:

                    // The page thread is created only once per instance, because the init runs
                    // only while tPage is null.
                    if (tPage == null)
                    {
                        this.PageThreadInit(30);// ms
                    }
                    this.mre.Set();

                    // Opening this page sets the shared MB_Mode to the normal-mode value.
                    // PageThread_Proc later copies that shared value into the report.
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.NORMALLY;
                    this.newTaskID++;

                    this.IsEnabled = true;
                    break;

                case mb_normally_page_cmd.CLOSE:
                    // CLOSE resets mre and disables the page. The stored colour and flag are kept.
                    this.mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// The row for this mode carries no speed, so bytes 3 to 7 are not written by this method.
        /// </summary>
        public override void PageThread_Proc()
        {
            // No row is queued and writeAddr does not move while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;

                // Byte 2 is taken from the shared MB_Mode at the moment of sending, so it follows
                // whichever page set MB_Mode last.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)NavigationViewModel.Instance.MB_Mode;

                // Byte 8 is the custom-colour flag and bytes 9–11 the colour, the same positions
                // the other modes use.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.NormallyColor.Color.R;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.NormallyColor.Color.G;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.NormallyColor.Color.B;

                // writeAddr advances once the row is complete and wraps to 0 after 511, the same
                // as on every page here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }

    // 雨的模式
    public class MB_RainViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Lazily built singleton for the rain page. Its settings are held in mixButtom.rain.
        /// </summary>
        static MB_RainViewModel _Instance = null;
        public static MB_RainViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_RainViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// The rain speed is held in mixButtom.rain.speed1 as a ushort. A changed value is cut to
        /// 16 bits and bumps newTaskID, while an equal value does nothing.
        /// </summary>
        public int RainSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.rain.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.rain.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.rain.speed1 = (ushort)value;

                    newTaskID++;
                }
            }
        }

        public System.Windows.Media.SolidColorBrush RainColor
        {
            get
            {
                // A new full-alpha brush is built from the stored rain bytes on every read.
                return new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.rain.r,
                    NavigationViewModel.Instance.mixButtom.rain.g,
                    NavigationViewModel.Instance.mixButtom.rain.b));
            }
            set
            {
                // Colour changes are ignored unless the page is enabled, which only OPEN turns on.
                if (this.IsEnabled)
                {
                    // Only a change in R, G or B is stored. Alpha is not compared.
                    if (NavigationViewModel.Instance.mixButtom.rain.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.rain.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.rain.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.rain.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.rain.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.rain.b = value.Color.B;

                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// 目前只有著色按鍵可以自定義顏色
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.rain.isCustomRGB;
            }
            set
            {
                // The flag is written and newTaskID is bumped without checking for a change.
                NavigationViewModel.Instance.mixButtom.rain.isCustomRGB = value;
                newTaskID++;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load sends the localized text numbered 16800 through PageCmd. It must parse as
            // a member of mb_rain_page_cmd.
            PageCmd.Execute(Common.LocalizationProvider.instance.lib(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case but throws on a name that does not match, and the cast
            // throws on a parameter that is not a string.
            mb_rain_page_cmd _cmd = (mb_rain_page_cmd)Enum.Parse(typeof(mb_rain_page_cmd), (string)parameter, true);

            switch (_cmd)
            {
                case mb_rain_page_cmd.OPEN:

                    // The thread is created only on the first OPEN, while tPage is still null.
                    if (tPage == null)
                    {
                        PageThreadInit(30);// ms
                    }
                    this.mre.Set();

                    // The shared MB_Mode is set to the rain value, and then newTaskID is bumped.
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.RAIN;
                    this.newTaskID++;

                    // Enabling comes last, after which RainColor accepts new values.
                    this.IsEnabled = true;
                    break;

                case mb_rain_page_cmd.CLOSE:
                    // CLOSE resets mre and turns colour edits off again.
                    this.mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Builds one rain row in the current slot of the connected device's ring buffer. Nothing
        /// happens while no connection is selected.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;

                // Byte 2 is the fixed rain constant, not the shared MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)MB_MODE_CMD.RAIN;

                // Speed goes in low byte first. For example, speed 1000 = 0x03E8 gives byte 4 =
                // 0xE8 and byte 5 = 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.RainSpeed;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.RainSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;

                // Bytes 9–11 carry the colour. Each access to RainColor builds a fresh brush from
                // mixButtom.rain.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.RainColor.Color.R;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.RainColor.Color.G;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.RainColor.Color.B;

                // writeAddr moves only after the whole row is written and wraps at 512.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }

    // 脈衝模式
    public class MB_RippleViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Lazily built singleton for the ripple page, backed by mixButtom.ripple.
        /// </summary>
        static MB_RippleViewModel _Instance = null;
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
        /// Changed speeds are stored as a ushort in mixButtom.ripple.speed1 and bump newTaskID.
        /// Setting the current value again is ignored.
        /// </summary>
        public int RippleSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ripple.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.ripple.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ripple.speed1 = (ushort)value;

                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 目前只有著色按鍵可以自定義顏色
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ripple.isCustomRGB;
            }
            set
            {
                // The flag is stored and newTaskID is bumped on every set, whether or not the
                // value changed.
                NavigationViewModel.Instance.mixButtom.ripple.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// The colour is rebuilt as a new full-alpha brush from the stored bytes on each read.
        /// Writes are accepted only while the page is enabled.
        /// </summary>
        public System.Windows.Media.SolidColorBrush RippleColor
        {
            get
            {
                return new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.ripple.r,
                    NavigationViewModel.Instance.mixButtom.ripple.g,
                    NavigationViewModel.Instance.mixButtom.ripple.b));
            }
            set
            {
                if (this.IsEnabled)
                {
                    // The colour is stored only when at least one of R, G or B differs from what
                    // is held.
                    if (NavigationViewModel.Instance.mixButtom.ripple.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.ripple.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.ripple.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.ripple.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.ripple.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.ripple.b = value.Color.B;

                        newTaskID++;
                    }
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load sends the localized text numbered 16800 through PageCmd, to be parsed as a
            // ripple page command.
            PageCmd.Execute(Common.LocalizationProvider.instance.lib(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The text must name a member of mb_ripple_page_cmd. Parsing ignores case and throws
            // on a bad or null name.
            mb_ripple_page_cmd _cmd = (mb_ripple_page_cmd)Enum.Parse(typeof(mb_ripple_page_cmd), (string)parameter, true);

            switch (_cmd)
            {
                case mb_ripple_page_cmd.OPEN:

                    if (tPage == null)
                    {
                        // The thread is set up only while tPage is null, so it is created once per
                        // instance.
                        PageThreadInit(30);// ms
                    }
                    this.mre.Set();

                    // The shared MB_Mode is set to the ripple value, and newTaskID is bumped after
                    // it.
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.RIPPLE;
                    this.newTaskID++;

                    this.IsEnabled = true;
                    break;

                case mb_ripple_page_cmd.CLOSE:
                    // CLOSE resets mre and disables the colour setter. The stored ripple settings
                    // stay as they are.
                    this.mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Writes one ripple row into the current ring slot. Unlike the MOBA and rain pages, the
        /// mode byte comes from shared state.
        /// </summary>
        public override void PageThread_Proc()
        {
            // Nothing is queued and writeAddr is unchanged while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;

                // Byte 2 copies mixButtom.mode, not MB_Mode and not a ripple constant.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;

                // The speed is split low byte first into bytes 4 and 5. For example, 256 = 0x0100
                // gives 0x00 then 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.RippleSpeed;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.RippleSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.RippleColor.Color.R;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.RippleColor.Color.G;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.RippleColor.Color.B;

                // Byte 8 is filled after the colour bytes. The order does not matter, since all of
                // them go into the same row before writeAddr moves.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;

                // writeAddr advances after the row is filled and wraps to 0 after slot 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }

    // 滚动模式
    public class MB_RollViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Lazily built singleton for the roll page, backed by mixButtom.roll.
        /// </summary>
        static MB_RollViewModel _Instance = null;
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
        /// A changed roll speed is stored as a ushort and bumps newTaskID. An equal value leaves
        /// everything as it is.
        /// </summary>
        public int RollSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.roll.speed1 = (ushort)value;

                    newTaskID++;
                }
            }
        }



        /// <summary>
        /// Dir is stored in mixButtom.roll.dir and sent as byte 3 of the roll row. Every set bumps
        /// newTaskID, even when the value is the same.
        /// </summary>
        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.dir;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.roll.dir = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// 目前只有著色按鍵可以自定義顏色
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.isCustomRGB;
            }
            set
            {
                // The flag is written and newTaskID is bumped unconditionally.
                NavigationViewModel.Instance.mixButtom.roll.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// A fresh full-alpha brush is built from mixButtom.roll on each read. Sets are ignored
        /// unless the page is enabled, and are stored only when R, G or B changes.
        /// </summary>
        public System.Windows.Media.SolidColorBrush RollColor
        {
            get
            {
                return new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.roll.r,
                    NavigationViewModel.Instance.mixButtom.roll.g,
                    NavigationViewModel.Instance.mixButtom.roll.b));
            }
            set
            {
                if (this.IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.roll.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.roll.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.roll.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.roll.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.roll.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.roll.b = value.Color.B;

                        newTaskID++;
                    }
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load sends the localized text numbered 16800 through PageCmd, to be parsed as a
            // roll page command.
            PageCmd.Execute(Common.LocalizationProvider.instance.lib(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The text must parse, ignoring case, as a member of mb_roll_page_cmd, or Enum.Parse
            // throws.
            mb_roll_page_cmd _cmd = (mb_roll_page_cmd)Enum.Parse(typeof(mb_roll_page_cmd), (string)parameter, true);

            switch (_cmd)
            {
                case mb_roll_page_cmd.OPEN:

                    if (tPage == null)
                    {
                        // The thread is created on the first OPEN only, while tPage is null.
                        this.PageThreadInit(30);// ms
                    }
                    this.mre.Set();

                    // The shared MB_Mode is set to the roll value before newTaskID is bumped and
                    // the page is enabled.
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.ROLL;
                    this.newTaskID++;

                    this.IsEnabled = true;
                    break;

                case mb_roll_page_cmd.CLOSE:
                    // CLOSE resets mre and stops RollColor from accepting changes.
                    this.mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Writes one roll row into the current ring slot. Roll is the only mode in this file that
        /// also fills byte 3.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;

                // As on the ripple page, byte 2 copies mixButtom.mode rather than a roll constant.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;

                // Byte 3 carries Dir, straight from mixButtom.roll.dir.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = this.Dir;

                // Speed goes into bytes 4 and 5 with the low byte first. For example, 513 = 0x0201
                // gives 0x01 then 0x02.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RollSpeed;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RollSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.RollColor.Color.R;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.RollColor.Color.G;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.RollColor.Color.B;

                // Byte 8 is written last, in the same row as the colour, before writeAddr moves.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;

                // The slot index advances only after the full row is written and wraps at 512, so
                // slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
#endregion
