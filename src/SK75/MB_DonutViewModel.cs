/*
 * Keeps the donut lighting mode's settings in the shared
 * NavigationViewModel.Instance.mixButtom.donut record and packs them into the send buffer of the
 * selected connection. The properties have no backing fields of their own. Each setter writes the
 * shared record and bumps newTaskID when something changes. Loading the page issues OPEN, which
 * calls PageThreadInit(30) only the first time, sets mre, switches the shared MB_Mode to DONUT and
 * enables the page; CLOSE resets mre and disables it. PageThread_Proc writes one report slot per
 * call while a connection is selected.
 */
using RenraDex.Helpers;
using System;
using System.IO.Compression;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK75
{
    public class MB_DonutViewModel : ViewModelBase
    {
        static MB_DonutViewModel _Instance;
        /// <summary>
        /// Created lazily on the first read; the setter lets other code replace the shared
        /// instance.
        /// </summary>
        public static MB_DonutViewModel Instance{get {if (_Instance == null){_Instance = new MB_DonutViewModel();}return MB_DonutViewModel._Instance;}set { MB_DonutViewModel._Instance = value; }}
        /// <summary>
        /// Reads and writes speed1 of the shared donut record. The int is cast to UInt16 on store,
        /// so 70000 is kept as 4464, and setting an equal value does not bump newTaskID.
        /// </summary>
        public int DonutSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.donut.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.donut.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.donut.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        
        public SolidColorBrush DonutColor
        {
            // Every read builds a new opaque brush from the stored r, g, b, so any alpha passed to
            // the setter is not kept.
            get {return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.donut.r, NavigationViewModel.Instance.mixButtom.donut.g, NavigationViewModel.Instance.mixButtom.donut.b)); }
            set
            {
                // While the page is closed, colour writes from the view are dropped and the shared
                // colour stays as it was.
                if(IsEnabled==false)
                {
                   return;
                }
                // A change in any one channel rewrites all three and bumps newTaskID once.
                if ((NavigationViewModel.Instance.mixButtom.donut.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.donut.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.donut.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixButtom.donut.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.donut.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.donut.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.donut.isCustomRGB; }
            // Unlike the other setters, this one bumps newTaskID even when the value is unchanged.
            set
            {
                NavigationViewModel.Instance.mixButtom.donut.isCustomRGB = value;
                newTaskID++;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page reuses the OPEN branch of PageCmd_Execute.
            this.PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The command name is parsed case-insensitively, so open and OPEN both match. A
            // non-string parameter fails the cast, and an unknown name makes Enum.Parse throw.
            MB_DonutPageCmd command = (MB_DonutPageCmd)Enum.Parse(typeof(MB_DonutPageCmd), (string)parameter, true);

            switch (command)
            {
                case MB_DonutPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null, so reopening the page reuses
                    // what the first OPEN set up.
                    if(tPage==null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Records DONUT as the shared mode, matching the fixed value PageThread_Proc
                    // writes into byte 2.
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.DONUT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_DonutPageCmd.CLOSE:
                    // With IsEnabled false, DonutColor ignores writes until the next OPEN.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // When no connection is selected (conn_index is -1), nothing is written and writeAddr
            // stays where it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills the row of sendBuf.data at writeAddr. Bytes 3, 6 and 7 are never written
                // here and keep whatever that row held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = ((byte)MB_MODE_CMD.DONUT);
                // Speed goes low byte first: a speed of 300 gives 44 in byte 4 and 1 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)DonutSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(DonutSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (IsCustomRGB);
                // Each channel read builds a fresh brush from the shared r, g, b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = DonutColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = DonutColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = DonutColor.Color.B;

                // writeAddr moves on only after the whole slot is filled. The modulo wraps 511
                // back to 0, so the index stays within 0 to 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}
