/*
 * Drives the APM reptile lighting effect through a lazily created shared instance whose speed,
 * colour and custom-colour flag all live in NavigationViewModel.Instance.mixCircle.apm_reptile.
 * Loading the view issues OPEN, which creates the page thread only while tPage is null, sets mre,
 * selects APM_REPTILE as MC_Mode, increments newTaskID and enables the view. PageThread_Proc packs
 * these settings into the current slot of the active connection's send buffer under effect code 9,
 * then moves to the next slot. Each setting change increments newTaskID.
 */
using System;
using System.Windows;
using System.Windows.Media;
using RenraDex.Keyboard;

namespace RenraDex.Keyboard.Pro84
{
    public class MC_ApmReptileViewModel : Helpers.ViewModelBase
    {
        #region ==== 单例模式 ====
        /// <summary>
        /// Assigning the Instance setter replaces this field, and setting it to null makes the next
        /// get construct a new view model.
        /// </summary>
        private static MC_ApmReptileViewModel _Instance = null;
        public static MC_ApmReptileViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_ApmReptileViewModel();
                }
                return _Instance;
            }
            set => _Instance = value;
        }
        #endregion

        #region ==== 字段属性 ====
        /// <summary>
        /// The speed is kept in the shared apm_reptile settings rather than in a field here, so it
        /// survives replacing this instance.
        /// </summary>
        public int ApmReptileSpeed 
        {
            get => NavigationViewModel.Instance.mixCircle.apm_reptile.speed1;
            set 
            {
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 != value)
                {
                    // In an unchecked context the UInt16 cast keeps only the low 16 bits, e.g.
                    // 65537 becomes 1.
                    NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (UInt16)value;
                    newTaskID ++;
                }
            }
        }
		/// <summary>
		/// Every read builds a new brush from the stored r, g and b; Color.FromRgb always gives
		/// alpha 255.
		/// </summary>
		public SolidColorBrush ApmReptileColor
		{
			get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r, NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b));
			set 
			{
                // Only the red, green and blue channels are compared and stored; the incoming
                // brush's alpha is ignored, so a change of alpha alone does not increment
                // newTaskID.
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;
                    newTaskID ++;
                }
            }
		}
        /// <summary>
        /// Unlike speed and colour, this setter increments newTaskID even when the value is
        /// unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB;
            set
            {
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;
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
            // Parsing ignores case, so "close" matches CLOSE; an unknown name makes Enum.Parse
            // throw, and a non-string parameter fails the cast.
            MC_ApmReptilePageCmd pageCmd = (MC_ApmReptilePageCmd)Enum.Parse(typeof(MC_ApmReptilePageCmd), (String)parameter, true);
            switch (pageCmd)
            {
                case MC_ApmReptilePageCmd.OPEN:
                    {
                        // The thread is only created while tPage is null, so repeated OPENs reuse
                        // whatever tPage already refers to.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_REPTILE;
                        newTaskID ++;
                        IsEnabled = true;
                        break;
                    }
                case MC_ApmReptilePageCmd.CLOSE:
                    {
                        // CLOSE resets mre and disables the view, but leaves MC_Mode and the page
                        // thread untouched.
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
            // When conn_index is -1 the method writes nothing and writeAddr stays where it was.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Byte 3 carries 9 for this effect, after the two header bytes shared by the other
                // effect records.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 9;
                // The 16-bit speed is split low byte first: 513 (0x0201) gives byte 4 = 0x01 and
                // byte 5 = 0x02.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(ApmReptileSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(ApmReptileSpeed >> 8);
                // Byte 8 carries the custom-colour flag and bytes 9 to 11 carry red, green and
                // blue; each colour read builds its own brush from the same stored values.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The modulo keeps writeAddr within 0..511, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            };
        }
        #endregion
    }
}
