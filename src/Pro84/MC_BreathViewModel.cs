/*
 * Keeps the breath lighting settings (speed, RGB color and a custom-RGB flag) in
 * NavigationViewModel.Instance.mixCircle.breath and writes them as one row into the connected
 * device's send buffer from the base class page thread. The setters bump newTaskID when they store
 * a value. PageCmd "OPEN", which the Loaded command also issues, creates the page thread once,
 * sets mre, switches MC_Mode to BREATH and bumps newTaskID; "CLOSE" resets mre and clears
 * IsEnabled. PageThread_Proc fills the row at writeAddr, then advances writeAddr and wraps it at
 * 512.
 */
using RenraDex.Keyboard.Pro84;
using Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.Pro84
{
    public class MC_BreathViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance: it is created on first read and can be replaced through the
        /// setter.
        /// </summary>
        private static MC_BreathViewModel mc;

        public static MC_BreathViewModel Instance
        {
            get { if (mc == null) mc = new MC_BreathViewModel(); return MC_BreathViewModel.mc; }
            set { MC_BreathViewModel.mc = value; }
        }

        /// <summary>
        /// Speed is stored as ushort, so an int outside 0 to 65535 wraps when stored: 70000 is kept
        /// as 4464. PageThread_Proc later sends it as two bytes.
        /// </summary>
        public int BreathSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.breath.speed1;}
            set 
            { 
                // Only a changed value bumps newTaskID, so setting the same speed again leaves the
                // counter alone.
                if (NavigationViewModel.Instance.mixCircle.breath.speed1!=value)
                {
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// The getter builds a new brush from the stored r, g and b on every read, so its alpha is
        /// always opaque and two reads never return the same object.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r,
                                                         NavigationViewModel.Instance.mixCircle.breath.g, NavigationViewModel.Instance.mixCircle.breath.b));
                }
            set 
            {
                // Only the three color channels are compared and stored, and the alpha of the
                // incoming brush is dropped. A null brush throws NullReferenceException here.
                if (NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = (value.Color.R);
                    NavigationViewModel.Instance.mixCircle.breath.g = (value.Color.G);
                    NavigationViewModel.Instance.mixCircle.breath.b = (value.Color.B);
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Unlike the speed and color setters, this one bumps newTaskID on every assignment, even
        /// when the flag is unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.breath.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// Loading the page goes into the OPEN case below.
        /// </summary>
        public override void LoadedCmd_Execute(Object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so the "Close" sent by MixCircleViewModel matches CLOSE. A
            // parameter that is not a string throws InvalidCastException, and an unknown name
            // throws ArgumentException.
            MC_BreathPageCmd cmd = (MC_BreathPageCmd)Enum.Parse(typeof(MC_BreathPageCmd), (String)parameter, true);

            switch (cmd)
            {
                case MC_BreathPageCmd.OPEN:

                    // The page thread is created only while tPage is null. Later OPENs reuse it
                    // and only set mre again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BREATH;
                    newTaskID++;
                    this.IsEnabled = true;

                    break;
                case MC_BreathPageCmd.CLOSE:
                    // CLOSE resets mre and leaves tPage in place, so a later OPEN skips
                    // PageThreadInit.
                    mre.Reset();

                    this.IsEnabled = false;
                    break;
            }

        }

        /// <summary>
        /// Does nothing while conn_index is -1. Otherwise it fills row writeAddr of the
        /// connection's sendBuf.data as follows: byte 0 = 0x8, byte 1 = 11, byte 3 = 0x03, bytes 4
        /// and 5 = speed (low byte, then high byte), byte 8 = custom-RGB flag, and bytes 9 to 11 =
        /// R, G, B. Bytes 2, 6 and 7 are not written and keep whatever the row held.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 0] = (0x8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 3] = 0x03;
                // The low byte goes first: speed 300 gives byte 4 = 44 and byte 5 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 4] = (byte)(BreathSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each channel read calls the BreathColor getter, which builds a fresh brush from
                // the stored values.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 11] = BreathColor.Color.B;



                // The write index advances only after the row is filled. It then wraps, so 511
                // becomes 512 and then 0, and the buffer rows run from 0 to 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr %= 512;






            }
        }
    }
}
