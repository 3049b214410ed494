/*
 * Keeps the steady-colour settings stored in NavigationViewModel.Instance.mixCircle.normally as a
 * bindable colour and custom-RGB flag, and increments newTaskID on changes. Commands arrive as
 * strings and are parsed into MC_NormallyPageCmd. OPEN calls PageThreadInit(30) when no page
 * thread exists, sets mre and sets MC_Mode, while CLOSE resets mre. PageThread_Proc writes the
 * flag and colour into one row of the active connection's 512-row send buffer and advances the
 * write position.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace RenraDex.Keyboard.GAS68
{
    public class MC_NormallyViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created instance. Setting Instance to null makes the next
        /// read construct a new one.
        /// </summary>
        private static MC_NormallyViewModel instance;
        public static MC_NormallyViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_NormallyViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// The getter returns a new SolidColorBrush built from the stored r, g, b bytes on every
        /// read.
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r, NavigationViewModel.Instance.mixCircle.normally.g, NavigationViewModel.Instance.mixCircle.normally.b));
            }
            set
            {
                // Compares only R, G and B, so a brush that differs just in alpha is treated as
                // unchanged. A null brush throws when value.Color is read.
                if ((NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R) ||
                   (NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G) ||
                   (NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;
                    // Raises a change notification only when a channel actually changed. The
                    // property name comes from StringCalcUtil.DecryptString.
                    OnPropertyChanged(StringCalcUtil.DecryptString("X046E335v402s472c464t4a7g4k3N"));
                }
            }
        }
        /// <summary>
        /// The setter increments newTaskID on every assignment, including one that repeats the
        /// stored value.
        /// </summary>
        public Byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.normally.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
                newTaskID++;
            }
        }

        override public void LoadedCmd_Execute(Object parameter)
        {
            // Feeds a command name from StringCalcUtil.DecryptString into PageCmd, so loading
            // takes the same parse path as any other command.
            PageCmd.Execute(StringCalcUtil.DecryptString("T032q625r20606n2i679wi112v23z36G4918875C95J8aa94b77d75B74b0669874Ac74f12i40N"));
        }

        override public bool PageCmd_CanExecute(Object parameter)
        {
            return true;
        }
        override public void PageCmd_Execute(Object parameter)
        {
            // Case-insensitive parse. A non-string parameter throws InvalidCastException, and an
            // unknown name throws from Enum.Parse.
            MC_NormallyPageCmd action = (MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true);
            switch (action)
            {
                case MC_NormallyPageCmd.OPEN:
                    // The page thread is initialised once; reopening the page only sets mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    this.mre.Set();
                    // MC_Mode is shared across the mix-circle pages. It is assigned before
                    // newTaskID is incremented.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_NormallyPageCmd.CLOSE:
                    // Closing leaves MC_Mode and the stored colour in place; only mre and
                    // IsEnabled change.
                    this.mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        override public void PageThread_Proc()
        {
            // Skips the write entirely when conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)0x0b;
                // Byte 3 carries the constant 7 rather than MC_Mode. Bytes 4 and 5 are not written
                // by this page, so they keep the row's earlier contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)7;
                // The custom-RGB flag goes to byte 8 and the colour channels to bytes 9 to 11.
                // Each NormallyColor read builds its own brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;
                // Incrementing and then taking the value modulo 512 keeps writeAddr in 0..511,
                // wrapping from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
