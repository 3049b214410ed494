/*
 * Exposes the equaliser settings in NavigationViewModel.Instance.mixButtom.eq as bindable
 * properties and mirrors most of them into the active connection's entry in fastConnList. While
 * the page is open, it packs them into that connection's HID send buffer. Each setter first
 * updates the shared mixButtom structure, increasing newTaskID only on a real change. It then
 * copies the value into the connection entry whenever conn_index is not -1. The OPEN command sets
 * up the page thread, sets mre and switches MB_Mode to EQ, and unloading the view resets mre. The
 * reset command restores default speeds and gains in both places and raises change notifications
 * by hand.
 */
using RenraDex.Helpers;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.GAS68
{
    public class MB_EqViewModel : ViewModelBase
    {
        /// <summary>
        /// Forwards a property name to OnPropertyChanged. eq_Reset uses it after writing fields
        /// directly, and so does the TTTT setter.
        /// </summary>
        public void UpdateEqAttr(string name) => OnPropertyChanged(name);
        private static MB_EqViewModel instance = null;
        private string tt;
        //************************ Constructer Functions *************************
        public MB_EqViewModel()
        {
        }
        /// <summary>
        /// Lazily created on first read. The public setter can replace the instance, and setting it
        /// to null makes the next read build a fresh one.
        /// </summary>
        public static MB_EqViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_EqViewModel();
                
                return MB_EqViewModel.instance;
            }
            set
            {
                MB_EqViewModel.instance = value;
            }
        }

        //************************ Properities for bindding *************************
        public byte EqMode
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.mode;
            }
            set
            {
                // Only a changed value increases newTaskID. EqMode and EqButtomMode are not
                // mirrored into the connection entry, unlike the speed and gain properties.
                if (NavigationViewModel.Instance.mixButtom.eq.mode != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.mode = value;
                    newTaskID++;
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
                if (NavigationViewModel.Instance.mixButtom.eq.buttomMode != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.buttomMode = value;
                    newTaskID++;
                }
            }
        }

        public ushort StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.stream_speed;
            }
            set
            {
                // newTaskID follows only the mixButtom copy. The connection entry is checked
                // separately below, so it is brought into line even when mixButtom already held
                // the value.
                if (NavigationViewModel.Instance.mixButtom.eq.stream_speed != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.stream_speed = value;
                    newTaskID++;
                }

                // conn_index -1 means there is no active connection, and then only mixButtom is
                // updated.
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = value;
                    }
                }
            }
        }

        public ushort SpecSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.eq.spec_speed;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_speed != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_speed = value;
                    newTaskID++;
                }

                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    // The spec speed is mirrored into the entry's eq_spec_style field, the same
                    // field eq_Reset sets to 1500.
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
                return NavigationViewModel.Instance.mixButtom.eq.main_gain;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.main_gain != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.main_gain = value;
                    newTaskID++;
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
                return NavigationViewModel.Instance.mixButtom.eq.spec_gain1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.eq.spec_gain1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.eq.spec_gain1 = value;
                    newTaskID++;
                }

                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    // SpecGain1 to SpecGain6 map, in order, to spec_gain[0] to spec_gain[5] of the
                    // connection entry.
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = value;
                    }
                }
            }
        }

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

                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = value;
                    }
                }
            }
        }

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

                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = value;
                    }
                }
            }
        }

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

                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = value;
                    }
                }
            }
        }
        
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

                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = value;
                    }
                }
            }
        }
        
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

                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] != value)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = value;
                    }
                }
            }
        }

        //************************ OVERRIDE Functions from Base Class *************************
        public override void LoadedCmd_Execute(Object parameter)
        {
            // Loading the view goes through the same OPEN path as the command, so the page thread,
            // mre and MB_Mode are set up in one place.
            base.PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(Object parameter)
        {
            // Unloading only resets mre. IsEnabled keeps its value here.
            mre.Reset();
        }

        public override void PageCmd_Execute(Object parameter)
        {
            // The parameter must be a string naming an MB_EqPageCmd member, matched without regard
            // to case. Any other name makes Enum.Parse throw ArgumentException, and a non-string
            // parameter makes the cast throw.
            MB_EqPageCmd cmd = (MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MB_EqPageCmd.OPEN:
                    // PageThreadInit is called only while tPage is null, so later OPENs just set
                    // mre again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();

                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.EQ;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_EqPageCmd.SET_RECORD_DEVICE:
                    try
                    {
                        // Starts the Windows Sound control panel applet mmsys.cpl with the
                        // argument ",1". Any exception from Process.Start is caught and reported
                        // in a message box instead of propagating.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mmsys.cpl", ",1"));
                    }
                    catch
                    {
                        MessageBox.Show("设置音频输入设备失败，请检查音频输入设备情况！");
                    }
                    break;
                case MB_EqPageCmd.CLOSE:
                    // CLOSE only clears IsEnabled. mre is reset by UnloadedCmd_Execute.
                    IsEnabled = false;
                    break;
                case MB_EqPageCmd.EQ_EXT_RESET:
                    {
                        // eq_Reset does nothing when there is no active connection.
                        eq_Reset();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets stream speed 12000, spec speed 1500, first spectrum gain -10 and the other five
        /// gains 0, but only with an active connection. With conn_index -1, neither mixButtom nor
        /// any connection entry changes. MainGain, EqMode and EqButtomMode keep their values either
        /// way.
        /// </summary>
        private void eq_Reset()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fields are written directly, bypassing the setters. For that reason newTaskID is
                // increased once below and change notifications must be raised by hand.
                NavigationViewModel.Instance.mixButtom.eq.stream_speed = 12000;
                NavigationViewModel.Instance.mixButtom.eq.spec_speed = 1500;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain1 = -10;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain2 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain3 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain4 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain5 = 0;
                NavigationViewModel.Instance.mixButtom.eq.spec_gain6 = 0;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 12000;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = 1500;
                // Gains are copied from mixButtom after it has been reset, so both copies hold the
                // same defaults.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = NavigationViewModel.Instance.mixButtom.eq.spec_gain1;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = NavigationViewModel.Instance.mixButtom.eq.spec_gain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = NavigationViewModel.Instance.mixButtom.eq.spec_gain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = NavigationViewModel.Instance.mixButtom.eq.spec_gain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = NavigationViewModel.Instance.mixButtom.eq.spec_gain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = NavigationViewModel.Instance.mixButtom.eq.spec_gain6;

                newTaskID++;

                // Without these notifications, bound controls would keep showing the old values,
                // since no setter ran.
                UpdateEqAttr("StreamSpeed");
                UpdateEqAttr("SpecSpeed");
                UpdateEqAttr("SpecGain1");
                UpdateEqAttr("SpecGain2");
                UpdateEqAttr("SpecGain3");
                UpdateEqAttr("SpecGain4");
                UpdateEqAttr("SpecGain5");
                UpdateEqAttr("SpecGain6");
            }
        }

        public string TTTT
        {
            get { return tt; }
            // Raises a change notification on every set, even when the value is the same.
            set { tt = value; UpdateEqAttr("TTTT"); }
        }

        public override void PageThread_Proc()
        {
            // Does nothing while conn_index is -1. Otherwise it fills the row of sendBuf.data at
            // writeAddr and then advances writeAddr.
            if (NavigationViewModel.Instance.conn_index != -1)//conn object is right.
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Index 2 carries the current mixButtom.mode rather than a fixed value.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;

                // Indices are written out of order, but they all go into the same row, so only the
                // final contents matter.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = EqMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = EqButtomMode;

                // Both 16-bit speeds are sent low byte first. 12000 (0x2EE0) gives 224 at index 3
                // and 46 at index 4. 1500 (0x05DC) gives 220 at index 5 and 5 at index 6.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)SpecSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(SpecSpeed >> 8);

                // Signed gains are cast to byte, keeping their two's-complement bits: -10 is sent
                // as 246, and 5 stays 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)MainGain;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)SpecGain1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)SpecGain2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)SpecGain3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)SpecGain4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)SpecGain5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)SpecGain6;

                // Advancing writeAddr after the row is filled turns the buffer into a ring of 512
                // rows: 511 becomes 512, and the modulo wraps it to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
