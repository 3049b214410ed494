/*
 * Keeps the FPS lighting mode's speed, custom-colour flag and colour in the shared
 * NavigationViewModel.Instance.mixButtom.fps record and turns them into report slots in the
 * selected connection's send buffer. The properties have no backing fields; their setters write
 * the shared record and bump newTaskID. Loading the page issues OPEN, which calls
 * PageThreadInit(30) only the first time, sets mre, selects the FPS mode and enables the page.
 * CLOSE resets mre and disables the page, after which colour writes are ignored. PageThread_Proc
 * appends one slot per call while a connection is selected.
 */
using RenraDex.Helpers;
using System;
using System.IO.Compression;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK75
{
    public class MB_FpsViewModel : ViewModelBase
    {
        static MB_FpsViewModel _Instance;
        /// <summary>
        /// Created lazily on the first read of Instance; the setter can replace it.
        /// </summary>
        public static MB_FpsViewModel Instance { get { if (_Instance == null){_Instance = new MB_FpsViewModel();}return MB_FpsViewModel._Instance; }set { MB_FpsViewModel._Instance = value; } }
        /// <summary>
        /// The int is cast to UInt16 on store, so -1 is kept as 65535. Setting an equal value does
        /// not bump newTaskID.
        /// </summary>
        public int FpsSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.fps.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.fps.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.fps.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush FpsColor
        {
            // Every read builds a new opaque brush from the stored channels, so alpha is not kept.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.fps.r, NavigationViewModel.Instance.mixButtom.fps.g, NavigationViewModel.Instance.mixButtom.fps.b)); }
            set
            {
                // While the page is closed, writes from the view are dropped.
                if (IsEnabled == false)
                {
                    return;
                }
                // A difference in any one channel stores all three and bumps newTaskID once.
                if ((NavigationViewModel.Instance.mixButtom.fps.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.fps.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.fps.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixButtom.fps.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.fps.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.fps.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.fps.isCustomRGB; }
            // Bumps newTaskID on every set, even when the value is the same.
            set
            {
                NavigationViewModel.Instance.mixButtom.fps.isCustomRGB = value;
                newTaskID++;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page runs the OPEN branch of PageCmd_Execute.
            this.PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The command name is parsed case-insensitively. A non-string parameter fails the
            // cast, and an unknown name makes Enum.Parse throw.
            MB_FpsPageCmd command = (MB_FpsPageCmd)Enum.Parse(typeof(MB_FpsPageCmd), (string)parameter, true);

            switch (command)
            {
                case MB_FpsPageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null, so reopening the page
                    // reuses the existing setup.
                    if(tPage==null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Selecting FPS here makes the shared mode agree with byte 2 of this
                    // page's report.
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.FPS;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_FpsPageCmd.CLOSE:
                    // With IsEnabled false, FpsColor ignores writes until the next OPEN.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Slot layout: byte 0 is 0x08, byte 1 is 5, byte 2 FPS, bytes 4-5 speed
        /// little-endian, byte 8 custom flag, bytes 9-11 RGB.
        /// </summary>
        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no connection: nothing is written and writeAddr is
            // unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = ((byte)MB_MODE_CMD.FPS);
                // For example, a speed of 1000 gives 232 in byte 4 and 3 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)FpsSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(FpsSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (IsCustomRGB);
            // Each channel read creates its own brush from the shared r, g, b.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = FpsColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = FpsColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = FpsColor.Color.B;

                // writeAddr advances only after every byte is set, so the slot is whole when the
                // index moves on. The modulo wraps 511 back to 0, keeping writeAddr within 0 to
                // 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }

}
