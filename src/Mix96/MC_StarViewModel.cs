/*
 * Holds the speed for one lighting mode and streams it to the connected keyboard while its page is
 * open. StarSpeed has no backing field here. It reads and writes speed1 on the shared
 * NavigationViewModel.Instance.mixCircle.star settings. OPEN creates the page thread on first use,
 * sets mre, switches MC_Mode to STAR and bumps newTaskID. CLOSE only resets mre. PageThread_Proc
 * writes one record per call into the send buffer of the current connection, carrying the speed as
 * two bytes.
 */
using Helpers;
using System;
using System.Threading;

namespace RenraDex.Keyboard.Mix96
{
    // 流星模式接口封装
    public class MC_StarViewModel : ViewModelBase
    {
        #region --- Field ---
        #endregion

        #region --- Instance ---
        /// <summary>
        /// Created lazily on the first read of Instance. The public setter lets other code replace
        /// the instance, and setting it to null makes the next read build a fresh one.
        /// </summary>
        private static MC_StarViewModel _Instance = null;
        public static MC_StarViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_StarViewModel();
                return _Instance;
            }
            set { _Instance = value; }
        }
        #endregion

        #region --- Function ---
        #endregion

        #region --- Property ---
        // 流星速度
        public int StarSpeed
        {
            // speed1 is a UInt16, so the getter always returns a value from 0 to 65535.
            get { return (int)NavigationViewModel.Instance.mixCircle.star.speed1; }
            set
            {
                // Only a real change is written back and bumps newTaskID. Assigning the current
                // value does nothing.
                if (NavigationViewModel.Instance.mixCircle.star.speed1 != value)
                {
                    // The cast keeps the low 16 bits in an unchecked context: 70000 is stored as
                    // 4464, and -1 becomes 65535.
                    NavigationViewModel.Instance.mixCircle.star.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        #endregion

        #region --- Command Response ---
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page runs PageCmd with a command string looked up from resources, so the
            // load goes through PageCmd_Execute like any other command.
            PageCmd.Execute(AppResource.GetString("Auto_Mark_.cs_readme.txt_13329"));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // parameter must be a string naming an MC_StarPageCmd member, matched
            // case-insensitively. A non-string throws InvalidCastException, and an unknown name
            // makes Enum.Parse throw.
            MC_StarPageCmd cmd = (MC_StarPageCmd)Enum.Parse(typeof(MC_StarPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_StarPageCmd.OPEN:
                    #region --- PageThread Init ---
                    // tPage stays set after CLOSE, so reopening skips PageThreadInit and only sets
                    // mre again.
                    if (tPage == null)
                        PageThreadInit(30);
                    #endregion
                    #region --- Start PageThread ---
                    mre.Set();
                    #endregion
                    #region --- APM_MC Mode Change && Cmd Add ---
                    // The mode switch and the newTaskID bump happen on every OPEN, even when the
                    // speed has not changed.
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.STAR;
                    newTaskID++;
                    #endregion
                    IsEnabled = true;

                    break;

                case MC_StarPageCmd.CLOSE:
                    #region --- Stop PageThread ---
                    mre.Reset();
                    #endregion
                    IsEnabled = false;

                    break;

                default:
                    break;
            }

        }
        #endregion

        #region --- Page Thread ---
        /// <summary>
        /// Does nothing while conn_index is -1. Otherwise it fills bytes 0, 1, 3, 4 and 5 of the
        /// row at writeAddr, then advances writeAddr. Byte 2 of the row is not written here.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08; // 读写灯光
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11; // 写数据
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x06; // 切换模式
                // The speed goes out little-endian. For StarSpeed 300 (0x012C), byte 4 is 0x2C
                // (44) and byte 5 is 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StarSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Keeps writeAddr within 0..511 so the rows are reused as a ring: after row 511,
                // the next record goes to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
