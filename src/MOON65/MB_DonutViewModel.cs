/*
 * Drives the keyboard's donut lighting mode, backed by the shared settings in
 * NavigationViewModel.Instance.mixButtom.donut. Its properties read and write those fields
 * directly and bump newTaskID when a setting changes. Opening the page starts the page thread
 * once, sets mre, switches MB_Mode to DONUT and enables the view model; closing resets mre and
 * disables it. PageThread_Proc packs speed, the custom-RGB flag and the color into the next row of
 * the connected device's send ring buffer, and queues nothing while conn_index is -1.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using RenraDex.Helpers;
using System.Windows.Controls;
using System.Media;

namespace RenraDex.Keyboard.MOON65
{
    public class MB_DonutViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on the first read of Instance; the setter can swap in another object, and
        /// later reads return that one instead.
        /// </summary>
        private static MB_DonutViewModel _Instance;
        public static MB_DonutViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MB_DonutViewModel();

                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        /// <summary>
        /// The shared field is a ushort, so the int is narrowed on write; newTaskID moves only when
        /// the stored value actually differs.
        /// </summary>
        public int DonutSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.donut.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.donut.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.donut.speed1 = (ushort)value;
                    this.newTaskID++;
                }
            }
        }
        /// <summary>
        /// Each read builds a new brush from the stored r, g, b bytes. Writes are ignored while
        /// IsEnabled is false, so color changes made before OPEN or after CLOSE do not reach the
        /// settings.
        /// </summary>
        public SolidColorBrush DonutColor //静态颜色
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.donut.r, NavigationViewModel.Instance.mixButtom.donut.g, NavigationViewModel.Instance.mixButtom.donut.b));
            }
            set
            {
                if (IsEnabled)
                {
                    // A change in any one channel rewrites all three and bumps newTaskID once.
                    if ((NavigationViewModel.Instance.mixButtom.donut.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.donut.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.donut.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.donut.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.donut.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.donut.b = value.Color.B;
                        this.newTaskID++;
                    }
                }
            }
        }
        /// <summary>
        /// Unlike the other setters, this one bumps newTaskID on every assignment, even when the
        /// byte is unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.donut.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.donut.isCustomRGB = value;
                this.newTaskID++;
            }
        }

        /// <summary>
        /// Loading the view runs the OPEN page command through PageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// parameter must be a string naming an mb_donut_page_cmd member, matched
        /// case-insensitively; a non-string throws InvalidCastException, and an unknown name makes
        /// Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            mb_donut_page_cmd page_cmd = (mb_donut_page_cmd)Enum.Parse(typeof(mb_donut_page_cmd), (string)parameter, true);
            switch (page_cmd)
            {
                case mb_donut_page_cmd.OPEN:
                    // PageThreadInit runs only while tPage is null, so reopening the page reuses
                    // the thread created on the first open.
                    if (this.tPage == null)
                        this.PageThreadInit(30);
                    this.mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.DONUT;
                    this.newTaskID++;
                    // From here on, DonutColor accepts writes.
                    this.IsEnabled = true;
                    break;
                case mb_donut_page_cmd.CLOSE:
                    this.mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }
        /// <summary>
        /// Each call writes one row of the send ring: byte 0 is 0x8, byte 1 is 5, byte 2 the DONUT
        /// mode code, bytes 4 and 5 the speed low byte first (300 gives 0x2C then 0x01), byte 8 the
        /// custom-RGB flag, and bytes 9 to 11 red, green and blue.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)MB_MODE_CMD.DONUT;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(DonutSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(DonutSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = DonutColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = DonutColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = DonutColor.Color.B;
                // Advance to the next row and wrap at 512, so a write after row 511 lands on row
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
