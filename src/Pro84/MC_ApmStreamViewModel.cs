/*
 * Drives the APM stream lighting effect through a lazily created shared instance that keeps its
 * speed in NavigationViewModel.Instance.mixCircle.apmStream. Loading the view issues OPEN, which
 * creates the page thread only while tPage is null, sets mre, selects APM_STREAM as MC_Mode,
 * increments newTaskID and enables the view. PageThread_Proc writes the header bytes, effect code
 * 2 and the speed into the current send-buffer slot of the active connection, then advances the
 * slot. A speed change increments newTaskID as well.
 */
using System;
using System.Windows;
using RenraDex.Keyboard;

namespace RenraDex.Keyboard.Pro84
{
    public class MC_ApmStreamViewModel : Helpers.ViewModelBase
    {
        #region ==== 单例模式 ====
        /// <summary>
        /// The Instance setter overwrites this field; after null is assigned, the next get builds a
        /// new instance.
        /// </summary>
        private static MC_ApmStreamViewModel _Instance = null;
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_ApmStreamViewModel();
                }
                return _Instance;
            }
            set => _Instance = value;
        }
        #endregion

        #region ==== 字段属性 ====
        /// <summary>
        /// The value is held in the shared apmStream settings, so other code reading
        /// mixCircle.apmStream sees the same speed.
        /// </summary>
        public int StreamSpeed 
        {
            get => NavigationViewModel.Instance.mixCircle.apmStream.speed1;
            set 
            {
                // Unchanged values skip the update, so newTaskID moves only when the speed really
                // changes.
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value)
                {
                    // In an unchecked context the cast keeps the low 16 bits, so -1 is stored as
                    // 65535.
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (UInt16)value;
                    newTaskID ++;
                }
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
            // Parsing ignores case; an unrecognised name makes Enum.Parse throw, and a non-string
            // parameter fails the cast.
            MC_ApmStreamPageCmd pageCmd = (MC_ApmStreamPageCmd)Enum.Parse(typeof(MC_ApmStreamPageCmd), (String)parameter, true);
            switch (pageCmd)
            {
                case MC_ApmStreamPageCmd.OPEN:
                    {
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_STREAM;
                        newTaskID ++;
                        IsEnabled = true;
                        break;
                    }
                case MC_ApmStreamPageCmd.CLOSE:
                    {
                        // CLOSE only resets mre and disables the view; MC_Mode keeps APM_STREAM
                        // and the page thread is not removed.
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
            // With conn_index at -1 nothing is written and writeAddr is not advanced.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Effect code 2 in byte 3 separates this record from the gradient, reptile and
                // blink records, which use 1, 9 and 8.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 2;
                // The speed is stored low byte first: 1000 (0x03E8) gives byte 4 = 0xE8 and byte 5
                // = 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The wrap keeps writeAddr within 0..511, so the slot after 511 is 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            };
        }
        #endregion
    }
}
