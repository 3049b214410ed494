/*
 * Backs the EQ lighting page. Most bound properties read and write
 * NavigationViewModel.Instance.mixButtom.eq and increment newTaskID when the value changes. The
 * speed and gain setters also copy the value into matching fields of the selected fastConnList
 * entry whenever that entry differs. PageCmd_Execute handles these commands: opening the page,
 * launching the recording-device panel, picking a spectrum style, closing and resetting.
 * PageThread_Proc writes mode, speeds and gains as one row of the active connection's HID send
 * buffer and advances the ring index modulo 512. The reset path writes the stored fields directly,
 * so it also raises the property notifications itself.
 */
using RenraDex.Helpers;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    public class MB_EqViewModel : ViewModelBase
    { 
        /// <summary>
        /// The Instance getter creates this lazily on first read. Assigning through the setter
        /// replaces it, and assigning null makes the next read create a new one.
        /// </summary>
        private static MB_EqViewModel _instance;
        private string _ttt;

        /// <summary>单例实例
        /// 
        /// </summary>
        public static MB_EqViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_EqViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }

        }
        /// <summary>EQ模式
        /// 
        /// </summary>
        public byte EqMode
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.mode;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.mode != value)
                {
                    // spec_count on the connection is updated only when the mode actually changes
                    // and a connection is selected. Mode 0x02 sets it to 0x12 (18); every other
                    // mode sets it to 6.
                    NavigationViewModel.Instance.mixButtom.eq.mode = value;
                    newTaskID++;
                    if (NavigationViewModel.Instance.conn_index != -1)
                    {
                        if (value == 0x02)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_count = 0x12;
                        }
                        else
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_count = 6;
                        }
                    }
                }
            }
        }

        /// <summary>EQ底部模式
        /// 
        /// </summary>
        public byte EqButtomMode
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.buttomMode;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.buttomMode != value)
                {
                    // Unlike the neighbouring setters, this one touches only the stored bottom
                    // mode and newTaskID; nothing is copied to the connection entry.
                    NavigationViewModel.Instance.mixButtom.eq.buttomMode = value;
                    newTaskID++;
                }
            }
        }

        /// <summary>EQ流动速度
        /// 
        /// </summary>
        public ushort StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.stream_speed;
            }
            set
            {
                // The two checks are independent. The stored value and newTaskID change only on a
                // real change, but the connection's eq_stream_speed is brought in line whenever it
                // differs, even if the stored value already matched.
                if (NavigationViewModel.Instance.mixButtom.eq.stream_speed != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.stream_speed = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed != value)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = value;
                }
            }
        }

        /// <summary>EQ频谱样式
        /// 
        /// </summary>
        public ushort SpecSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_speed;
            }
            set
            {
                // This value is mirrored into the connection's eq_spec_style field, not a field
                // named after speed. The STYLE_DYANMIC and STYLE_SLOW commands set it to 1 and 2
                // through this setter.
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_speed = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style != value)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = value;
                }
            }
        }

        /// <summary>EQ主线 增益
        /// 
        /// </summary>
        public sbyte MainGain
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.main_gain;
            }
            set
            {
                // The same pattern as StreamSpeed: the stored main gain changes only when it
                // differs, and the connection's main_gain is synced separately whenever it
                // differs. A value set while no connection is selected is therefore copied to the
                // connection on a later assignment.
                if (NavigationViewModel.Instance.mixButtom.eq.main_gain != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.main_gain = value;
                    newTaskID++;

                }
                if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain != value)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain = value;
                }
            }
        }

        /// <summary>EQ频谱灵敏度
        /// 
        /// </summary>
        public sbyte SpecGain1
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain1;
            }
            set
            {
                // SpecGain1 to SpecGain6 map in order onto spec_gain[0] to spec_gain[5] of the
                // selected connection. Each setter follows the same two independent checks as
                // StreamSpeed.
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain1 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] != value)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = value;
                }
            }
        }

        /// <summary>EQ频谱灵敏度
        /// 
        /// </summary>
        public sbyte SpecGain2
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain2;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain2 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] != value)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = value;
                }
            }
        }

        /// <summary>EQ频谱灵敏度
        /// 
        /// </summary>
        public sbyte SpecGain3
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain3;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain3 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain3 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] != value)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = value;
                }
            }
        }

        /// <summary>EQ频谱灵敏度
        /// 
        /// </summary>
        public sbyte SpecGain4
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain4;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain4 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain4 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] != value)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = value;
                }
            }
        }

        /// <summary>EQ频谱灵敏度
        /// 
        /// </summary>
        public sbyte SpecGain5
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain5;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain5 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain5 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] != value)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = value;
                }
            }
        }

        /// <summary>EQ频谱灵敏度
        /// 
        /// </summary>
        public sbyte SpecGain6
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain6;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain6 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain6 = value;
                    newTaskID++;
                }
                if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] != value)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = value;
                }
            }
        }
        /// <summary>
        /// The name says auto and the field says manual, so the value is inverted both ways.
        /// </summary>
        public bool IsSoundDeviceAuto
        {
            get
            {
                // Nothing here raises a property notification or increments newTaskID; the value
                // lives only in MixEQ.Instance._is_device_manual.
                return !MixEQ.Instance._is_device_manual;
            }
            set
            {
                MixEQ.Instance._is_device_manual = !value;
            }
        }
        #region Cmd

        public override void LoadedCmd_Execute(object parameter) {
            // Loading the page runs the OPEN branch of PageCmd_Execute.
            base.PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Unloading only resets mre. IsEnabled and MB_Mode are left as they are.
            mre.Reset();
        }

        

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an MB_EqPageCmd member and is matched
            // case-insensitively. An unknown name throws from Enum.Parse, as does a null
            // parameter, and a non-string parameter fails the cast.
            MB_EqPageCmd _update = (MB_EqPageCmd)System.Enum.Parse(typeof(MB_EqPageCmd), (string)parameter, true);
            switch (_update)
            {
                case MB_EqPageCmd.OPEN:
                    // The page thread is initialized only on the first OPEN, while tPage is still
                    // null; later OPENs only set mre, re-apply the EQ mode, increment newTaskID
                    // and enable the page.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.EQ;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MB_EqPageCmd.SET_RECORD_DEVICE:
                    try
                    {
                        // "mmsys.cpl,,1" asks control.exe to open the Windows Sound panel on its
                        // Recording tab. If the process cannot be started, the catch shows a
                        // message box instead of letting the exception escape.
                        Process.Start(new ProcessStartInfo("control.exe", "mmsys.cpl,,1"));
                    }
                    catch
                    {
                        MessageBox.Show("录制设置启动失败");
                    }
                    break;
                case MB_EqPageCmd.STYLE_DYANMIC:
                    // Going through the SpecSpeed setter, not the field, means the connection's
                    // eq_spec_style and newTaskID are updated as well.
                    SpecSpeed = 1;
                    break;
                case MB_EqPageCmd.STYLE_SLOW:
                    SpecSpeed = 2;
                    break;
                case MB_EqPageCmd.CLOSE:
                    // Here CLOSE only clears IsEnabled and leaves mre set; in this class mre is
                    // reset by UnloadedCmd_Execute.
                    IsEnabled = false;
                    break;
                case MB_EqPageCmd.EQ_EXT_RESET:
                    // The reset runs only while a connection is selected; with conn_index at -1
                    // this command has no effect.
                    MB_EqViewModel_ResetCommand(null);
                    break;


            }
        }
        #endregion
        #region
        /// <summary>CMD通讯线程主体代码
        /// 
        /// </summary>
        public override void PageThread_Proc()
        {

            // With no connection selected (conn_index is -1), no row is written and writeAddr does
            // not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 takes mixButtom.mode rather than a fixed number, so the row reflects
                // whatever mode value NavigationViewModel holds when the row is packed.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.EqMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.EqButtomMode;

                // 16-bit values go low byte first. For example, the reset default stream speed 500
                // (0x01F4) gives byte 4 = 0xF4 and byte 5 = 0x01. Spec speed uses bytes 6 and 7
                // the same way.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.StreamSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(this.SpecSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(this.SpecSpeed >> 8);


                // Signed gains are cast to byte as two's complement, so a gain of -3 is sent as
                // 253 and a gain of 5 as 5. Bytes 10 to 16 carry the main gain followed by the six
                // spectrum gains in order.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)this.MainGain;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)this.SpecGain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)this.SpecGain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)this.SpecGain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)this.SpecGain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)this.SpecGain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)this.SpecGain6;


                // The index is advanced after the row is complete, and modulo 512 wraps it from
                // 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion

        #region EQ按键命令
        /// <summary>EQ重置命令
        /// 
        /// </summary>
        /// <param name="parameter"></param>
        private void MB_EqViewModel_ResetCommand(object parameter)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // 0x1F4 is 500. main_gain, mode and buttomMode are not part of this reset and keep
                // their current values.
                NavigationViewModel.Instance.mixButtom.eq.stream_speed = 0x1F4;
                NavigationViewModel.Instance.mixButtom.eq.spec_speed = 0x01;

                NavigationViewModel.Instance.mixButtom.eq.spec_gain1 = 0x00;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain2 = 0x00;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain3 = 0x00;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain4 = 0x00;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain5 = 0x00;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain6 = 0x00;

                // The fields are written directly, not through the property setters. This block
                // copies each default to the connection entry itself, and the newTaskID increment
                // and the notifications below are done by hand for the same reason.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 0x1F4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = 0x01;

                // Copying from the stored fields, which were just zeroed, keeps the six connection
                // gains equal to the stored ones.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = NavigationViewModel.Instance.mixButtom.eq.spec_gain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = NavigationViewModel.Instance.mixButtom.eq.spec_gain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = NavigationViewModel.Instance.mixButtom.eq.spec_gain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = NavigationViewModel.Instance.mixButtom.eq.spec_gain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = NavigationViewModel.Instance.mixButtom.eq.spec_gain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = NavigationViewModel.Instance.mixButtom.eq.spec_gain6;
                newTaskID++;
                // 通知窗口控件刷新数值
                OnPropertyChanged("StreamSpeed");
                // MainGain is not notified because the reset does not change it.
                OnPropertyChanged("SpecSpeed");
                OnPropertyChanged("SpecGain1");
                OnPropertyChanged("SpecGain2");
                OnPropertyChanged("SpecGain3");
                OnPropertyChanged("SpecGain4");
                OnPropertyChanged("SpecGain5");
                OnPropertyChanged("SpecGain6");

            }
        }
        #endregion

        public string TTTT {
            get {
                return _ttt;
            }
            set {
                this._ttt = value;
                base.OnPropertyChanged("TTTT");
            }
        }
        private void StartTestThread() {
            Thread thread = new Thread(new ThreadStart(TestThread_Proc));
            thread.Start();
        }
        private void TestThread_Proc() {
            while (true) {
                TTTT = CommonMusic.Instance.TestValue;
                Thread.Sleep(0x1);
            }
        }
    }
}
