/*
 * Lets a page edit the speed, an RGB colour and a custom-colour flag stored in
 * NavigationViewModel.Instance.mixCircle.apm_reptile. While the page is open, the page thread
 * queues all three into the connected device's send buffer. OPEN creates the page thread on first
 * use, sets mre, sets the shared MC_Mode to 0x09 and bumps newTaskID. CLOSE resets mre and clears
 * IsEnabled. The properties read and write the shared record directly, so changes made elsewhere
 * to apm_reptile show up here and in the next queued row.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64SE
{
    public class MC_ApmReptileViewModel : Helpers.ViewModelBase
    {
        private static MC_ApmReptileViewModel _Instance = null;
        /// <summary>
        /// Built on first read. The setter replaces the shared instance, and setting null makes the
        /// next read build a new one.
        /// </summary>
        public static MC_ApmReptileViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_ApmReptileViewModel();
                return _Instance;
            }
            set { _Instance = value; }
        }

        #region Properties

        public int ApmReptileSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apm_reptile.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 != value)
                {
                    // The int is cast to ushort, so values outside 0 to 65535 wrap: -1 is stored
                    // as 65535.
                    NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (ushort)value;
                    // Only a real change of speed bumps newTaskID.
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush ApmReptileColor {
            get { 
				// Each read builds a new brush from the three stored bytes. Alpha is always 255,
				// because Color.FromRgb sets it so.
				return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r,
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g,
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b));
			}
        
            set {
                // Only R, G and B are compared, so a brush that differs only in alpha or opacity
                // changes nothing. value must not be null, since its Color is read.
                if(NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R||
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G||
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B)
                {					
					NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
					NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
					NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;
					// newTaskID is bumped once per colour change, even when all three channels
					// differ.
					newTaskID++;
				}
			}
		}
		
		public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB;
            }
            set
            {
                // Unlike speed and colour, this setter stores the value and bumps newTaskID even
                // when the value is unchanged.
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion

        #region Method declaration
        public override void LoadedCmd_Execute(object parameter)
        {
            // The OPEN name from PageThreadCmd is parsed into MC_ApmReptilePageCmd, so both enums
            // need a member named OPEN.
            PageCmd.Execute(PageThreadCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored in the parse. An unknown name throws, and a non-string parameter
            // fails the cast.
            MC_ApmReptilePageCmd e = (MC_ApmReptilePageCmd)Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true);
            switch (e)
            {
                case MC_ApmReptilePageCmd.OPEN:
                    // The thread is built only once. Reopening the page reuses it and sets mre
                    // again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = 0x09;
                    newTaskID++;
                    IsEnabled = true; break;

                case MC_ApmReptilePageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false; break;
            }
        }

        #endregion  //Method declaration


        #region Thread declaration
        public override void PageThread_Proc()
        {
            // When conn_index is -1 nothing is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x09;
                // Low byte first: a speed of 300 (0x012C) gives 0x2C in column 4 and 0x01 in
                // column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(ApmReptileSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(ApmReptileSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each colour column reads ApmReptileColor anew, building a new brush from the
                // stored r, g and b each time.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The write position wraps in a 512-row ring: 511 becomes 512, then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion  //Thread declaration
    }
}
