/*
 * Drives the breath lighting page by reading and writing the breath settings kept in
 * NavigationViewModel.Instance.mix_enter, and an accepted edit increments newTaskID. OPEN starts
 * the page thread if tPage is null, sets mre, sets ME_Mode to 1, bumps newTaskID and enables the
 * page, while CLOSE resets mre and disables it. PageThread_Proc reads the properties back and
 * packs mode, speed, the custom-RGB flag and the colour into the next row of the selected
 * connection's 512-row send ring.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.BraveRel
{
    public class ME_BreathViewModel : Helpers.ViewModelBase
    {
        #region 循环绑定
        private static ME_BreathViewModel _instance;
        public static ME_BreathViewModel Instance
        {
            get { return _instance ?? (_instance = new ME_BreathViewModel()); }
            set { _instance = value; }
        }
        #endregion

        #region 绑定属性
        /// <summary>
        /// Stored as a ushort, so the int is truncated on write: setting 70000 stores 4464. Only a
        /// differing value bumps newTaskID, and no property-change notification is raised here.
        /// </summary>
        public int BreathSpeed
        {
            get => NavigationViewModel.Instance.mix_enter.breath.speed1;
            set
            {
                if (NavigationViewModel.Instance.mix_enter.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mix_enter.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush BreathColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mix_enter.breath.r, NavigationViewModel.Instance.mix_enter.breath.g, NavigationViewModel.Instance.mix_enter.breath.b));
            }
            set
            {
                // Edits are dropped while IsEnabled is false, and because && short-circuits, a
                // null value is not touched then. When enabled, the alpha channel is ignored, and
                // only a differing RGB triple is stored and bumps newTaskID.
                if (IsEnabled && (NavigationViewModel.Instance.mix_enter.breath.r != value.Color.R || NavigationViewModel.Instance.mix_enter.breath.g != value.Color.G || NavigationViewModel.Instance.mix_enter.breath.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mix_enter.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mix_enter.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mix_enter.breath.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mix_enter.breath.isCustomRGB;
            set
            {
                // Unlike the other setters this one has no equality check, so assigning the same
                // flag again still increments newTaskID.
                NavigationViewModel.Instance.mix_enter.breath.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion

        #region Page命令相关
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(PageCommand.CPage_Default);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an ME_BreathPageCmd member, matched without
            // regard to case; a non-string fails the cast and an unknown name makes Enum.Parse
            // throw.
            ME_BreathPageCmd cmd = (ME_BreathPageCmd)Enum.Parse(typeof(ME_BreathPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case ME_BreathPageCmd.OPEN:
                    // The page thread is set up only while tPage is null, so reopening the page
                    // reuses it instead of starting another.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();

                    NavigationViewModel.Instance.ME_Mode = 1;
                    this.newTaskID++;

                    IsEnabled = true;
                    break;
                case ME_BreathPageCmd.CLOSE:
                    mre.Reset();

                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1 nothing is written; otherwise every field goes into the row at
            // that connection's current sendBuf.writeAddr.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mix_enter.mode;

                // Speed is split little-endian: 300 gives byte 3 = 44 and byte 4 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BreathSpeed >> 8);

                // Bytes 5 and 6 of the row are not written here, so they keep whatever that slot
                // held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.B;

                // Advancing only after the row is filled keeps writeAddr on the next free slot;
                // the modulo wraps the ring at 512 rows, so 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
