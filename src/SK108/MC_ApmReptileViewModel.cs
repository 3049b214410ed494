/*
 * Holds speed, colour and the custom-colour flag for one light-ring mode, and packs them into
 * device reports. None of these values is stored in this object. Each property reads and writes
 * NavigationViewModel.Instance.mixCircle.apm_reptile directly, and a real change bumps newTaskID.
 * OPEN creates the page thread once, sets mre and selects APM_REPTILE as MC_Mode. PageThread_Proc
 * writes one slot of the device send ring holding mode 9, the speed, the flag and the RGB bytes.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK108
{
    //模式
    /// <summary>
    /// Settings page for the light-ring apm_reptile mode. It holds speed, colour and the
    /// custom-colour flag, and queues them with mode byte 9.
    /// </summary>
    public class MC_ApmReptileViewModel : ViewModelBase
    {
        static MC_ApmReptileViewModel _Instance;
        /// <summary>
        /// Created on first read. The setter can swap in another instance or null, and null makes
        /// the next read create a new one.
        /// </summary>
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

            set { _Instance = value; }
        }
        //速度
        public int ApmReptileSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apm_reptile.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 != value)
                {
                    // Only the low 16 bits survive the cast; for example 65536 becomes 0.
                    // newTaskID is bumped only for a changed value.
                    NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        //颜色
        public SolidColorBrush ApmReptileColor
        {
            get
            {
                // Every read builds a new brush from the three stored channels, so the alpha is
                // always fully opaque and changing the returned brush does not reach the record.
                return new SolidColorBrush(
                    Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r,
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g,
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b)
                    );
            }
            set
            {
                // Only R, G and B are compared and stored, so a change in alpha alone is ignored
                // and does not bump newTaskID. A null brush throws on value.Color.
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B)
                { NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public Byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB; }
            set {
                // Unlike speed and colour, the flag setter bumps newTaskID even when the value is
                // unchanged.
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = (value);
                newTaskID++;
            }
        }
        //命令集//测试
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        //命令行为
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            string type = parameter as string;

            // The name is parsed case-insensitively. A null parameter or a name outside
            // MC_ApmReptilePageCmd makes Enum.Parse throw before the switch runs.
            MC_ApmReptilePageCmd che = (MC_ApmReptilePageCmd)Enum.Parse(typeof(MC_ApmReptilePageCmd), type, true);

            switch (che)
            {
                case MC_ApmReptilePageCmd.OPEN:
                    {
                        // The thread is created once per instance. CLOSE only resets mre and
                        // leaves tPage in place, so reopening reuses the same thread.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_REPTILE;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MC_ApmReptilePageCmd.CLOSE:
                    {
                        mre.Reset();

                        IsEnabled = false;
                    }
                    break;
            }
        }

        //线程
        public override void PageThread_Proc()
        {
            // With no selected connection (conn_index -1) the method writes nothing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Header bytes 0 and 1 are 8 and 11, and byte 3 is mode number 9. Bytes 2, 6 and 7
                // are not written and keep their old contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 9;
                // The speed is split low byte first: 1000 is sent as 232 in byte 4 and 3 in byte
                // 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(ApmReptileSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(ApmReptileSpeed >> 8);
                // Byte 8 holds the custom-colour flag, and bytes 9 to 11 hold R, G and B. Each
                // colour byte comes from a newly built brush read from the shared record.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;
                // Moves to the next of 512 ring slots; slot 511 wraps back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
