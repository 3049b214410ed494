/*
 * Backs the ladder lighting page. Speed, direction, a custom-color flag and an RGB color all live
 * in NavigationViewModel.Instance.mixButtom.ladder, so every page instance shares that one record.
 * Each setter bumps the newTaskID counter inherited from ViewModelBase. Speed and color bump it
 * only on a real change, while IsCustomRGB and Dir bump it on every write. PageCmd_Execute("OPEN")
 * starts the page thread once and enables the page; CLOSE disables it. PageThread_Proc then packs
 * the whole ladder record into the current row of the connection's 512-row send buffer and
 * advances the row.
 */
using System;
using RenraDex.Helpers;
using System.Windows.Media;

namespace RenraDex.Keyboard.Mix64
{
    public class MB_LadderViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first Instance get. The public setter can replace or clear it.
        /// </summary>
        private static MB_LadderViewModel MB_LadderVM;
        public static MB_LadderViewModel Instance
        {
            get
            {
                if (MB_LadderVM == null)
                {
                    MB_LadderVM = new MB_LadderViewModel();
                }
                return MB_LadderVM;
            }
            set { MB_LadderVM = value; }
        }

        public int LadderSpeed
        {
            set
            {
                // The comparison uses the int value, but the stored speed1 is a UInt16. A value
                // outside 0..65535 therefore keeps only its low 16 bits.
                if (NavigationViewModel.Instance.mixButtom.ladder.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ladder.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }

            get
            {
                return NavigationViewModel.Instance.mixButtom.ladder.speed1;
            }
        }

        public SolidColorBrush LadderColor
        {
            set
            {
                // Colour writes are ignored while IsEnabled is false, which covers any time before
                // OPEN and after CLOSE. A null brush throws when value.Color is read.
                if (this.IsEnabled == true &&
                    (NavigationViewModel.Instance.mixButtom.ladder.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.ladder.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.ladder.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixButtom.ladder.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.ladder.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.ladder.b = value.Color.B;
                    newTaskID++;
                }
            }

            get
            {
                // Each get builds a new brush from the three stored bytes, so two reads return
                // different brush objects with equal colors.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.ladder.r,
                                                            NavigationViewModel.Instance.mixButtom.ladder.g,
                                                            NavigationViewModel.Instance.mixButtom.ladder.b));
            }
        }

        /// <summary>
        /// 是否自定义颜色
        /// </summary>
        public byte IsCustomRGB
        {
            set
            {
                // No equality check here, so writing the same flag again still bumps newTaskID.
                NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB = value;
                newTaskID++;
            }
            get
            {
                return NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB;
            }
        }

        /// <summary>
        /// 渐变方向
        /// </summary>
        public byte Dir
        {
            set
            {
                // Like IsCustomRGB, every write bumps newTaskID even if the direction is
                // unchanged.
                NavigationViewModel.Instance.mixButtom.ladder.dir = value;
                newTaskID++;
            }
            get
            {
                return NavigationViewModel.Instance.mixButtom.ladder.dir;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            switch ((MB_LadderPageCmd)Enum.Parse(typeof(MB_LadderPageCmd), (string)parameter, true))
            {
                case MB_LadderPageCmd.OPEN:
                    // The thread is built only when tPage is still null. CLOSE never clears tPage,
                    // so reopening reuses it.
                    if (tPage == null)
                        this.PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.LADDER;
                    newTaskID = newTaskID + 1;
                    // IsEnabled is set last, so LadderColor writes start being accepted only after
                    // MB_Mode and newTaskID are updated.
                    this.IsEnabled = true;
                    break;
                case MB_LadderPageCmd.CLOSE:
                    mre.Reset();
                    this.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1, the buffer row and writeAddr stay untouched.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0/*包传输方式*/] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1/*设备号*/] = 0x05;

                // Unlike the gradient page, the mode byte here is the fixed LADDER value rather
                // than mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2/*灯光模式*/] = (byte)MB_MODE_CMD.LADDER;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3/*方向*/] = Dir;
                // Speed goes out little-endian: 0x0102 writes 0x02 at offset 4 and 0x01 at offset
                // 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4/*速度*/] = (byte)(LadderSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LadderSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8/*是否自定义颜色*/] = IsCustomRGB;

                // Each LadderColor read rebuilds the brush from the stored r, g and b bytes.
                // Offsets 9, 10 and 11 get those bytes in that order.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9/*rgb*/] = LadderColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10/*rgb*/] = LadderColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11/*rgb*/] = LadderColor.Color.B;

                // The increment plus remainder by 512 wraps the write position, so row 511 is
                // followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
