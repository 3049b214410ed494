/*
 * Edits the cross effect's speed, colour and custom-colour flag, which live in the shared
 * NavigationViewModel.Instance.mixButtom.cross data rather than in this class. Each effective
 * change increments newTaskID. OPEN starts the page thread on first use, sets mre, puts MB_Mode
 * into cross and enables colour input, and CLOSE resets mre and turns input off. With a connection
 * present, PageThread_Proc writes the current values as one report into that connection's ring of
 * 512 send slots.
 */
using System;
using System.Windows.Media;
namespace RenraDex.Keyboard.U98
{
    public class MB_CrossViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Created on the first Instance read. It can be replaced through the setter, and null
        /// forces a rebuild on the next read.
        /// </summary>
        private static MB_CrossViewModel _Instance = null;
        public static MB_CrossViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_CrossViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }


        /// <summary>
        /// The int is compared first and then cast to UInt16, so values outside 0 to 65535 always
        /// count as changed and are stored truncated, for example 65537 becomes 1.
        /// </summary>
        public int CrossSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.cross.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.cross.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.cross.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Each get makes a new opaque brush. A set does nothing while IsEnabled is false,
        /// disregards alpha, and bumps newTaskID only when R, G or B differs from what is stored.
        /// </summary>
        public SolidColorBrush CrossColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.cross.r, NavigationViewModel.Instance.mixButtom.cross.g, NavigationViewModel.Instance.mixButtom.cross.b));
            }
            set
            {
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.cross.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.cross.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.cross.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.cross.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.cross.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.cross.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        /// <summary>
        /// No equality check and no IsEnabled gate, so every assignment bumps newTaskID.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.cross.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.cross.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MB_CrossPageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The name is matched ignoring case. An unrecognised name or a non-string parameter
            // throws rather than falling to default.
            MB_CrossPageCmd targetEnum = (MB_CrossPageCmd)Enum.Parse(typeof(MB_CrossPageCmd), (string)parameter, true);
            switch (targetEnum)
            {
                case MB_CrossPageCmd.OPEN:
                    {
                        // Only the first OPEN calls PageThreadInit(30). After that, OPEN just sets
                        // mre on the existing thread.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.CROSS;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_CrossPageCmd.CLOSE:
                    {
                        // mre is reset and IsEnabled cleared. MB_Mode and tPage keep their values.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// No-op when conn_index is -1. Byte 2 carries 14 (0x0E), and byte 3 is left as it was. The
        /// speed goes to bytes 4 and 5 with the low byte first, so 1000 (0x03E8) gives 0xE8 and
        /// then 0x03. The flag goes to byte 8 and R, G and B to bytes 9 to 11.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(14);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(CrossSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(CrossSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CrossColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CrossColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CrossColor.Color.B;
                // Wrapping modulo 512 sends the write position from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}
