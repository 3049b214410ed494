/*
 * Binds the settings kept in NavigationViewModel.Instance.mixWheel.apm_reptile (speed, colour and
 * custom-colour flag) and packs them into the send buffer of the active connection. Each setter
 * writes straight into that shared record and increments newTaskID when it records a change. OPEN
 * calls PageThreadInit once, calls mre.Set, sets MW_Light_Mode to 7 and enables the page, and
 * CLOSE calls mre.Reset and disables it. PageThread_Proc fills one slot of the connection's
 * sendBuf at writeAddr and advances writeAddr, which wraps at 512.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.M75F
{
    public class MW_ApmReptileViewModel : ViewModelBase
    {
        static MW_ApmReptileViewModel _Instance = null;
        /// <summary>
        /// Created on first read; the setter can replace the shared instance, and assigning null
        /// makes the next read build a new one.
        /// </summary>
        public static MW_ApmReptileViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MW_ApmReptileViewModel();
                }

                return _Instance;
            }
            set
            {
                _Instance = value;
            }

        }
        /// <summary>
        /// Reads and writes apm_reptile.speed1 directly; the setter narrows to byte and only
        /// writes, and bumps newTaskID, when the value differs, so rebinding the same speed leaves
        /// the counter alone.
        /// </summary>
        public int ApmReptileSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixWheel.apm_reptile.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixWheel.apm_reptile.speed1 != value)
                {
                    NavigationViewModel.Instance.mixWheel.apm_reptile.speed1 = (byte)value;
                    newTaskID++;
                }

            }
        }
        /// <summary>
        /// Every read builds a new brush from the stored r, g, b, so its alpha is always 255; the
        /// setter keeps only R, G and B, drops the incoming alpha, counts a change when any one
        /// channel differs, and throws on a null brush.
        /// </summary>
        public SolidColorBrush ApmReptileColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixWheel.apm_reptile.r, NavigationViewModel.Instance.mixWheel.apm_reptile.g, NavigationViewModel.Instance.mixWheel.apm_reptile.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mixWheel.apm_reptile.r != value.Color.R || NavigationViewModel.Instance.mixWheel.apm_reptile.g != value.Color.G || NavigationViewModel.Instance.mixWheel.apm_reptile.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixWheel.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixWheel.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixWheel.apm_reptile.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Unlike speed and colour, this setter increments newTaskID on every assignment, even when
        /// the value is unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixWheel.apm_reptile.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixWheel.apm_reptile.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Routes OPEN through PageCmd, the same entry that MixWheelViewModel uses to send CLOSE
        /// here.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(MW_ApmReptilePageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case; a string naming no member throws ArgumentException, and a
            // non-string parameter fails the cast.
            MW_ApmReptilePageCmd cmd = (MW_ApmReptilePageCmd)Enum.Parse(typeof(MW_ApmReptilePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MW_ApmReptilePageCmd.OPEN:
                    {
                        // PageThreadInit(30) is called only while tPage is null, whereas mre.Set
                        // runs on every OPEN and is undone by mre.Reset on CLOSE.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        // 7 is the same value PageThread_Proc writes at index 3 of each slot.
                        NavigationViewModel.Instance.MW_Light_Mode = 7;

                        newTaskID++;
                        IsEnabled = true;
                    }

                    break;
                case MW_ApmReptilePageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1 nothing is written and writeAddr stays put; otherwise the slot
            // at the connection's current writeAddr is filled.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;	// 预留
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x10;	// 类型
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x07;    // 灯光模式
                // The speed is split little-endian over indexes 4 and 5: a speed of 200 gives 200
                // at index 4 and 0 at index 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)ApmReptileSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((uint)ApmReptileSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each colour read builds a fresh brush from apm_reptile, so R, G and B come from
                // three separate reads of the stored channels.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;
                // Advancing only after the slot is filled, then wrapping, keeps the buffer
                // circular: writeAddr 511 becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }


}
