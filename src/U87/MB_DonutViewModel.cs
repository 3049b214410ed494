/*
 * Exposes the donut effect's speed, color and custom-RGB flag as bindable properties whose storage
 * is NavigationViewModel.Instance.mixButtom.donut, so every holder of that shared object sees the
 * same values. Setters write straight into that shared state and increment the inherited newTaskID
 * when they store something. Loading the view routes to the OPEN command, which creates the page
 * thread on first use, selects the DONUT mode and enables the page, while CLOSE disables it.
 * PageThread_Proc reads the properties back and packs them into the next row of the active
 * connection's send buffer.
 */
using RenraDex.Helpers;
using RenraDex.Keyboard.U87;
using RenraDex.Keyboard.Views;
using System;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Net.Sockets;
using System.Windows.Media.Effects;
namespace RenraDex.Keyboard.U87
{
    public class MB_DonutViewModel :ViewModelBase
    {
        private static MB_DonutViewModel _instance;
        /// <summary>
        /// Lazily creates one shared view model on first read; assigning through the setter
        /// replaces the object every later read returns.
        /// </summary>
        public static MB_DonutViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_DonutViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        /// <summary>
        /// Speed is held as a ushort, so the int setter truncates: 70000 is stored as 4464 (70000 -
        /// 65536), and the getter then returns 4464. Only a differing value is stored and counted
        /// in newTaskID.
        /// </summary>
        public int DonutSpeed
        {
            get
            {

                return NavigationViewModel.Instance.mixButtom.donut.speed1;
                
            }
            set
            {
                if(NavigationViewModel.Instance.mixButtom.donut.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.donut.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush DonutColor
        {
            // Each read builds a new brush from the stored r, g and b bytes, so alpha is always
            // 255 and a different instance comes back every time.
            get
            {

               return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.donut.r, NavigationViewModel.Instance.mixButtom.donut.g, NavigationViewModel.Instance.mixButtom.donut.b));
            }
            set
            {
                // Writes are ignored while IsEnabled is false, and only the RGB channels are
                // compared, so an alpha change alone stores nothing; the brush must not be null.
                if (IsEnabled)
                {
                    if ((NavigationViewModel.Instance.mixButtom.donut.r != value.Color.R)
                            || (NavigationViewModel.Instance.mixButtom.donut.g != value.Color.G)
                            || (NavigationViewModel.Instance.mixButtom.donut.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.donut.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.donut.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.donut.b = value.Color.B;

                        newTaskID++;
                    }
                }
            }
        }
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.donut.isCustomRGB;
            }
            // Unlike the other setters, this one neither checks IsEnabled nor compares with the
            // old value, so every assignment increments newTaskID.
            set
            {
                NavigationViewModel.Instance.mixButtom.donut.isCustomRGB = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// Treats loading of the bound view as an OPEN request through the same command path the
        /// view can call.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an MB_DonutPageCmd member, matched
            // case-insensitively ("open" works); a non-string throws InvalidCastException and an
            // unknown name throws ArgumentException.
            MB_DonutPageCmd cmd = (MB_DonutPageCmd)Enum.Parse(typeof(MB_DonutPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_DonutPageCmd.OPEN:
                    // PageThreadInit(30) is called only while tPage is null, so a second OPEN does
                    // not call it again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.DONUT;
                    // newTaskID is incremented even though no setting changed, so opening the page
                    // counts as a change once MB_Mode is switched.
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_DonutPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no active connection, and nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Each call fills one row of sendBuf.data at writeAddr: bytes 0 to 2 hold the
                // fixed 8, 5, 19 header, 4 and 5 the speed, 8 the custom-RGB flag and 9 to 11 the
                // color; bytes 3, 6 and 7 are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 19;
                // Speed goes out little-endian: 500 (0x01F4) becomes byte 4 = 244 and byte 5 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.DonutSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.DonutSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.DonutColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.DonutColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.DonutColor.Color.B;
                // writeAddr wraps at 512, so the rows form a ring: after row 511 the next record
                // goes to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
