/*
 * Backs the EQ page. Each bound property reads and writes shared settings in
 * NavigationViewModel.Instance: mixButtom.eq for modes and speeds, and eqGainData for gains. When
 * a connection is selected, the property also mirrors the value into that fastConnList entry.
 * Gains keep two rows, picked by spec_speed, so changing the spectrum style swaps the row the page
 * shows and copies it to the connection. The OPEN command starts the inherited page thread, whose
 * PageThread_Proc packs every setting into the next send-buffer row. A test section polls one
 * value on its own thread.
 */
using RenraDex.Helpers;
using System;
using System.Diagnostics;
using System.Threading;

namespace RenraDex.Keyboard.U98
{
    public class MB_EqViewModel : ViewModelBase
    {
        /// <summary>
        /// The setters here never raise notifications themselves. Code that changes values behind a
        /// property calls this with the property name to refresh bindings.
        /// </summary>
        public void Signal(string name) => OnPropertyChanged(name);
        #region 单例
        private static MB_EqViewModel _instance;
        /// <summary>
        /// Created on first get. The setter can replace the instance, and later gets return the
        /// replacement.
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
            set => _instance = value;
        }
        #endregion

        #region 绑定量
        //EQ模式
        public byte EqMode
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.mode;
            }
            set
            {
                // The stored mode and spec_count change only when the mode differs. Mode 2 gives
                // spec_count 18, and every other mode, such as 0, 1 or 3, gives 6. With no
                // connection selected, only the stored mode changes, and spec_count is not
                // revisited until the mode changes again.
                if (NavigationViewModel.Instance.mixButtom.eq.mode != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.mode = value;
                    newTaskID ++ ;
                    //因为涉及到频谱的档数变化，这时候需要提供一个不一致的底层档数的变化，用于底层数据写入
                    if(NavigationViewModel.Instance.conn_index != -1)
                    {
                        if (value == 2)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_count = 18;
                        }
                        else
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_count = 6;
                        }
                    }
                }
            }
        }
        //EQ底图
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
                    NavigationViewModel.Instance.mixButtom.eq.buttomMode = value;
                    newTaskID ++ ;
                }
            }
        }
        //平滑速度
        public UInt16 StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.stream_speed;
            }
            set
            {
                // newTaskID rises only on a real change. The mirror into eq_stream_speed below
                // runs on every set, so assigning the same value still copies it to the
                // connection.
                if (NavigationViewModel.Instance.mixButtom.eq.stream_speed != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.stream_speed = value;
                    newTaskID++;
                }
                if(NavigationViewModel.Instance.conn_index != -1)
                {
                    if(NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = value;
                    }
                }
            }
        }
        //频谱风格
        public UInt16 SpecSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_speed;
            }
            set
            {
                // Order matters. spec_speed is stored first, so each gain getter now reads the new
                // style's row. Assigning each gain to itself then finds no difference in that row,
                // which adds no newTaskID bump, but it copies the row into the connection's
                // main_gain and spec_gain. Example: switching from 1 to 2 copies main_gain[1] and
                // gain[1,0..5] to the device entry. The Signal calls then refresh the bound gain
                // controls.
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_speed = value;
                    MainGain = MainGain;
                    SpecGain1 = SpecGain1;
                    SpecGain2 = SpecGain2;
                    SpecGain3 = SpecGain3;
                    SpecGain4 = SpecGain4;
                    SpecGain5 = SpecGain5;
                    SpecGain6 = SpecGain6;
                    Signal("MainGain");
                    Signal("SpecGain1");
                    Signal("SpecGain2");
                    Signal("SpecGain3");
                    Signal("SpecGain4");
                    Signal("SpecGain5");
                    Signal("SpecGain6");
                    newTaskID++;
                }
                // As with StreamSpeed, eq_spec_style is mirrored on every set, changed or not.
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = value;
                    }
                }
            }
        }
        //主增益
        public sbyte MainGain
        {
            get
            {
                // Row choice for every gain: spec_speed 1 picks row 0, and any other value,
                // including 0 and 2, picks row 1.
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    return NavigationViewModel.Instance.eqGainData.main_gain[0];
                }
                else
                {
                    return NavigationViewModel.Instance.eqGainData.main_gain[1];
                }
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    if (NavigationViewModel.Instance.eqGainData.main_gain[0] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.main_gain[0] = value;
                        newTaskID ++ ;
                    }
                }
                else
                {
                    if (NavigationViewModel.Instance.eqGainData.main_gain[1] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.main_gain[1] = value;
                        newTaskID ++ ;
                    }
                }
                // The connection keeps one main_gain, not one per row. It ends up equal to the
                // value just assigned for the current style.
                if(NavigationViewModel.Instance.conn_index != -1)
                {
                    if(NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain = value;
                    }
                }
            }
        }
        //细节调整
        public sbyte SpecGain1
        {
            // SpecGain1 to SpecGain6 differ only in column: SpecGainN uses gain[row, N-1] and
            // mirrors into spec_gain[N-1].
            get
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    return NavigationViewModel.Instance.eqGainData.gain[0,0];
                }
                else
                {
                    return NavigationViewModel.Instance.eqGainData.gain[1,0];
                }
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[0,0] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[0,0] = value;
                        newTaskID ++ ;
                    }
                }
                else
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[1,0] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[1,0] = value;
                        newTaskID ++ ;
                    }
                }
                if(NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = value;
                    }
                }
            }
        }
        //细节调整
        public sbyte SpecGain2
        {
            get
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    return NavigationViewModel.Instance.eqGainData.gain[0, 1];
                }
                else
                {
                    return NavigationViewModel.Instance.eqGainData.gain[1, 1];
                }
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[0, 1] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[0, 1] = value;
                        newTaskID ++ ;
                    }
                }
                else
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 1] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[1, 1] = value;
                        newTaskID ++ ;
                    }
                }
                if(NavigationViewModel.Instance.conn_index != -1)
                {
                    if(NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = value;
                    }
                }
            }
        }
        //细节调整
        public sbyte SpecGain3
        {
            get
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    return NavigationViewModel.Instance.eqGainData.gain[0, 2];
                }
                else
                {
                    return NavigationViewModel.Instance.eqGainData.gain[1, 2];
                }
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[0, 2] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[0, 2] = value;
                        newTaskID ++ ;
                    }
                }
                else
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 2] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[1, 2] = value;
                        newTaskID ++ ;
                    }
                }
                if(NavigationViewModel.Instance.conn_index != -1)
                {
                    if(NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = value;
                    }
                }
            }
        }
        //细节调整
        public sbyte SpecGain4
        {
            get
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    return NavigationViewModel.Instance.eqGainData.gain[0, 3];
                }
                else
                {
                    return NavigationViewModel.Instance.eqGainData.gain[1, 3];
                }
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[0, 3] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[0, 3] = value;
                        newTaskID ++ ;
                    }
                }
                else
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 3] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[1, 3] = value;
                        newTaskID ++ ;
                    }
                }
                if(NavigationViewModel.Instance.conn_index != -1)
                {
                    if(NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = value;
                    }
                }
            }
        }
        //细节调整
        public sbyte SpecGain5
        {
            get
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    return NavigationViewModel.Instance.eqGainData.gain[0, 4];
                }
                else
                {
                    return NavigationViewModel.Instance.eqGainData.gain[1, 4];
                }
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[0, 4] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[0, 4] = value;
                        newTaskID ++ ;
                    }
                }
                else
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 4] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[1, 4] = value;
                        newTaskID ++ ;
                    }
                }
                if(NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = value;
                    }
                }
            }
        }
        //细节调整
        public sbyte SpecGain6
        {
            get
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    return NavigationViewModel.Instance.eqGainData.gain[0, 5];
                }
                else
                {
                    return NavigationViewModel.Instance.eqGainData.gain[1, 5];
                }
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[0, 5] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[0, 5] = value;
                        newTaskID ++ ;
                    }
                }
                else
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 5] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[1, 5] = value;
                        newTaskID ++ ;
                    }
                }
                if(NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = value;
                    }
                }
            }
        }
        //设备选择框
        public bool IsSoundDeviceAuto
        {
            get
            {
                // The field says manual, so automatic is its inverse.
                return !MixEQ.Instance._is_device_manual;
            }
            set
            {
                // This goes straight to MixEQ.Instance with no notification and no newTaskID bump,
                // and PageThread_Proc does not send it.
                MixEQ.Instance._is_device_manual = !value ;
            }
        }
        #endregion 

        #region 命令
        public override void LoadedCmd_Execute(object parameter)
        {
            // The enum name is passed as a string, the form PageCmd_Execute parses.
            PageCmd.Execute(MB_EqPageCmd.OPEN.ToString());
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Unload only resets mre. IsEnabled stays as it was until CLOSE clears it.
            mre.Reset();
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MB_EqPageCmd member, matched
            // case-insensitively. Other strings make Enum.Parse throw.
            switch ((MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (string)parameter,true))
            {
                // OPEN starts the thread only while tPage is null, sets mre, selects the EQ mode
                // and bumps newTaskID before enabling the page.
                case MB_EqPageCmd.OPEN:
                    if (tPage == null) PageThreadInit(30);///不启动的话访问SendData就来不及
                    mre.Set();
                    // 0x01 is the mode for this page, and the report always carries it in byte 2.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.EQ;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_EqPageCmd.SET_RECORD_DEVICE:
                    try
                    {
                        // Starts the Windows sound applet mmsys.cpl with the argument string ",4".
                        // A failure to start it is caught and shown in a message box instead of
                        // propagating.
                        Process.Start(new ProcessStartInfo("mmsys.cpl", ",4"));
                    }
                    catch
                    {
                        System.Windows.MessageBox.Show("导入EQ失败");
                    }
                    break;
                case MB_EqPageCmd.STYLE_DYANMIC:
                    // Both style commands go through the SpecSpeed setter, so the row swap and
                    // mirroring happen. Re-selecting the current style only re-mirrors
                    // eq_spec_style.
                    SpecSpeed = 1;
                    break;
                case MB_EqPageCmd.STYLE_SLOW:
                    SpecSpeed = 02;
                    break;
                case MB_EqPageCmd.CLOSE:
                    // CLOSE only clears IsEnabled. Here mre is reset by UnloadedCmd_Execute
                    // instead.
                    IsEnabled = false;
                    break;
                case MB_EqPageCmd.EQ_EXT_RESET:
                    EqExt_Reset();
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1. Otherwise the row at writeAddr gets fixed
            // bytes 0 to 2, stream speed in 4 and 5 and spectrum style in 6 and 7, each low byte
            // first. Bytes 8 and 9 take the two modes, 10 the main gain and 11 to 16 the six
            // detail gains. Byte 3 is not written. Example: StreamSpeed 500 (0x01F4) gives byte 4
            // = 0xF4 and byte 5 = 0x01.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                //页面功能设置
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x01;

                //数据
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = EqMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = EqButtomMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((StreamSpeed >> 0x08) & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(SpecSpeed & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)((SpecSpeed >> 0x08) & 0xFF);
                // Signed gains go out as their two's-complement byte, so -3 becomes 0xFD (253) and
                // 5 stays 5. Each getter reads the row picked by the current spec_speed.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)MainGain;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)SpecGain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)SpecGain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)SpecGain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)SpecGain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)SpecGain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)SpecGain6;

                // The row is committed only after every byte is written, and writeAddr wraps to 0
                // after 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        void EqExt_Reset()
        {
            // The reset runs only while a connection is selected. stream_speed is written straight
            // to the stored field, skipping the StreamSpeed setter. The detail gains are zeroed
            // through their setters, so only the current style's row is cleared and the other row
            // keeps its values. MainGain is left as is.
            if(NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.mixButtom.eq.stream_speed = 500;
                SpecGain1 = 0;
                SpecGain2 = 0;
                SpecGain3 = 0;
                SpecGain4 = 0;
                SpecGain5 = 0;
                SpecGain6 = 0;

                // The connection copies are then set explicitly, which covers eq_stream_speed
                // since its setter was bypassed. A single newTaskID bump covers the whole reset,
                // and the Signal calls refresh bindings because no setter notifies.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 500;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = 0;

                newTaskID++;
                Signal("StreamSpeed");
                Signal("SpecGain1");
                Signal("SpecGain2");
                Signal("SpecGain3");
                Signal("SpecGain4");
                Signal("SpecGain5");
                Signal("SpecGain6");
            }
        }

        #endregion

        public MB_EqViewModel()
        {
        }

        #region 测试量
        private string _testValue;
        /// <summary>
        /// Every set stores the string and notifies at once, on whichever thread assigned it.
        /// </summary>
        public string TTTT
        {
            get
            {
                return _testValue;
            }
            set
            {
                _testValue = value;
                Signal("TTTT");
            }
        }

        void TestThreadFunc()
        {
            // The thread runs UpdateTest and is not kept in any field, so nothing here can stop or
            // join it.
            Thread t = new Thread(UpdateTest);
            t.Start();
        }

        void UpdateTest()
        {
            // The loop has no exit. Each pass copies CommonMusic.Instance.TestValue into TTTT,
            // which raises a notification even when the value is unchanged, then sleeps 1 ms.
            while (true)
            {
                TTTT = CommonMusic.Instance.TestValue;
                Thread.Sleep(1);
            }
        }
        #endregion
    }
}
