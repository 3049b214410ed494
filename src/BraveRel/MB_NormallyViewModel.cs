/*
 * Edits the static ("normally") colour and its custom-RGB flag, both held in the shared
 * NavigationViewModel.Instance.mix_buttom.normally model, and queues them to the selected device.
 * The NormallyColor and IsCustomRGB properties read and write that model directly, and each change
 * bumps newTaskID. OPEN starts the page thread once, sets mre, sets MB_Mode to 0x02 and marks the
 * page enabled. CLOSE resets mre. PageThread_Proc writes one send-buffer row from the mode, the
 * flag and the three colour channels, then advances the wrapping write index.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.BraveRel
{
    public class MB_NormallyViewModel : ViewModelBase
    {
        static MB_NormallyViewModel instance;
        /// <summary>
        /// Built lazily on first read. A setter call replaces the instance, and null causes a
        /// rebuild on the next read.
        /// </summary>
        public static MB_NormallyViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_NormallyViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public SolidColorBrush NormallyColor
        {
            get
            {
                // Returns a new brush on every read, built from the stored red, green and blue
                // bytes. Because it uses FromRgb, the alpha is always 255.
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mix_buttom.normally.r, NavigationViewModel.Instance.mix_buttom.normally.g, NavigationViewModel.Instance.mix_buttom.normally.b));
            }
            set
            {
                // Only the R, G and B channels are compared, so a brush that differs only in alpha
                // changes nothing and raises no notification.
                if (NavigationViewModel.Instance.mix_buttom.normally.r != value.Color.R ||
                    NavigationViewModel.Instance.mix_buttom.normally.g != value.Color.G ||
                    NavigationViewModel.Instance.mix_buttom.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mix_buttom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mix_buttom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mix_buttom.normally.b = value.Color.B;
                    newTaskID++;
                    // Raises the change under the name StringEncrytor.Encrypting produces for a
                    // fixed character. This happens only when a channel actually changed.
                    NotifyPropertyChanged(StringEncrytor.Encrypting((char)20778));
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.normally.isCustomRGB;
            }
            // Unlike NormallyColor, this bumps newTaskID on every assignment, even when the new
            // value equals the stored one.
            set
            {
                NavigationViewModel.Instance.mix_buttom.normally.isCustomRGB = value;
                newTaskID++;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends PageCmd the same encoded load string used by the other page view models here.
            PageCmd.Execute(StringEncrytor.Encrypting((char)16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse matches the name case-insensitively. An unknown name, or a null from a
            // non-string parameter, throws.
            MB_NormallyPageCmd page_Cmd = (MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), parameter as string, true);
            switch (page_Cmd)
            {
                case MB_NormallyPageCmd.OPEN:
                    // The thread is created only when tPage is still null, so repeated OPENs do
                    // not start another one.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = 0x02;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_NormallyPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Skips the whole row, leaving writeAddr unchanged, when conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 comes from MB_Mode, cast to a byte, and not from mix_buttom.mode as in
                // the other pages here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)NavigationViewModel.Instance.MB_Mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                // Each NormallyColor read builds a new brush from the model. A stored colour of
                // (255, 128, 0) puts 0xFF, 0x80 and 0x00 into bytes 8, 9 and 10.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Keeps the row index in 0..511. Row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
