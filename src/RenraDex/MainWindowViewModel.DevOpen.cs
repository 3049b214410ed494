namespace RenraDex
{
  using System;
  using System.Windows;
  using System.Windows.Threading;
  using System.Windows.Controls;
  using System.Management;
  using System.Security.Principal;
  using Helpers;
#if SK75
  using Keyboard.SK75;
#endif

  public partial class MainWindowViewModel : ViewModelBase
  {
    /// <summary>
    /// Handles a property change raised by a DevData object. The sender must be a DevData.
    /// Otherwise the `as` cast yields null and reading DevPath throws a NullReferenceException. The
    /// page is chosen only when the device channel `hid` exists and EnabledLevel allows it. In
    /// every case where `hid` exists, the window is disabled and the page overlay is hidden
    /// afterwards.
    /// </summary>
    private void DevOpen(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (hid != null)
      {
        // EnabledLevel works as a countdown of how many device-open events may still pick a page.
        // Each call uses up one step. For example, starting at 1, the first call drops it to 0 and
        // routes, the second drops it to -1 and still routes, and the third drops it to -2, which
        // is clamped back to -1 with no routing. While it stays at -1, every further call is
        // skipped until something else raises it.
        EnabledLevel--;
        // The clamp keeps EnabledLevel from falling below -1, so repeated events cannot push it
        // arbitrarily negative. Only values of -1 or higher after the decrement reach the model
        // matching below.
        if (EnabledLevel < -1)
        {
          EnabledLevel = -1;
        }
        else
        {
          // The path is kept in a field, so it stays available after this call. Each event
          // overwrites it, even when no branch below matches.
          newDevPath = (sender as DevData).DevPath;
          // The branches are tried top to bottom, and the first match wins. Contains is a plain
          // substring test. If one entry's text appears inside another entry's text, the more
          // specific entry must be tested first, or its devices will be sent to the wrong page.
          // When moving or adding a branch, check every earlier condition for overlap. Every index
          // used here, up to row 214 and column 2, must exist in CalvaTecSeries, or the lookup
          // throws IndexOutOfRangeException.
          if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GK104P, PID_index]))
          {
            // Rows 0 and 1 each map to their own page with no _R variant. Any path that contains
            // row 0's text stops here, before the rest of the table is checked.
            CurPage = new Uri(GD115_Download, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GK104P_IAP, PID_index]))
          {
            CurPage = new Uri(GD65_Download, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.S64, PID_index]) || newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.S64_BLE, PID_index]) || newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.S64_BLE_WIN7, PID_index]) || newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.S64_BLE_TEST, PID_index]))
          {
            CurPage = new Uri(GD98WL_Download, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.S64_IAP, PID_index]))
          {
            CurPage = new Uri(GD98WL_R_Download, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.IFDNL68, PID_index]) || newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.IFDNL68_BLE, PID_index]) || newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.IFDNL68_BLE_WIN7, PID_index]))
          {
            CurPage = new Uri(TORDETEC_SK68_Download, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.IFDNL68_IAP, PID_index]))
          {
            CurPage = new Uri(TORDETEC_SK68_R_Download, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.IFD68, PID_index]) || newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.IFD68_BLE, PID_index]) || newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.IFD68_BLE_WIN7, PID_index]))
          {
            CurPage = new Uri(SK66_Download, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.IFD68_IAP, PID_index]))
          {
            CurPage = new Uri(SK66_R_Download, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix96, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix96, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix96_G24, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix96_G24, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix96_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix96_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix96_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix96_BLE_WIN7, 2])
                  )
          {
            CurPage = new Uri(TORDETEC_SK82, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix96_IAP, PID_index]))
          {
            CurPage = new Uri(TORDETEC_SK82_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix64, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix64, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix64_G24, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix64_G24, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix64_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix64_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix64_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix64_BLE_WIN7, 2])
                  )
          {
            CurPage = new Uri(TORDETEC_KG6104, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix64_IAP, PID_index]))
          {
            CurPage = new Uri(TORDETEC_KG6104_R, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MIX64_562_IAP, PID_index]))
          {
            // EL75T has a single-column test and no _R branch, so any path that contains row 121's
            // text opens this page.
            CurPage = new Uri(TORDETEC_EL75T, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MixSe64, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MixSe64, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MixSe64_G24, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MixSe64_G24, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MixSe64_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MixSe64_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MixSe64_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MixSe64_BLE_WIN7, 2])
                  )
          {
            CurPage = new Uri(WELNORA_JH750, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MixSe64_IAP, PID_index]))
          {
            CurPage = new Uri(WELNORA_JH750_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M64F, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M64F, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M64F_G24, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M64F_G24, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M64F_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M64F_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M64F_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M64F_BLE_WIN7, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BG64M, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BG64M, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BG64M_G24, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BG64M_G24, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BG64M_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BG64M_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BG64M_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BG64M_BLE_WIN7, 2])
                  )
          {
            CurPage = new Uri(WELNORA_F75T4, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M64F_IAP, PID_index]))
          {
            CurPage = new Uri(WELNORA_F75T4_R, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BG64M_IAP, PID_index]))
          {
            // The _D page is reached only when neither the paired rows nor row 123 matched. This
            // holds for F3039TOP_D as well.
            CurPage = new Uri(WELNORA_F75T4_D, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MOON65, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MOON65, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MOON65_G24, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MOON65_G24, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MOON65_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MOON65_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MOON65_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MOON65_BLE_WIN7, 2])
                  )
          {
            CurPage = new Uri(WELNORA_F3060, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MOON65_IAP, PID_index]))
          {
            CurPage = new Uri(WELNORA_F3060_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT64, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT64, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT64_G24, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT64_G24, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT64_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT64_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT64_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT64_BLE_WIN7, 2])
                  )
          {
            CurPage = new Uri(WELNORA_UK75, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT64_IAP, PID_index]))
          {
            CurPage = new Uri(WELNORA_UK75_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.ID68, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.ID68, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.ID68_G24, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.ID68_G24, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.ID68_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.ID68_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.ID68_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.ID68_BLE_WIN7, 2])
                  )
          {
            CurPage = new Uri(WELNORA_HD87, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.ID68_IAP, PID_index]))
          {
            CurPage = new Uri(WELNORA_HD87_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MC65, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MC65, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MC65_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MC65_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MC65_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MC65_BLE_WIN7, 2])
                  )
          {
            CurPage = new Uri(WELNORA_F75MAX, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MC65_IAP, PID_index]))
          {
            CurPage = new Uri(WELNORA_F75MAX_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.XKL68, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.XKL68, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.XKL68_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.XKL68_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.XKL68_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.XKL68_BLE_WIN7, 2])
                  )
          {
            CurPage = new Uri(WELNORA_F3039PRO, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.XKL68_IAP, PID_index]))
          {
            CurPage = new Uri(WELNORA_F3039PRO_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.YU65, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.YU65, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.YU65_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.YU65_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.YU65_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.YU65_BLE_WIN7, 2])
                  )
          {
            CurPage = new Uri(WELNORA_F3039UK, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.YU65_IAP, PID_index]))
          {
            CurPage = new Uri(WELNORA_F3039UK_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT67, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT67, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT67_G24, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT67_G24, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT67_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT67_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT67_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT67_BLE_WIN7, 2])
                  )
          {
            CurPage = new Uri(WELNORA_F3061UK, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT67_IAP, PID_index]))
          {
            CurPage = new Uri(WELNORA_F3061UK_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M96F, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M96F, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M96F_G24, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M96F_G24, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M96F_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M96F_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M96F_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M96F_BLE_WIN7, 2])
                  )
          {
            CurPage = new Uri(WELNORA_F3039TOP, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M96F_IAP, PID_index]))
          {
            CurPage = new Uri(WELNORA_F3039TOP_R, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M96FV2_IAP, PID_index]))
          {
            CurPage = new Uri(WELNORA_F3039TOP_D, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U87, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U87, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U87_G24, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U87_G24, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U87_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U87_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U87_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U87_BLE_WIN7, 2])
                  )
          {
            CurPage = new Uri(WELNORA_F3075WOB, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U87_IAP, PID_index]))
          {
            CurPage = new Uri(WELNORA_F3075WOB_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U98, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U98, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U98_G24, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U98_G24, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U98_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U98_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U98_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U98_BLE_WIN7, 2])
                  )
          {
            CurPage = new Uri(WELNORA_S81, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U98_IAP, PID_index]))
          {
            CurPage = new Uri(WELNORA_S81_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M75F, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M75F, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M75F_G24, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M75F_G24, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M75F_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M75F_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M75F_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M75F_BLE_WIN7, 2])
                  )
          {
            CurPage = new Uri(WELNORA_L98, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M75F_IAP, PID_index]))
          {
            CurPage = new Uri(WELNORA_L98_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK75, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK75, 2])
                  )
          {
            // IsUsbMode is set before CurPage so that the F5U page reads the right mode as soon as
            // it loads. This branch and the next one open the same page and differ only in this
            // flag.
#if SK75
            NavigationViewModel.Instance.IsUsbMode = true;
#endif
            CurPage = new Uri(WELNORA_F5U, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK75_G24, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK75_G24, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK75_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK75_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK75_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK75_BLE_WIN7, 2])
                  )
          {
            // These rows open the same F5U page as row 167, with the flag cleared instead.
#if SK75
            NavigationViewModel.Instance.IsUsbMode = false;
#endif
            CurPage = new Uri(WELNORA_F5U, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK75_IAP, PID_index]))
          {
            CurPage = new Uri(WELNORA_F5U_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_Mix96, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_Mix96, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_Mix64, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_Mix64, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_SK68, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_SK68, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_SK87, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_SK87, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_SK98, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_SK98, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_96MAX, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_96MAX, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_ONLY, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_ONLY, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_ONLY_V2, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_ONLY_V2, 2])
                  )
          {
            CurPage = new Uri(ElreRen_RK100, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_Mix96, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_Mix96, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_MOON65, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_MOON65, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_M64F, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_M64F, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_BG64M, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_BG64M, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_M96F, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_M96F, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_M75F, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_M75F, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_SK75, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_SK75, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_Mix64, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_Mix64, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_GD96, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_GD96, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_MixSe64, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_MixSe64, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_ONLY, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_ONLY, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_U87, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_U87, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_U98, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_U98, 2])
                  )
          {
            CurPage = new Uri(ElreRen_HE100, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK68, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK68, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK68_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK68_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK68_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK68_BLE_WIN7, 2])
                  )
          {
            CurPage = new Uri(ElreRen_S87, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK68_IAP, PID_index]))
          {
            CurPage = new Uri(ElreRen_S87_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GAS68, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GAS68, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GAS68_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GAS68_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GAS68_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GAS68_BLE_WIN7, 2])
                  )
          {
            CurPage = new Uri(ElreRen_Z87, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GAS68_IAP, PID_index]))
          {
            CurPage = new Uri(ElreRen_Z87_R, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_IAP, PID_index]))
          {
            CurPage = new Uri(TORDETEC_EL65, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_IAP, PID_index]))
          {
            CurPage = new Uri(TORDETEC_EL65_R, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_IAP, PID_index]))
          {
            CurPage = new Uri(TORDETEC_JK65, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro64, PID_index]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro64_BLE, PID_index]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro64_BLE_WIN7, PID_index])
                  )
          {
            CurPage = new Uri(TORDETEC_JK66, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro64_IAP, PID_index]))
          {
            CurPage = new Uri(TORDETEC_JK66_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GD64S, PID_index]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GD64S_BLE, PID_index]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GD64S_BLE_WIN7, PID_index])
                  )
          {
            CurPage = new Uri(TORDETEC_TH66, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GD64S_IAP, PID_index]))
          {
            CurPage = new Uri(TORDETEC_TH66_R, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GD64SE, PID_index]))
          {
            CurPage = new Uri(TORDETEC_TH68, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GD64SE_IAP, PID_index]))
          {
            CurPage = new Uri(TORDETEC_TH68_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mon65, PID_index]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mon65_BLE, PID_index]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mon65_BLE_WIN7, PID_index])
                  )
          {
            CurPage = new Uri(TORDETEC_TH80, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mon65_IAP, PID_index]))
          {
            CurPage = new Uri(TORDETEC_TH80_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK61, PID_index]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK61_BLE, PID_index]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK61_BLE_WIN7, PID_index])
                  )
          {
            CurPage = new Uri(TORDETEC_TH96, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK61_IAP, PID_index]))
          {
            CurPage = new Uri(TORDETEC_TH96_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96_BLE_WIN7, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96MAX, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96MAX, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GD96_G24, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GD96_G24, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96MAX_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96MAX_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96MAX_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96MAX_BLE_WIN7, 2])
                  )
          {
            CurPage = new Uri(GalviTia_A75, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96_IAP, PID_index]))
          {
            CurPage = new Uri(GalviTia_A75_R, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96MAX_IAP, PID_index]))
          {
            CurPage = new Uri(GalviTia_A75_S, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK98, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK98, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK98_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK98_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK98_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK98_BLE_WIN7, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK98MAX, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK98MAX, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK98MAX_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK98MAX_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK98MAX_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK98MAX_BLE_WIN7, 2])
                  )
          {
            CurPage = new Uri(GalviTia_R65, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK98_IAP, PID_index]))
          {
            CurPage = new Uri(GalviTia_R65_R, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK98MAX_IAP, PID_index]))
          {
            CurPage = new Uri(GalviTia_R65_S, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro84, PID_index]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro84_BLE, PID_index]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro84_BLE_WIN7, PID_index]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro84_2, PID_index])
                  )
          {
            CurPage = new Uri(GalviTia_A75_P, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro84_IAP, PID_index]))
          {
            CurPage = new Uri(GalviTia_A75_P_R, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro84_2_IAP, PID_index]))
          {
            CurPage = new Uri(GalviTia_A75_P_S, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro21, PID_index]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro21_BLE, PID_index]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro21_BLE_WIN7, PID_index])
                  )
          {
            CurPage = new Uri(GalviTia_A75_M, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro21_IAP, PID_index]))
          {
            CurPage = new Uri(GalviTia_A75_M_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro17, PID_index]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro17_BLE, PID_index]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro17_BLE_WIN7, PID_index])
                  )
          {
            CurPage = new Uri(GalviTia_A75_Pro, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro17_IAP, PID_index]))
          {
            CurPage = new Uri(GalviTia_A75_Pro_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK108, PID_index]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK108_BLE, PID_index]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK108_BLE_WIN7, PID_index]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK108MAX, PID_index])
                  )
          {
            CurPage = new Uri(GalviTia_A75_Pro_V1, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK108_IAP, PID_index]))
          {
            CurPage = new Uri(GalviTia_A75_Pro_R_V1, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK108MAX_IAP, PID_index]))
          {
            CurPage = new Uri(GalviTia_A75_Pro_S_V1, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87_BLE_WIN7, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87MAX, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87MAX, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87MAX_BLE, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87MAX_BLE, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87MAX_BLE_WIN7, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87MAX_BLE_WIN7, 2])
                  )
          {
            CurPage = new Uri(GalviTia_A75_Pro_Magnetic, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87_IAP, PID_index]))
          {
            CurPage = new Uri(GalviTia_A75_Pro_R_Magnetic, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87MAX_IAP, PID_index]))
          {
            CurPage = new Uri(GalviTia_A75_Pro_S_Magnetic, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87MAX_2_IAP, PID_index]))
          {
            CurPage = new Uri(GalviTia_GTMR, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_MINI_ONLY, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_MINI_ONLY, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_MINI_V2, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_MINI_V2, 2])
                  )
          {
            CurPage = new Uri(GalviTia_R65_Pro, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel, PID_index]) && newDevPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel, 2])
                  )
          {
            CurPage = new Uri(GalviTia_GMR37, UriKind.Relative);
          }
        }

        // This runs after any branch, after no match, and in the clamped case where nothing was
        // routed. So every device-open event seen while the channel exists disables the window and
        // hides the page overlay.
        IsEnabled = false;
        Instance.IsPageShow = false;
      }
      else
      {
        // When the device channel is missing, the tool restarts instead of picking a page.
        // EnabledLevel is not touched on this path, and neither is the page, IsEnabled or the
        // overlay.
        Restart("正在重启中,请稍候.......");
      }
    }
  }
}
