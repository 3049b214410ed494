/*
 * Drives the APM gradient lighting effect from a lazily created shared instance whose speed lives
 * in NavigationViewModel.Instance.mixCircle.apmGradient, not in this object. Loading the view
 * issues OPEN, which creates the page thread only while tPage is null, sets mre, selects
 * APM_GRADIENT as MC_Mode, increments newTaskID and enables the view. PageThread_Proc writes a
 * record for the active connection into the current slot of its send buffer: two header bytes,
 * effect code 1 and the speed. It then advances the slot. A speed change increments the same
 * newTaskID counter that OPEN does.
 */
using System;
using System.Windows;
using RenraDex.Keyboard;

namespace RenraDex.Keyboard.Pro84
{
    public class MC_ApmGradientViewModel : Helpers.ViewModelBase
    {
        #region ==== 单例模式 ====
        /// <summary>
        /// Because the Instance setter can replace this field, assigning null makes the next get
        /// build a fresh view model.
        /// </summary>
        private static MC_ApmGradientViewModel _Instance = null;
        public static MC_ApmGradientViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_ApmGradientViewModel();
                }
                return _Instance;
            }
            set => _Instance = value;
        }
        #endregion

        #region ==== 字段属性 ====
        /// <summary>
        /// The speed is read from and written to shared mixCircle state, so any other code holding
        /// apmGradient sees the same value.
        /// </summary>
        public int StreamSpeed 
        {
            get => NavigationViewModel.Instance.mixCircle.apmGradient.speed1;
            set 
            {
                // Equal values return early, so newTaskID only increments on a real change.
                if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value)
                {
                    // In an unchecked context the cast keeps the low 16 bits, so 70000 is stored
                    // as 4464.
                    NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (UInt16)value;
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
            // Parsing ignores case, so "open" matches OPEN, while an unknown name makes Enum.Parse
            // throw and a non-string parameter fails the cast.
            MC_ApmGradientPageCmd pageCmd = (MC_ApmGradientPageCmd)Enum.Parse(typeof(MC_ApmGradientPageCmd), (String)parameter, true);
            switch (pageCmd)
            {
                case MC_ApmGradientPageCmd.OPEN:
                    {
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_GRADIENT;
                        newTaskID ++;
                        IsEnabled = true;
                        break;
                    }
                case MC_ApmGradientPageCmd.CLOSE:
                    {
                        // CLOSE only resets mre and disables the view; MC_Mode and any existing
                        // page thread are left as they are.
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
            // With conn_index at -1 nothing is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 and 1 hold the same values in every effect record here, and byte 3 (1
                // here) is what tells this effect apart.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 1;
                // The speed goes out low byte first: 300 (0x012C) gives byte 4 = 0x2C and byte 5 =
                // 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // writeAddr wraps into 0..511, so after slot 511 the next record lands in slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            };
        }
        #endregion
    }
}
