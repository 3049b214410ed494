/*
 * Lets the normally-lit page edit a colour and a custom-RGB flag held in
 * NavigationViewModel.Instance.mixButtom.normally, and queues them for the connected device. The
 * setters write that shared state directly and bump newTaskID. Unlike the other effect pages here,
 * the colour setter has no IsEnabled guard and raises a property-changed notification. OPEN starts
 * the page thread once and selects NORMALLY as MB_Mode. PageThread_Proc copies MB_Mode, the flag
 * and the colour into the send-buffer row at writeAddr.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.Keyboard.M96F
{
    public class MB_NormallyViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Created lazily on the first read with no locking; setting Instance to null forces a new
        /// instance on the next read.
        /// </summary>
        private static MB_NormallyViewModel instance;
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
            set
            {
                // Colour writes are accepted whether the page is open or closed. Alpha is never
                // compared, so a brush that differs only in alpha is ignored.
                if(NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                    newTaskID++;    //通知线程更新数据
                    // The notification fires only when a channel really changed, and it uses a
                    // stored property name.
                    OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(20778));
                }
            }
            get
            {
                // Every read returns a new opaque brush built from the three stored bytes.
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(
                                NavigationViewModel.Instance.mixButtom.normally.r,
                                NavigationViewModel.Instance.mixButtom.normally.g,
                                NavigationViewModel.Instance.mixButtom.normally.b));
            }
        }
        public byte IsCustomRGB
        {
            set
            {
                // There is no equality check, so writing the same flag again still bumps
                // newTaskID.
                NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
                newTaskID++;    //通知线程更新数据
            }
            get
            {
                return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The match ignores case. A non-string parameter throws on the cast, and a null or
            // unknown name throws from Enum.Parse. Parsed values other than OPEN and CLOSE do
            // nothing.
            switch ((MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), ((string)parameter), true))
            {
                case MB_NormallyPageCmd.OPEN:
                    // The thread is only built once; CLOSE keeps tPage, so reopening skips this.
                    if (tPage == null)
                    {
                        PageThreadInit(30);//30ms运行一次页面线程
                    }
                    mre.Set();

                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
                    newTaskID++;    //通知线程更新数据
                    IsEnabled = true;
                    break;
                case MB_NormallyPageCmd.CLOSE:
                    // CLOSE leaves MB_Mode and the stored colour untouched.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // Records are queued only while a device is connected; -1 means none.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 takes MB_Mode as it is when the thread runs, which OPEN set to NORMALLY
                // unless it changed since. The int is cut to its low 8 bits, so 256 would be sent
                // as 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)NavigationViewModel.Instance.MB_Mode;
                // No speed is sent; bytes 3 to 7 of the row are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;
                // writeAddr runs 0 to 511 and then wraps: from 511 it goes to 512, and the modulo
                // brings it back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
