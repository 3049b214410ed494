/*
 * Drives the blink lighting effect through a lazily created shared instance whose speed, colour
 * and custom-colour flag live in NavigationViewModel.Instance.mixCircle.blink. Loading the view
 * issues OPEN, which creates the page thread only while tPage is null, sets mre, selects BLINK as
 * MC_Mode, increments newTaskID and enables the view. PageThread_Proc copies these settings into
 * the current slot of the active connection's send buffer under effect code 8, then moves
 * writeAddr on by one slot. Every setting change increments newTaskID too.
 */
using System;
using System.Windows;
using System.Windows.Media;
using RenraDex.Keyboard;

namespace RenraDex.Keyboard.Pro84
{
    public class MC_BlinkViewModel : Helpers.ViewModelBase
    {
        #region ==== 单例模式 ====
        /// <summary>
        /// Because Instance has a setter, assigning null here makes the next get construct a new
        /// view model.
        /// </summary>
        private static MC_BlinkViewModel _Instance = null;
        public static MC_BlinkViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_BlinkViewModel();
                }
                return _Instance;
            }
            set => _Instance = value;
        }
        #endregion

        #region ==== 字段属性 ====
        /// <summary>
        /// The speed lives in the shared blink settings, so replacing this instance does not lose
        /// it.
        /// </summary>
        public int BlinkSpeed 
        {
            get => NavigationViewModel.Instance.mixCircle.blink.speed1;
            set 
            {
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    // In an unchecked context the cast keeps only the low 16 bits, e.g. 65536
                    // becomes 0.
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (UInt16)value;
                    newTaskID ++;
                }
            }
        }
		/// <summary>
		/// Each read creates a new opaque brush from the stored r, g and b, so bindings never get
		/// back the brush object that was set.
		/// </summary>
		public SolidColorBrush BlinkColor
		{
			get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r, NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b));
			set 
			{
                // Only red, green and blue are compared and stored; an alpha-only change is
                // dropped and does not increment newTaskID.
                if (NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;
                    newTaskID ++;
                }
            }
		}
        /// <summary>
        /// This setter increments newTaskID on every assignment, even when the flag keeps its
        /// value.
        /// </summary>
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.blink.isCustomRGB;
            set
            {
                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion
        #region ==== 重载方法 ====

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        #endregion
        #region ==== 页面命令 ====
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored when parsing; unknown names make Enum.Parse throw, and a non-string
            // parameter fails the cast.
            MC_BlinkPageCmd pageCmd = (MC_BlinkPageCmd)Enum.Parse(typeof(MC_BlinkPageCmd), (String)parameter, true);
            switch (pageCmd)
            {
                case MC_BlinkPageCmd.OPEN:
                    {
                        // The thread is created only while tPage is null, so a second OPEN does
                        // not start another one.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BLINK;
                        newTaskID ++;
                        IsEnabled = true;
                        break;
                    }
                case MC_BlinkPageCmd.CLOSE:
                    {
                        // CLOSE resets mre and disables the view but keeps MC_Mode at BLINK and
                        // leaves the thread in place.
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // When conn_index is -1 the slot is left alone and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Byte 3 is 8 for blink, following the two header bytes that every effect record
                // here starts with.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 8;
                // The speed is split low byte first: 258 (0x0102) gives byte 4 = 0x02 and byte 5 =
                // 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BlinkSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);
                // Byte 8 holds the custom-colour flag and bytes 9 to 11 hold red, green and blue,
                // each read through a freshly built brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // writeAddr wraps modulo 512, so after slot 511 writing continues at slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            };
        }
        #endregion
    }
}
