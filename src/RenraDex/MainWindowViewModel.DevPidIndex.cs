using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using ObfuscatorRuntime;
using Color = System.Windows.Media.Color;

namespace RenraDex
{
	public partial class MainWindowViewModel : Helpers.ViewModelBase
	{
		/// <summary>
		/// Values start at -2 for GD_SYNC and -1 for NO_DEVICE, and the named models count up from
		/// 0 in declaration order. Inserting a member shifts every later value, so any stored or
		/// array-indexed use of these numbers must move with it.
		/// </summary>
		public enum DEV_PID_INDEX
		{
			/// <summary>
			/// Negative members sit outside the model range, so code that uses a value as an array
			/// index has to rule them out first.
			/// </summary>
			GD_SYNC = -2,
			NO_DEVICE = -1,
			/// <summary>
			/// Models mostly come in groups of wired, _IAP, _BLE and _BLE_WIN7, but some groups
			/// lack members or add _PIC or _G24, so no fixed stride maps a model to its variants.
			/// </summary>
			GK104P = 0,
			GK104P_IAP,
			S64,
			S64_IAP,
			S64_BLE,
			S64_BLE_WIN7,
			S64_BLE_TEST,
			Pro64,
			Pro64_IAP,
			Pro64_BLE,
			Pro64_BLE_WIN7,
			SK98,
			SK98_IAP,
			SK98_BLE,
			SK98_BLE_WIN7,
			SK87,
			SK87_IAP,
			SK87_BLE,
			SK87_BLE_WIN7,
			WIRE1,
			WIRE1_IAP,
			Pro21,
			Pro21_IAP,
			Pro21_BLE,
			Pro21_BLE_WIN7,
			Pro96,
			Pro96_IAP,
			Pro96_BLE,
			Pro96_BLE_WIN7,
			Pro17,
			Pro17_IAP,
			Pro17_BLE,
			Pro17_BLE_WIN7,
			SK61,
			SK61_IAP,
			SK61_BLE,
			SK61_BLE_WIN7,
			Mon65,
			Mon65_IAP,
			Mon65_BLE,
			Mon65_BLE_WIN7,
			Pro84,
			Pro84_IAP,
			Pro84_BLE,
			Pro84_BLE_WIN7,
			SK108,
			SK108_IAP,
			SK108_BLE,
			SK108_BLE_WIN7,
			IFD68,
			IFD68_IAP,
			IFD68_BLE,
			IFD68_BLE_WIN7,
			GD64SE,
			GD64SE_IAP,
			IFDNL68,
			IFDNL68_IAP,
			IFDNL68_BLE,
			IFDNL68_BLE_WIN7,
			Mix64,
			Mix64_IAP,
			Mix64_BLE,
			Mix64_BLE_WIN7,
			GD64S,
			GD64S_IAP,
			GD64S_BLE,
			GD64S_BLE_WIN7,
			FENVAVO_PRO_Mix64,
			FENVAVO_PRO_ONLY,
			FENVAVO_PRO_IAP,
			FENVAVO_MINI_ONLY,
			Pro96MAX,
			Pro96MAX_IAP,
			Pro96MAX_BLE,
			Pro96MAX_BLE_WIN7,
			SK87MAX,
			SK87MAX_IAP,
			SK87MAX_BLE,
			SK87MAX_BLE_WIN7,
			X94,
			X94_IAP,
			X94_BLE,
			X94_BLE_WIN7,
			FENVAVO_PRO_X94,
			SK98MAX,
			SK98MAX_IAP,
			SK98MAX_BLE,
			SK98MAX_BLE_WIN7,
			FENVAVO_MINI_V2,
			SK68,
			SK68_IAP,
			SK68_BLE,
			SK68_BLE_WIN7,
			FENVAVO_PRO_SK68,
			FENVAVO_PRO_SK87,
			FENVAVO_PRO_SK98,
			FENVAVO_PRO_96MAX,
			Mix96,
			Mix96_IAP,
			Mix96_BLE,
			Mix96_BLE_WIN7,
			FENVAVO_PRO_Mix96,
			FENVAVO_PRO_ONLY_V2,
			Pro84_2,
			Pro84_2_IAP,
			MixSe64,
			MixSe64_IAP,
			MixSe64_BLE,
			MixSe64_BLE_WIN7,
			FENVAVO_PRO_MixSe64,
			SK87MAX_2,
			SK87MAX_2_IAP,
			BraveRel,
			BraveRel_IAP,
			SK108MAX,
			SK108MAX_IAP,
			GAS68,
			GAS68_IAP,
			GAS68_BLE,
			GAS68_BLE_WIN7,
			MIX64_562,
			MIX64_562_IAP,
			M64F,
			M64F_IAP,
			M64F_BLE,
			M64F_BLE_WIN7,
			FENVAVO_PRO_M64F,
			BraveRel_Max_ONLY,
			BraveRel_Max_Mix96,
			Mix96_G24,
			BraveRel_Max_IAP,
			BraveRel_Max_M64F,
			M64F_G24,
			BraveRel_Max_Mix64,
			Mix64_G24,
			BraveRel_Max_GD96,
			GD96_G24,
			BraveRel_Max_MixSe64,
			MixSe64_G24,
			M96F,
			M96F_IAP,
			M96F_BLE,
			M96F_BLE_WIN7,
			BraveRel_Max_M96F,
			M96F_G24,
			M75F,
			M75F_IAP,
			M75F_BLE,
			M75F_BLE_WIN7,
			BraveRel_Max_M75F,
			M75F_G24,
			LT64,
			LT64_IAP,
			LT64_BLE,
			LT64_BLE_WIN7,
			BraveRel_Max_LT64,
			LT64_G24,
			LT67,
			LT67_IAP,
			LT67_BLE,
			LT67_BLE_WIN7,
			BraveRel_Max_LT67,
			LT67_G24,
			XKL68,
			XKL68_IAP,
			XKL68_BLE,
			XKL68_BLE_WIN7,
			SK75,
			SK75_IAP,
			SK75_BLE,
			SK75_BLE_WIN7,
			BraveRel_Max_SK75,
			SK75_G24,
			U87,
			U87_IAP,
			U87_BLE,
			U87_BLE_WIN7,
			BraveRel_Max_U87,
			U87_G24,
			U98,
			U98_IAP,
			U98_BLE,
			U98_BLE_WIN7,
			BraveRel_Max_U98,
			U98_G24,
			MC65,
			MC65_PIC,
			MC65_IAP,
			MC65_BLE,
			MC65_BLE_WIN7,
			M96FV2,
			M96FV2_IAP,
			ID68,
			ID68_IAP,
			ID68_BLE,
			ID68_BLE_WIN7,
			BraveRel_Max_ID68,
			ID68_G24,
			BG64M,
			BG64M_IAP,
			BG64M_BLE,
			BG64M_BLE_WIN7,
			BraveRel_Max_BG64M,
			BG64M_G24,
			MOON65,
			MOON65_PIC,
			MOON65_IAP,
			MOON65_BLE,
			MOON65_BLE_WIN7,
			BraveRel_Max_MOON65,
			MOON65_G24,
			YU65,
			YU65_IAP,
			YU65_BLE,
			YU65_BLE_WIN7
		}

		private sealed partial class DeviceAdder
		{
			internal void AddDevice()
			{
                // Columns are fixed at three: index / 3 picks the row and index % 3 the column, so
                // index 7 lands in row 2, column 1. The same index also selects the entry from
                // devicePaths, which must therefore hold at least index + 1 items.
                DevData devData = new DevData(this.name, System.Windows.Media.Brushes.DarkViolet, new System.Windows.Media.Imaging.BitmapImage(new System.Uri(HiddenStrings.Get(12410), System.UriKind.Relative)), this.tile.index / 3, this.tile.index % 3, this.tile.scan.viewModel.devicePaths[this.tile.index], true);
				// DevOpen is attached before the item joins the list, so a property change raised
				// from the list's own handlers already reaches it.
				devData.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.tile.scan.viewModel.DevOpen);
				this.tile.scan.devDataList.Add(devData);
			}
		}

#if false // the scan adds its tiles through DeviceAdder; these twelve copies of it served call sites that are lost
		/// <summary>
		/// Captures a device name and the shared scope so AddDevice can be queued and run later.
		/// The tile, image and grid slot all come from the scope's current index, read at call time
		/// rather than at capture.
		/// </summary>
		private sealed class DeviceAdder2
		{
			public string name;
			public MainWindowViewModel.TileScope scope;

			public DeviceAdder2()
			{
			}

			internal void AddDevice()
			{
                // Same layout rule as every adder: with a scope index of 4 the tile goes to row 1,
                // column 1, and the index also reads devicePaths, so that array must reach it.
                DevData devData = new DevData(this.name, System.Windows.Media.Brushes.DarkViolet, new System.Windows.Media.Imaging.BitmapImage(new System.Uri(HiddenStrings.Get(12410), System.UriKind.Relative)), this.scope.index / 3, this.scope.index % 3, this.scope.scan.viewModel.devicePaths[this.scope.index], true);
				devData.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.scope.scan.viewModel.DevOpen);
				this.scope.scan.devDataList.Add(devData);
			}
		}

		/// <summary>
		/// Same shape as the other adders; only the captured name and scope differ between
		/// instances.
		/// </summary>
		private sealed class DeviceAdder3
		{
			public string name;
			public MainWindowViewModel.TileScope scope;

			public DeviceAdder3()
			{
			}

			internal void AddDevice()
			{
                DevData devData = new DevData(this.name, System.Windows.Media.Brushes.DarkViolet, new System.Windows.Media.Imaging.BitmapImage(new System.Uri(HiddenStrings.Get(12410), System.UriKind.Relative)), this.scope.index / 3, this.scope.index % 3, this.scope.scan.viewModel.devicePaths[this.scope.index], true);
				devData.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.scope.scan.viewModel.DevOpen);
				this.scope.scan.devDataList.Add(devData);
			}
		}

		private sealed class DeviceAdder4
		{
			public string name;
			public MainWindowViewModel.TileScope scope;

			public DeviceAdder4()
			{
			}

			internal void AddDevice()
			{
                DevData devData = new DevData(this.name, System.Windows.Media.Brushes.DarkViolet, new System.Windows.Media.Imaging.BitmapImage(new System.Uri(HiddenStrings.Get(12410), System.UriKind.Relative)), this.scope.index / 3, this.scope.index % 3, this.scope.scan.viewModel.devicePaths[this.scope.index], true);
				devData.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.scope.scan.viewModel.DevOpen);
				this.scope.scan.devDataList.Add(devData);
			}
		}

		private sealed class DeviceAdder5
		{
			public string name;
			public MainWindowViewModel.TileScope scope;

			public DeviceAdder5()
			{
			}

			internal void AddDevice()
			{
                DevData devData = new DevData(this.name, System.Windows.Media.Brushes.DarkViolet, new System.Windows.Media.Imaging.BitmapImage(new System.Uri(HiddenStrings.Get(12410), System.UriKind.Relative)), this.scope.index / 3, this.scope.index % 3, this.scope.scan.viewModel.devicePaths[this.scope.index], true);
				devData.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.scope.scan.viewModel.DevOpen);
				this.scope.scan.devDataList.Add(devData);
			}
		}

		private sealed class DeviceAdder6
		{
			public string name;
			public MainWindowViewModel.TileScope scope;

			public DeviceAdder6()
			{
			}

			internal void AddDevice()
			{
                DevData devData = new DevData(this.name, System.Windows.Media.Brushes.DarkViolet, new System.Windows.Media.Imaging.BitmapImage(new System.Uri(HiddenStrings.Get(12410), System.UriKind.Relative)), this.scope.index / 3, this.scope.index % 3, this.scope.scan.viewModel.devicePaths[this.scope.index], true);
				devData.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.scope.scan.viewModel.DevOpen);
				this.scope.scan.devDataList.Add(devData);
			}
		}

		private sealed class DeviceAdder7
		{
			public string name;
			public MainWindowViewModel.TileScope scope;

			public DeviceAdder7()
			{
			}

			internal void AddDevice()
			{
                DevData devData = new DevData(this.name, System.Windows.Media.Brushes.DarkViolet, new System.Windows.Media.Imaging.BitmapImage(new System.Uri(HiddenStrings.Get(12410), System.UriKind.Relative)), this.scope.index / 3, this.scope.index % 3, this.scope.scan.viewModel.devicePaths[this.scope.index], true);
				devData.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.scope.scan.viewModel.DevOpen);
				this.scope.scan.devDataList.Add(devData);
			}
		}

		private sealed class DeviceAdder8
		{
			public string name;
			public MainWindowViewModel.TileScope scope;

			public DeviceAdder8()
			{
			}

			internal void AddDevice()
			{
                DevData devData = new DevData(this.name, System.Windows.Media.Brushes.DarkViolet, new System.Windows.Media.Imaging.BitmapImage(new System.Uri(HiddenStrings.Get(12410), System.UriKind.Relative)), this.scope.index / 3, this.scope.index % 3, this.scope.scan.viewModel.devicePaths[this.scope.index], true);
				devData.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.scope.scan.viewModel.DevOpen);
				this.scope.scan.devDataList.Add(devData);
			}
		}

		private sealed class DeviceAdder9
		{
			public string name;
			public MainWindowViewModel.TileScope scope;

			public DeviceAdder9()
			{
			}

			internal void AddDevice()
			{
                DevData devData = new DevData(this.name, System.Windows.Media.Brushes.DarkViolet, new System.Windows.Media.Imaging.BitmapImage(new System.Uri(HiddenStrings.Get(12410), System.UriKind.Relative)), this.scope.index / 3, this.scope.index % 3, this.scope.scan.viewModel.devicePaths[this.scope.index], true);
				devData.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.scope.scan.viewModel.DevOpen);
				this.scope.scan.devDataList.Add(devData);
			}
		}

		private sealed class DeviceAdder10
		{
			public string name;
			public MainWindowViewModel.TileScope scope;

			public DeviceAdder10()
			{
			}

			internal void AddDevice()
			{
                DevData devData = new DevData(this.name, System.Windows.Media.Brushes.DarkViolet, new System.Windows.Media.Imaging.BitmapImage(new System.Uri(HiddenStrings.Get(12410), System.UriKind.Relative)), this.scope.index / 3, this.scope.index % 3, this.scope.scan.viewModel.devicePaths[this.scope.index], true);
				devData.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.scope.scan.viewModel.DevOpen);
				this.scope.scan.devDataList.Add(devData);
			}
		}

		private sealed class DeviceAdder11
		{
			public string name;
			public MainWindowViewModel.TileScope scope;

			public DeviceAdder11()
			{
			}

			internal void AddDevice()
			{
                DevData devData = new DevData(this.name, System.Windows.Media.Brushes.DarkViolet, new System.Windows.Media.Imaging.BitmapImage(new System.Uri(HiddenStrings.Get(12410), System.UriKind.Relative)), this.scope.index / 3, this.scope.index % 3, this.scope.scan.viewModel.devicePaths[this.scope.index], true);
				devData.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.scope.scan.viewModel.DevOpen);
				this.scope.scan.devDataList.Add(devData);
			}
		}

		private sealed class DeviceAdder12
		{
			public string name;
			public MainWindowViewModel.TileScope scope;

			public DeviceAdder12()
			{
			}

			internal void AddDevice()
			{
                DevData devData = new DevData(this.name, System.Windows.Media.Brushes.DarkViolet, new System.Windows.Media.Imaging.BitmapImage(new System.Uri(HiddenStrings.Get(12410), System.UriKind.Relative)), this.scope.index / 3, this.scope.index % 3, this.scope.scan.viewModel.devicePaths[this.scope.index], true);
				devData.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.scope.scan.viewModel.DevOpen);
				this.scope.scan.devDataList.Add(devData);
			}
		}

		private sealed class DeviceAdder13
		{
			public string name;
			public MainWindowViewModel.TileScope scope;

			public DeviceAdder13()
			{
			}

			internal void AddDevice()
			{
                DevData devData = new DevData(this.name, System.Windows.Media.Brushes.DarkViolet, new System.Windows.Media.Imaging.BitmapImage(new System.Uri(HiddenStrings.Get(12410), System.UriKind.Relative)), this.scope.index / 3, this.scope.index % 3, this.scope.scan.viewModel.devicePaths[this.scope.index], true);
				devData.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.scope.scan.viewModel.DevOpen);
				this.scope.scan.devDataList.Add(devData);
			}
		}

#endif
		/// <summary>
		/// Holds a cached selector delegate and a stateless instance so projecting DevData to its
		/// path needs no new closure per call.
		/// </summary>
		[Serializable]
		private sealed class DevPathSelector
		{
			public static readonly MainWindowViewModel.DevPathSelector Instance = new MainWindowViewModel.DevPathSelector();

			/// <summary>
			/// Stays null until first assigned; callers must fill it before use.
			/// </summary>
			public static Func<DevData, string> Selector;

			public DevPathSelector()
			{
			}

			/// <summary>
			/// Returns DevPath unchanged, so a null path passes straight through.
			/// </summary>
			internal string GetDevPath(DevData a)
			{
				return a.DevPath;
			}
		}
	}
}
