/*
 * Edits the effect settings kept in NavigationViewModel.Instance.mixButtom.love and queues them
 * for the connected device. Speed, color and the custom-color flag live only in those shared
 * fields, and this view model reads and writes them directly, bumping newTaskID on stored changes.
 * Opening through PageCmd sets up the base page thread on first use, calls mre.Set, sets MB_Mode
 * to the love value and allows color edits. Closing resets mre and blocks color edits.
 * PageThread_Proc writes the current values into the next send-buffer row.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{
    public class MB_LoveViewModel : RenraDex.Helpers.ViewModelBase
    {
        /// <summary>
        /// The instance is lazily created on the first Instance read, and the setter can substitute
        /// another one.
        /// </summary>
        static MB_LoveViewModel instance = null;
        public static MB_LoveViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_LoveViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }

        /// <summary>
        /// Writing 100000 stores 34464, because the ushort cast wraps. A write equal to the stored
        /// speed does not touch newTaskID.
        /// </summary>
        public int LoveSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.love.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.love.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.love.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// A new opaque brush is made from the shared r, g and b on every get.
        /// </summary>
        public SolidColorBrush LoveColor
        {
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.love.r, NavigationViewModel.Instance.mixButtom.love.g, NavigationViewModel.Instance.mixButtom.love.b)); }
            set
            {
                // The new color is ignored when the page is closed. It is stored only when some
                // channel actually changes.
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.love.r != value.Color.R || NavigationViewModel.Instance.mixButtom.love.g != value.Color.G || NavigationViewModel.Instance.mixButtom.love.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.love.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.love.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.love.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// There is no change check here, so every write bumps newTaskID.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.love.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.love.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            base.PageCmd.Execute(MB_LovePageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string is parsed as a MB_LovePageCmd name in any letter case. A wrong type, null
            // or an unknown name throws.
            switch ((MB_LovePageCmd)(Enum.Parse(typeof(MB_LovePageCmd), (string)parameter, true)))
            {
                case MB_LovePageCmd.OPEN:
                    {
                        // Only the first open creates the thread; later opens just set mre again.
                        if (base.tPage == null)
                        {
                            base.PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.LOVE;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_LovePageCmd.CLOSE:
                    {
                        // The thread and MB_Mode are left as they are, while IsEnabled going false
                        // makes LoveColor reject writes.
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        public override void PageThread_Proc()
        {
            // Queues nothing while conn_index is -1. Otherwise columns 0 to 2 of the row at
            // writeAddr get the command, mb and fixed mode values.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;// CMD
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;// mb
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 20;// mode
                // Speed is written low byte first, so 256 gives 0 in column 4 and 1 in column 5.
                // Columns 3, 6 and 7 stay as they were.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)LoveSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LoveSpeed >> 8);
                // The flag goes in column 8 and the color in columns 9 to 11; LoveColor is read
                // once per channel, each read building a brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = LoveColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = LoveColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = LoveColor.Color.B;

                // writeAddr steps forward and is reduced modulo 512, so it cycles through rows 0
                // to 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
