/*
 * Solid-colour page model whose settings, a colour and a custom-RGB flag, live in
 * NavigationViewModel.Instance.mixCircle.normally. Setters write the shared model and bump
 * newTaskID. OPEN starts the page thread once, releases it through mre and sets MC_Mode.
 * PageThread_Proc copies the flag and colour into the next row of the connected device's send
 * buffer, and CLOSE resets mre and clears IsEnabled while keeping the thread and the settings.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.Pro17
{
    //常亮
    public class MC_NormallyViewModel : ViewModelBase
    {
        static private MC_NormallyViewModel _Instance;
        /// <summary>
        /// The instance is built lazily without locking, and assigning null through the setter
        /// makes the next get create a new one.
        /// </summary>
        static public MC_NormallyViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_NormallyViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        //model


        public SolidColorBrush NormallyColor
        {
            get
            {
                // Each get returns a new opaque brush built from the stored channels.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r, NavigationViewModel.Instance.mixCircle.normally.g, NavigationViewModel.Instance.mixCircle.normally.b));
            }
            set
            {

                // Only the RGB channels are compared, so an alpha-only change is ignored. A null
                // value throws on value.Color.
                if (NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;

                    // UpdateProp runs only after a channel actually changed, and it is given this
                    // property's own name.
                    UpdateProp("NormallyColor");
                }

            }
        }
        public Byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.normally.isCustomRGB;
            }
            set
            {
                // This flag setter bumps newTaskID on every assignment, changed or not.
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case, so "open" and "close" match their members. Any other name
            // throws ArgumentException.
            MC_NormallyPageCmd _cmd = (MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true);
            switch (_cmd)
            {
                case MC_NormallyPageCmd.OPEN:
                    //UI打开后需要重新开启后台线程
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    //后台线程恢复
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                // tPage is not cleared here, so a later OPEN only calls mre.Set again, and the
                // stored colour and flag are reused unchanged.
                case MC_NormallyPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }

        }

        public override void PageThread_Proc()
        {
            //更新数据，转发至驱动
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // With conn_index at -1, nothing is written and writeAddr is not advanced.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Offsets 2 and 4 to 7 are not assigned in this mode and keep whatever the reused
                // row held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 7;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // NormallyColor is read three times here, building three brushes from the same
                // stored channels.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;

                // The row index wraps at 512, so after row 511 writing resumes at row 0 and
                // overwrites the oldest row.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;



            }
        }

    }
}
