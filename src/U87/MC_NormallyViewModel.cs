/*
 * Binds the normally mix-circle effect's colour and custom-RGB flag to
 * NavigationViewModel.Instance.mixCircle.normally; this effect has no speed. Opening the page
 * creates the page thread once, sets mre, selects the NORMALLY mode and enables the page. Closing
 * resets mre and disables it. PageThread_Proc writes the mode, flag and colour into the current
 * row of the connected device's send buffer, then advances the row index.
 */
namespace RenraDex.Keyboard.U87 {
	using Helpers;
	using System;
	using System.Windows;
	using System.Windows.Media;
	using static ObfuscatorRuntime.HiddenStrings;
	using static NavigationViewModel;

	public class MC_NormallyViewModel : ViewModelBase {
		#region Singleton
		/// <summary>
		/// Lazy singleton; the setter may swap or clear the instance.
		/// </summary>
		public static MC_NormallyViewModel Instance {
			get {
				if (_instance == null) {
					_instance = new MC_NormallyViewModel();
				}

				return _instance;
			}

			set {
				_instance = value;
			}
		}

		private static MC_NormallyViewModel _instance;
		#endregion

		#region Properties
		/// <summary>
		/// The setter stores the bytes, bumps newTaskID and raises OnPropertyChanged with the name
		/// from Get(20778) only when R, G or B differs. Unlike the Horse, Lazer and Timer colour
		/// setters, it raises a change notification.
		/// </summary>
		public SolidColorBrush NormallyColor {
			get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r, NavigationViewModel.Instance.mixCircle.normally.g, NavigationViewModel.Instance.mixCircle.normally.b));

			set {
				if (NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R || NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G || NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B) {
					NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
					NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
					NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
					newTaskID++;

					OnPropertyChanged(Get(20778));
				}
			}
		}

		public byte IsCustomRGB {
			get => NavigationViewModel.Instance.mixCircle.normally.isCustomRGB;

			// Bumps newTaskID on each assignment, whether the value changed or not.
			set {
				NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
				newTaskID++;                                    }
		}
		#endregion

		public override void LoadedCmd_Execute(object parameter) {
			PageCmd.Execute(Get(16800));
		}

		public override bool PageCmd_CanExecute(object parameter) {
			return true;
		}

		public override void PageCmd_Execute(object parameter) {
			// Throws on a null, non-string or unknown command name; matching ignores case.
			switch ((MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true)) {
				case MC_NormallyPageCmd.OPEN:
					// PageThreadInit runs only while tPage is null; later OPENs just set mre.
					if (tPage == null) {
						PageThreadInit(30);
					}
					mre.Set();
					NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.NORMALLY;
					newTaskID++;
					IsEnabled = true;
					break;
				case MC_NormallyPageCmd.CLOSE:
					mre.Reset();
					IsEnabled = false;
					break;
			}
		}

		public override void PageThread_Proc() {
			// With conn_index at -1, the method returns without touching any buffer.
			if (NavigationViewModel.Instance.conn_index != -1) {
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.MC;
				// Bytes 4 and 5 are not written here, since this mode sends no speed; bytes 8 to
				// 11 carry the flag and colour.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.NORMALLY;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;
				// The modulo keeps writeAddr in 0 to 511: 511 plus one becomes 0.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}
	}
}
