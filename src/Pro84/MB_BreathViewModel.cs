/*
 * Binds the breathing lighting page to the shared breath settings under
 * NavigationViewModel.Instance.mixButtom.breath. While a device is selected, it also writes those
 * settings into that device's send buffer. Property setters change the shared model and bump
 * newTaskID. OPEN sets up the page thread, signals mre and records BREATH as the active mode.
 * PageThread_Proc then packs the speed, the custom-RGB flag and the colour into one buffer row and
 * advances the write index.
 */
using Helpers;
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.Pro84
{
    public class MB_BreathViewModel : ViewModelBase
    {
        #region Singleton

        /// <summary>
        /// Backing field for the lazily built instance. Assigning null through Instance makes the
        /// next get build a fresh one.
        /// </summary>
        private static MB_BreathViewModel _Instance;
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MB_BreathViewModel();

                return _Instance;
            }
            set { _Instance = value; }
        }
        #endregion

        #region BindingProperty

        /// <summary>
        /// The value is stored as UInt16 in the model and exposed as int for binding. The cast and
        /// the newTaskID bump happen only when the new value differs from the stored one.
        /// </summary>
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.breath.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.breath.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush BreathColor
        {
            get
            {
                // Builds a new brush from the stored r, g and b on every read, so a reader always
                // gets the current model colour.
                return new SolidColorBrush(Color
                    .FromRgb(NavigationViewModel.Instance.mixButtom.breath.r,
                    NavigationViewModel.Instance.mixButtom.breath.g, NavigationViewModel.Instance.mixButtom.breath.b));
            }
            set
            {
                // Colour edits are accepted only while IsEnabled is true, which OPEN sets and
                // CLOSE clears. newTaskID is bumped only if at least one channel differs, so
                // setting (255,0,0) over a stored (255,0,0) changes nothing.
                if(IsEnabled)
                if (NavigationViewModel.Instance.mixButtom.breath.r!= value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B
                    )
                {
                    NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB; }
            // Unlike the other setters, this one writes the value and bumps newTaskID even when
            // the value is unchanged.
            set
            {
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
                newTaskID++;
            } 
        }
        #endregion

        #region Command

        public override void LoadedCmd_Execute(Object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(Object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(Object parameter)
        {
            // Parses the name case-insensitively, so "open" maps to OPEN. An unknown name makes
            // Enum.Parse throw, and a non-string parameter fails the cast.
            MB_BreathPageCmd cmd = (MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_BreathPageCmd.OPEN:
                    // The page thread is set up only on the first OPEN, while tPage is still null.
                    // Later opens reuse it and just signal mre.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_BreathPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        #endregion

        #region Method

        public override void PageThread_Proc()
        {
            if(NavigationViewModel.Instance.conn_index!=-1)
            {
                // Each call fills the row at the current writeAddr. Bytes 0 and 1 hold fixed
                // values and byte 2 is fixed at 3 here. Speed goes into bytes 3-4 low byte first,
                // so 1500 (0x05DC) gives 0xDC then 0x05; the flag and the colour take bytes 7-10.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3; //mode
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)BreathSpeed; //speed1
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BreathSpeed >> 8);//speed2
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB; //isCustomRGB
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.B;
                // Increment then modulo 512 makes the index wrap: 511 becomes 512 and then 0, so
                // writeAddr stays in 0..511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
