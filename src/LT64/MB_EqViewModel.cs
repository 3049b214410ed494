/*
 * Drives the equalizer lighting mode of a connected keyboard. Its mode, bottom mode and two speeds
 * live in NavigationViewModel.Instance.mixButtom.eq. Its gains live in eqGainData, which holds two
 * sets chosen by spec_speed: 1 picks the first set and any other value the second. The setters
 * increment newTaskID only when a stored value really changes. While a connection is selected,
 * most setters also copy the value into that connection's own fields. OPEN creates the page thread
 * once, calls Set on mre and switches MB_Mode to EQ, and PageThread_Proc then writes a 17-byte
 * frame into the connection's 512-row send ring.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.LT64
{
    /// <summary>
    /// Kml-显示页面: MB_Mode = 1
    /// </summary>
    public class MB_EqViewModel : ViewModelBase
    {
        #region ---Static---

        private static MB_EqViewModel _Instance = null;
        /// <summary>
        /// Lazily creates the single instance on first read, and the setter can replace it. The new
        /// modifier hides the Instance member of ViewModelBase.
        /// </summary>
        public static new MB_EqViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_EqViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        #endregion

        #region ---Page Thread---
        /// <summary>
        /// 发送数据
        /// 
        ///     Data[0]字节：命令字节 = 0x08
        ///     Data[1]字节：长度 = 5
        ///     Data[2]字节：引擎类型 (mixButtom.mode)
        ///     Data[3]字节：保留
        ///     Data[4]字节：(stream_speed)低字节
        ///     Data[5]字节：(stream_speed)高字节
        ///     Data[6]字节：(spec_speed)低字节
        ///     Data[7]字节：(spec_speed)高字节
        ///     Data[8]字节：EqMode
        ///     Data[9]字节：EqButtomMode
        ///     Data[10]字节：(main_gain)
        ///     Data[11]字节：[Spec:31Hz]
        ///     Data[12]字节：[Spec:63Hz]
        ///     Data[13]字节：[Spec:125Hz]
        ///     Data[14]字节：[Spec:500Hz]
        ///     Data[15]字节：[Spec:2KHz]
        ///     Data[16]字节：[Spec:4KHz]
        /// </summary>
        /// 

        public byte EqMode
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.mode;
            }
            set
            {
                // Only a real change increments newTaskID and updates spec_count; assigning the
                // current mode again does neither.
                if (NavigationViewModel.Instance.mixButtom.eq.mode != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.mode = value;
                    newTaskID++;

                    if (NavigationViewModel.Instance.conn_index != -1)
                    {
                        // Mode 2 sets the connection's spec_count to 14 and any other mode sets it
                        // to 6. With no selected connection, only mixButtom is updated.
                        if (value == 2)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_count = 14;
                        }
                        else
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_count = 6;
                        }
                    }
                }
            }
        }
        public byte EqButtomMode
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.buttomMode;
            }
            set
            {
                // The bottom mode has no connection copy, so it only reaches the device through
                // byte 9 of the frame.
                if (NavigationViewModel.Instance.mixButtom.eq.buttomMode != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.buttomMode = value;
                    newTaskID++;
                }
            }
        }
        public UInt16 StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.stream_speed;
            }
            set
            {
                // The shared value and newTaskID change only on a real change. The block below
                // copies value into eq_stream_speed whenever a connection is selected, so the
                // connection is brought into line even when the shared value already matched.
                if (NavigationViewModel.Instance.mixButtom.eq.stream_speed != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.stream_speed = value;
                    newTaskID++;
                }

                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = value;
                    }
                }
            }
        }
        public UInt16 SpecSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_speed;
            }
            set
            {
                // spec_speed must be stored before the self-assignments because every gain getter
                // reads it. Each self-assignment reads the newly chosen set and, through its
                // setter, copies it into the connection's main_gain and spec_gain. For example,
                // going from 1 to 2 makes MainGain read main_gain[1] and write it to the
                // connection. The gain setters raise no change notification, so this step only
                // syncs the connection copies.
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
                    // These names are raised so anything bound to the style-enable properties
                    // reads them again after the style changes.
                    NotifyPropertyChanged("SaveStyleEnable");
                    NotifyPropertyChanged("NomalStyleEnable");
                    NotifyPropertyChanged("DyanmicStyleEnable");
                    NotifyPropertyChanged("SlowStyleEnable");
                    NotifyPropertyChanged("Custom1StyleEnable");
                    NotifyPropertyChanged("Custom2StyleEnable");
                    NotifyPropertyChanged("Custom3StyleEnable");

                    newTaskID++;
                }

                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    // The style is copied into eq_spec_style whenever a connection is selected,
                    // even if spec_speed did not change.
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = value;
                    }
                }
            }
        }

        public sbyte MainGain
        {
            get
            {
                // Slot 0 of main_gain belongs to spec_speed 1, and slot 1 belongs to every other
                // value, including 0 and 2.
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
                // Only the slot for the current spec_speed is written, so the other set's main
                // gain is untouched. The connection's main_gain receives value whenever a
                // connection is selected, even if the slot already held it.
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    if (NavigationViewModel.Instance.eqGainData.main_gain[0] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.main_gain[0] = value;
                        newTaskID++;
                    }
                }
                else
                {
                    if (NavigationViewModel.Instance.eqGainData.main_gain[1] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.main_gain[1] = value;
                        newTaskID++;
                    }
                }
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain = value;
                    }
                }
            }
        }
        public sbyte SpecGain1
        {
            get
            {
                // Row 0 of gain serves spec_speed 1 and row 1 serves any other value. The column
                // is the band: 0 here, matching spec_gain[0] on the connection and byte 11 of the
                // frame.
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    return NavigationViewModel.Instance.eqGainData.gain[0, 0];
                }
                else
                {
                    return NavigationViewModel.Instance.eqGainData.gain[1, 0];
                }
            }
            set
            {
                // Follows the same pattern as MainGain. Only the active set's cell changes and
                // counts as a change, while the connection copy is always refreshed when a
                // connection is selected.
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed == 1)
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[0, 0] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[0, 0] = value;
                        newTaskID++;
                    }
                }
                else
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 0] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[1, 0] = value;
                        newTaskID++;
                    }
                }

                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = value;
                    }
                }
            }
        }
        /// <summary>
        /// Band 1: column 1 of gain, spec_gain[1] on the connection and byte 12 of the frame, with
        /// the same set choice and copying as SpecGain1.
        /// </summary>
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
                        newTaskID++;
                    }
                }
                else
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 1] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[1, 1] = value;
                        newTaskID++;
                    }
                }

                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = value;
                    }
                }
            }
        }
        /// <summary>
        /// Band 2: column 2 of gain, spec_gain[2] and byte 13 of the frame.
        /// </summary>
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
                        newTaskID++;
                    }
                }
                else
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 2] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[1, 2] = value;
                        newTaskID++;
                    }
                }

                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = value;
                    }
                }
            }
        }
        /// <summary>
        /// Band 3: column 3 of gain, spec_gain[3] and byte 14 of the frame.
        /// </summary>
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
                        newTaskID++;
                    }
                }
                else
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 3] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[1, 3] = value;
                        newTaskID++;
                    }
                }

                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = value;
                    }
                }
            }
        }
        /// <summary>
        /// Band 4: column 4 of gain, spec_gain[4] and byte 15 of the frame.
        /// </summary>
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
                        newTaskID++;
                    }
                }
                else
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 4] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[1, 4] = value;
                        newTaskID++;
                    }
                }


                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = value;
                    }
                }
            }
        }
        /// <summary>
        /// Band 5: column 5 of gain, spec_gain[5] and byte 16 of the frame. This is the last of the
        /// six bands that SpecSpeed and the reset walk through.
        /// </summary>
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
                        newTaskID++;
                    }
                }
                else
                {
                    if (NavigationViewModel.Instance.eqGainData.gain[1, 5] != value)
                    {
                        NavigationViewModel.Instance.eqGainData.gain[1, 5] = value;
                        newTaskID++;
                    }
                }

                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Reads and writes the inverse of MixEQ._is_device_manual, without raising a change notification.
        /// </summary>
        public bool IsSoundDeviceAuto
        {
            get
            {
                return !MixEQ.Instance._is_device_manual;
            }
            set
            {
                MixEQ.Instance._is_device_manual = !value;
            }
        }

        /// <summary>
        /// Loading the page takes the same OPEN branch as an explicit command. "Open" matches OPEN
        /// because the parse ignores case.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            //---Open Mode First---
            PageCmd.Execute("Open");
        }
        /// <summary>
        /// Unloading only calls Reset on mre; IsEnabled keeps its value until a CLOSE command
        /// arrives.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            mre.Reset();
        }
        public override void PageCmd_Execute(
            object parameter
            )
        {
            // Enum.Parse with ignoreCase true accepts any casing. A null or unknown parameter
            // throws, and the exception is not caught here.
            MB_EqPageCmd pageCmd = (MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MB_EqPageCmd.OPEN:
                    {
                        // The page thread is created with argument 30 only while tPage is null, so
                        // later OPENs reuse it and just call Set on mre.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.EQ;
                        // This runs after MB_Mode switches to EQ, so reopening the page increments
                        // newTaskID even when no equalizer value changed.
                        newTaskID++;
                        IsEnabled = true;
                    } break;
                case MB_EqPageCmd.SET_RECORD_DEVICE:
                    {
                        try
                        {
                            // Starts a process with the file name and argument shown. Any
                            // exception from Process.Start, such as the file not being found, is
                            // caught, so the command caller only sees the message box.
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                               ("sdfile", "mmsyss"));
                        }
                        catch
                        {
                            System.Windows.MessageBox.Show("Notfind");
                        }
                    } break;
                case MB_EqPageCmd.STYLE_DYANMIC:
                    {
                        // The style commands go through SpecSpeed, so switching style also swaps
                        // the gain set and copies it to the connection. DYANMIC selects the first
                        // set and SLOW the second.
                        SpecSpeed = 1;
                    } break;
                case MB_EqPageCmd.STYLE_SLOW:
                    {
                        SpecSpeed = 2;
                    } break;
                case MB_EqPageCmd.CLOSE:
                    {
                        // Only IsEnabled is cleared. Unlike the donut page, mre stays set here and
                        // is Reset in UnloadedCmd_Execute.
                        IsEnabled = false;
                    } break;
                case MB_EqPageCmd.EQ_EXT_RESET:
                    {
                        // The reset acts only while a connection is selected; otherwise the
                        // command changes nothing.
                        TT0006_EQ_EXT_RESET();
                    }break;
            }

		}
        public override void PageThread_Proc()
        {
            // With no selected connection (conn_index -1) nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Every frame goes into row writeAddr. Byte 2 carries mixButtom.mode rather than a
                // fixed number, and byte 3 is never written, so it keeps that row's earlier
                // content.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = EqMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = EqButtomMode;
                // Both speeds go out low byte first. StreamSpeed 500 gives data[4] = 244 and
                // data[5] = 1, and SpecSpeed 2 gives data[6] = 2 and data[7] = 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((StreamSpeed) >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(SpecSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)((SpecSpeed) >> 8);
                // Gains are sbyte values read from the currently chosen set. The byte cast keeps
                // their bits, so -3 is written as 253 and 5 as 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(MainGain);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(SpecGain1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(SpecGain2);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(SpecGain3);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(SpecGain4);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(SpecGain5);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(SpecGain6);

                // Advancing and then wrapping keeps writeAddr within 0 to 511; from 511 it becomes
                // 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Sets the stream speed to 500 and all six band gains to 0, then raises the style-enable
        /// notifications. MainGain is not reset, and with no selected connection nothing happens.
        /// </summary>
        private void TT0006_EQ_EXT_RESET()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // This writes the field directly instead of going through StreamSpeed, so the line
                // does not increment newTaskID itself; the increment further down covers it.
                NavigationViewModel.Instance.mixButtom.eq.stream_speed = 500;
                // These setters zero only the gain set chosen by the current spec_speed. The other
                // set keeps its values, so switching style afterwards can bring non-zero gains
                // back.
                SpecGain1 = 0;
                SpecGain2 = 0;
                SpecGain3 = 0;
                SpecGain4 = 0;
                SpecGain5 = 0;
                SpecGain6 = 0;

                // The connection copies are written unconditionally, so they end at 500 and 0
                // whatever the setters above already mirrored.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 500;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = 0;

                // One increment covers the whole reset, in addition to any the gain setters made
                // for cells that were not already 0.
                newTaskID++;
                NotifyPropertyChanged("SaveStyleEnable");
                NotifyPropertyChanged("NomalStyleEnable");
                NotifyPropertyChanged("DyanmicStyleEnable");
                NotifyPropertyChanged("SlowStyleEnable");
                NotifyPropertyChanged("Custom1StyleEnable");
                NotifyPropertyChanged("Custom2StyleEnable");
                NotifyPropertyChanged("Custom3StyleEnable");
            }
		}

        #endregion ------------------------------



        /// <summary>
        /// _TTTT is the backing store for TTTT and is written only through its setter.
        /// </summary>
        private string _TTTT;
        /// <summary>
        /// The setter raises a change notification named "TTTT0005" on every assignment, even when
        /// the value is unchanged.
        /// </summary>
        public string TTTT
        {
            get
            {
                return _TTTT;
            }

            set
            {
                _TTTT = value;
                NotifyPropertyChanged("TTTT0005");
            }
        }
        private void TestGetData()
        {
            // Each call starts another thread running TestGetDataThreadProc. IsBackground is left
            // at its default of false.
            System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(TestGetDataThreadProc));
            thread.Start();
        }
        private void TestGetDataThreadProc()
        {
            // Loops without an exit, copying CommonMusic.Instance.TestValue into TTTT about once
            // per millisecond, so a change notification is raised on every pass.
            while (true)
            {
                TTTT = CommonMusic.Instance.TestValue;
                System.Threading.Thread.Sleep(1);
            }
        }
    }
}
