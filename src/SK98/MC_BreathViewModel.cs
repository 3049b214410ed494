/*
 * Backs the breath lighting page. BreathSpeed, BreathColor and IsCustomRGB read and write the
 * breath settings in NavigationViewModel.Instance.mixCircle.breath, and changed values increment
 * newTaskID. PageCmd_Execute handles OPEN and CLOSE: OPEN calls PageThreadInit once, sets mre,
 * switches MC_Mode to BREATH and enables the page. PageThread_Proc packs the current speed,
 * custom-RGB flag and colour into the next row of the active connection's 512-row send buffer,
 * then advances the write position.
 */
namespace RenraDex.Keyboard.SK98
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using Helpers;
    public class MC_BreathViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; it stays null until the first get and can be replaced
        /// through the setter.
        /// </summary>
        static MC_BreathViewModel instance;
        public static MC_BreathViewModel Instance
        {
            get
            {
                // Creates the shared instance on the first read; later reads return that same
                // object until the setter replaces it.
                if (instance == null)
                {
                    instance = new MC_BreathViewModel();
                }
                return instance;
            }
            set => instance = value;
        }

        public int BreathSpeed
        {
            set
            {
                // The comparison happens before the cast, so only a differing value is stored and
                // counted. The UInt16 cast keeps the low 16 bits, so 70000 is stored as 4464 and
                // -1 as 65535.
                if (NavigationViewModel.Instance.mixCircle.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = (System.UInt16)value;
                    newTaskID++;
                }
            }
            get => NavigationViewModel.Instance.mixCircle.breath.speed1;
        }
        public SolidColorBrush BreathColor
        {
            set
            {
                // Only red, green and blue are compared and stored. The brush's alpha is dropped,
                // and the getter always rebuilds an opaque colour with FromRgb.
                if ((NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R) ||
                    (NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G) ||
                    (NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    newTaskID++;
                }
            }
            get
            {
                // Each read builds a new brush from the stored bytes rather than returning a
                // shared object.
                return new SolidColorBrush(Color.FromRgb(
                    NavigationViewModel.Instance.mixCircle.breath.r,
                    NavigationViewModel.Instance.mixCircle.breath.g,
                    NavigationViewModel.Instance.mixCircle.breath.b
                ));
            }
        }
        public byte IsCustomRGB
        {
            set
            {
                // Unlike the speed and colour setters, this stores the value and increments
                // newTaskID even when the value is unchanged.
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;
                newTaskID++;
            }
            get => NavigationViewModel.Instance.mixCircle.breath.isCustomRGB;
        }
        public override void LoadedCmd_Execute(
            object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(
            object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(
            object parameter)
        {
            // Parsing ignores case, so the "Close" sent by MixCircleViewModel matches CLOSE. A
            // name that matches no member makes Enum.Parse throw ArgumentException.
            MC_BreathPageCmd tParameter = (MC_BreathPageCmd)Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true);
            switch (tParameter)
            {
            case MC_BreathPageCmd.OPEN:
                // Because PageThreadInit is gated on tPage being null, reopening the page skips it
                // and only sets mre again.
                if (tPage == null)
                {
                    PageThreadInit(30);
                }
                mre.Set();
                NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BREATH;
                newTaskID++;
                IsEnabled = true;
                break;

            case MC_BreathPageCmd.CLOSE:
                mre.Reset();
                IsEnabled = false;
                break;
            }
        }
        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08; // report_id
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B; // 命令代码
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)3;
                // The speed goes out little-endian across bytes 4 and 5. For example, 300 (0x012C)
                // puts 0x2C here and 0x01 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((
                        BreathSpeed
                    ));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((
                        BreathSpeed >> 8
                    ));
                // Bytes 2, 6 and 7 are not written here, so they keep whatever that row already
                // held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;
                // Advances to the next row and wraps at 512: 511 becomes 512 and then 0, so the
                // rows are reused as a ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
