/*
 * Backs the settings page for the apm_reptile entry of NavigationViewModel.Instance.mixCircle:
 * speed, colour and custom-RGB flag are read and written straight through to that shared record,
 * not kept as copies. Opening the page through PageCmd sets up the page machinery once, sets mre,
 * records APM_REPTILE as the shared MC_Mode and bumps newTaskID, the same counter each changing
 * setter bumps. PageThread_Proc packs the current values into the next slot of the connected
 * device's send buffer and advances the slot index round a 512-slot ring.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.MOON65
{

    public class MC_ApmReptileViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily created singleton field; the Instance getter has no locking, and assigning null
        /// through the setter makes the next get build a fresh view model.
        /// </summary>
        private static MC_ApmReptileViewModel instance;
        public static MC_ApmReptileViewModel Instance { get => instance ?? (instance = new MC_ApmReptileViewModel()); set => instance = value; }

        /// <summary>
        /// Speed is stored as UInt16, so an int outside 0..65535 is truncated unless checked
        /// arithmetic is on: 70000 is stored as 4464. The comparison runs before the cast, so such
        /// a value never equals the stored one and every set of it bumps newTaskID.
        /// </summary>
        public int ApmReptileSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.apm_reptile.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public System.Windows.Media.SolidColorBrush ApmReptileColor
        {
            // Builds a new opaque brush from the three stored channels on each read, so changing
            // the returned brush does not touch the stored colour.
            get => new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r, NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b));
            set
            {

                // Only red, green and blue are compared and stored, so the alpha of the incoming
                // colour is dropped; a null brush throws NullReferenceException here.
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R || NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G || NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB;
            set
            {
                // Unlike speed and colour, this setter bumps newTaskID even when the value is
                // unchanged.
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // OPEN is sent as its numeric value in string form; Enum.Parse in PageCmd_Execute
            // accepts digit strings and maps it back to OPEN.
            PageCmd.Execute(((int)mc_apm_reptile_page_cmd.OPEN).ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string, or the cast throws InvalidCastException; an unknown
            // name throws ArgumentException, while a number matching no member parses but hits
            // neither case, so nothing happens.
            switch (Enum.Parse(typeof(mc_apm_reptile_page_cmd), (string)parameter, true))
            {
                case mc_apm_reptile_page_cmd.OPEN:
                    // PageThreadInit runs only while tPage is null, so reopening the page reuses
                    // what the first OPEN set up and only sets mre again.
                    if (tPage is null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();

                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_REPTILE;
                    newTaskID++;

                    IsEnabled = true;
                    break;

                case mc_apm_reptile_page_cmd.CLOSE:
                    // CLOSE resets mre but leaves tPage in place, which is what lets a later OPEN
                    // skip PageThreadInit.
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
                // Writes into row writeAddr of the two-dimensional data array; bytes 2, 6 and 7
                // are not written here and keep whatever that slot held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.APM_REPTILE;
                // Speed goes low byte first across bytes 4 and 5: a speed of 300 (0x012C) writes
                // 0x2C, then 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)ApmReptileSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((ApmReptileSpeed >> 8));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (IsCustomRGB);
                // Bytes 9 to 11 carry red, green and blue in that order, each read through a
                // freshly built brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;


                // Advances the write slot and wraps it, so the write after slot 511 goes to slot
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
