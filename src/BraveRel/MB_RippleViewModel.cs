/*
 * Runs the ripple lighting page. OPEN starts the page thread once, sets mre, sets MB_Mode to 0x08,
 * bumps newTaskID and enables the page. CLOSE resets mre. While a connection is selected,
 * PageThread_Proc queues a three-byte row holding the fixed header and mix_buttom.mode in the
 * device's wrapping send buffer. The page has no editable setting of its own.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.BraveRel
{
    public class MB_RippleViewModel : ViewModelBase
    {
        static MB_RippleViewModel instance;
        /// <summary>
        /// Lazily created on first read. Assigning null makes the next read create a new instance.
        /// </summary>
        public static MB_RippleViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_RippleViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Read-only, and always 1. It does not touch the shared model.
        /// </summary>
        public int RippleSpeed
        {
            get
            {
                return 1;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Hands PageCmd the encoded load string shared by all of these page view models.
            PageCmd.Execute(StringEncrytor.Encrypting((char)16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an enum member, in any case. Otherwise
            // Enum.Parse throws.
            MB_RipplePageCmd page_Cmd = (MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), parameter as string, true);
            switch (page_Cmd)
            {
                case MB_RipplePageCmd.OPEN:
                    // Only the first OPEN creates the page thread. After that, OPEN only sets mre.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = 0x08;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_RipplePageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no row is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Only bytes 0 to 2 are filled. No speed is sent for this page.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mix_buttom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Wraps the row index at 512, so 511 is followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
