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
          if (newDevPath.Contains(CalvaTecSeries[0, 1]))
          {
            // Rows 0 and 1 each map to their own page with no _R variant. Any path that contains
            // row 0's text stops here, before the rest of the table is checked.
            CurPage = new Uri(GD115_Download, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[1, 1]))
          {
            CurPage = new Uri(GD65_Download, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[2, 1]) || newDevPath.Contains(CalvaTecSeries[4, 1]) || newDevPath.Contains(CalvaTecSeries[5, 1]) || newDevPath.Contains(CalvaTecSeries[6, 1]))
          {
            CurPage = new Uri(GD98WL_Download, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[3, 1]))
          {
            CurPage = new Uri(GD98WL_R_Download, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[55, 1]) || newDevPath.Contains(CalvaTecSeries[57, 1]) || newDevPath.Contains(CalvaTecSeries[58, 1]))
          {
            CurPage = new Uri(TORDETEC_SK68_Download, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[56, 1]))
          {
            CurPage = new Uri(TORDETEC_SK68_R_Download, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[49, 1]) || newDevPath.Contains(CalvaTecSeries[51, 1]) || newDevPath.Contains(CalvaTecSeries[52, 1]))
          {
            CurPage = new Uri(SK66_Download, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[50, 1]))
          {
            CurPage = new Uri(SK66_R_Download, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[97, 1]) && newDevPath.Contains(CalvaTecSeries[97, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[129, 1]) && newDevPath.Contains(CalvaTecSeries[129, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[99, 1]) && newDevPath.Contains(CalvaTecSeries[99, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[100, 1]) && newDevPath.Contains(CalvaTecSeries[100, 2])
                  )
          {
            CurPage = new Uri(TORDETEC_SK82, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[98, 1]))
          {
            CurPage = new Uri(TORDETEC_SK82_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[59, 1]) && newDevPath.Contains(CalvaTecSeries[59, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[134, 1]) && newDevPath.Contains(CalvaTecSeries[134, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[61, 1]) && newDevPath.Contains(CalvaTecSeries[61, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[62, 1]) && newDevPath.Contains(CalvaTecSeries[62, 2])
                  )
          {
            CurPage = new Uri(TORDETEC_KG6104, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[60, 1]))
          {
            CurPage = new Uri(TORDETEC_KG6104_R, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[121, 1]))
          {
            // EL75T has a single-column test and no _R branch, so any path that contains row 121's
            // text opens this page.
            CurPage = new Uri(TORDETEC_EL75T, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[105, 1]) && newDevPath.Contains(CalvaTecSeries[105, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[138, 1]) && newDevPath.Contains(CalvaTecSeries[138, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[107, 1]) && newDevPath.Contains(CalvaTecSeries[107, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[108, 1]) && newDevPath.Contains(CalvaTecSeries[108, 2])
                  )
          {
            CurPage = new Uri(WELNORA_JH750, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[106, 1]))
          {
            CurPage = new Uri(WELNORA_JH750_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[122, 1]) && newDevPath.Contains(CalvaTecSeries[122, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[132, 1]) && newDevPath.Contains(CalvaTecSeries[132, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[124, 1]) && newDevPath.Contains(CalvaTecSeries[124, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[125, 1]) && newDevPath.Contains(CalvaTecSeries[125, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[198, 1]) && newDevPath.Contains(CalvaTecSeries[198, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[203, 1]) && newDevPath.Contains(CalvaTecSeries[203, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[200, 1]) && newDevPath.Contains(CalvaTecSeries[200, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[201, 1]) && newDevPath.Contains(CalvaTecSeries[201, 2])
                  )
          {
            CurPage = new Uri(WELNORA_F75T4, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[123, 1]))
          {
            CurPage = new Uri(WELNORA_F75T4_R, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[199, 1]))
          {
            // The _D page is reached only when neither the paired rows nor row 123 matched. This
            // holds for F3039TOP_D as well.
            CurPage = new Uri(WELNORA_F75T4_D, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[204, 1]) && newDevPath.Contains(CalvaTecSeries[204, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[210, 1]) && newDevPath.Contains(CalvaTecSeries[210, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[207, 1]) && newDevPath.Contains(CalvaTecSeries[207, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[208, 1]) && newDevPath.Contains(CalvaTecSeries[208, 2])
                  )
          {
            CurPage = new Uri(WELNORA_F3060, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[206, 1]))
          {
            CurPage = new Uri(WELNORA_F3060_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[151, 1]) && newDevPath.Contains(CalvaTecSeries[151, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[156, 1]) && newDevPath.Contains(CalvaTecSeries[156, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[153, 1]) && newDevPath.Contains(CalvaTecSeries[153, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[154, 1]) && newDevPath.Contains(CalvaTecSeries[154, 2])
                  )
          {
            CurPage = new Uri(WELNORA_UK75, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[152, 1]))
          {
            CurPage = new Uri(WELNORA_UK75_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[192, 1]) && newDevPath.Contains(CalvaTecSeries[192, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[197, 1]) && newDevPath.Contains(CalvaTecSeries[197, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[194, 1]) && newDevPath.Contains(CalvaTecSeries[194, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[195, 1]) && newDevPath.Contains(CalvaTecSeries[195, 2])
                  )
          {
            CurPage = new Uri(WELNORA_HD87, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[193, 1]))
          {
            CurPage = new Uri(WELNORA_HD87_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[185, 1]) && newDevPath.Contains(CalvaTecSeries[185, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[188, 1]) && newDevPath.Contains(CalvaTecSeries[188, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[189, 1]) && newDevPath.Contains(CalvaTecSeries[189, 2])
                  )
          {
            CurPage = new Uri(WELNORA_F75MAX, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[187, 1]))
          {
            CurPage = new Uri(WELNORA_F75MAX_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[163, 1]) && newDevPath.Contains(CalvaTecSeries[163, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[165, 1]) && newDevPath.Contains(CalvaTecSeries[165, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[166, 1]) && newDevPath.Contains(CalvaTecSeries[166, 2])
                  )
          {
            CurPage = new Uri(WELNORA_F3039PRO, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[164, 1]))
          {
            CurPage = new Uri(WELNORA_F3039PRO_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[211, 1]) && newDevPath.Contains(CalvaTecSeries[211, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[213, 1]) && newDevPath.Contains(CalvaTecSeries[213, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[214, 1]) && newDevPath.Contains(CalvaTecSeries[214, 2])
                  )
          {
            CurPage = new Uri(WELNORA_F3039UK, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[212, 1]))
          {
            CurPage = new Uri(WELNORA_F3039UK_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[157, 1]) && newDevPath.Contains(CalvaTecSeries[157, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[162, 1]) && newDevPath.Contains(CalvaTecSeries[162, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[159, 1]) && newDevPath.Contains(CalvaTecSeries[159, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[160, 1]) && newDevPath.Contains(CalvaTecSeries[160, 2])
                  )
          {
            CurPage = new Uri(WELNORA_F3061UK, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[158, 1]))
          {
            CurPage = new Uri(WELNORA_F3061UK_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[139, 1]) && newDevPath.Contains(CalvaTecSeries[139, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[144, 1]) && newDevPath.Contains(CalvaTecSeries[144, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[141, 1]) && newDevPath.Contains(CalvaTecSeries[141, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[142, 1]) && newDevPath.Contains(CalvaTecSeries[142, 2])
                  )
          {
            CurPage = new Uri(WELNORA_F3039TOP, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[140, 1]))
          {
            CurPage = new Uri(WELNORA_F3039TOP_R, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[191, 1]))
          {
            CurPage = new Uri(WELNORA_F3039TOP_D, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[173, 1]) && newDevPath.Contains(CalvaTecSeries[173, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[178, 1]) && newDevPath.Contains(CalvaTecSeries[178, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[175, 1]) && newDevPath.Contains(CalvaTecSeries[175, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[176, 1]) && newDevPath.Contains(CalvaTecSeries[176, 2])
                  )
          {
            CurPage = new Uri(WELNORA_F3075WOB, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[174, 1]))
          {
            CurPage = new Uri(WELNORA_F3075WOB_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[179, 1]) && newDevPath.Contains(CalvaTecSeries[179, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[184, 1]) && newDevPath.Contains(CalvaTecSeries[184, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[181, 1]) && newDevPath.Contains(CalvaTecSeries[181, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[182, 1]) && newDevPath.Contains(CalvaTecSeries[182, 2])
                  )
          {
            CurPage = new Uri(WELNORA_S81, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[180, 1]))
          {
            CurPage = new Uri(WELNORA_S81_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[145, 1]) && newDevPath.Contains(CalvaTecSeries[145, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[150, 1]) && newDevPath.Contains(CalvaTecSeries[150, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[147, 1]) && newDevPath.Contains(CalvaTecSeries[147, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[148, 1]) && newDevPath.Contains(CalvaTecSeries[148, 2])
                  )
          {
            CurPage = new Uri(WELNORA_L98, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[146, 1]))
          {
            CurPage = new Uri(WELNORA_L98_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[167, 1]) && newDevPath.Contains(CalvaTecSeries[167, 2])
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
                    newDevPath.Contains(CalvaTecSeries[172, 1]) && newDevPath.Contains(CalvaTecSeries[172, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[169, 1]) && newDevPath.Contains(CalvaTecSeries[169, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[170, 1]) && newDevPath.Contains(CalvaTecSeries[170, 2])
                  )
          {
            // These rows open the same F5U page as row 167, with the flag cleared instead.
#if SK75
            NavigationViewModel.Instance.IsUsbMode = false;
#endif
            CurPage = new Uri(WELNORA_F5U, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[168, 1]))
          {
            CurPage = new Uri(WELNORA_F5U_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[101, 1]) && newDevPath.Contains(CalvaTecSeries[101, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[67, 1]) && newDevPath.Contains(CalvaTecSeries[67, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[93, 1]) && newDevPath.Contains(CalvaTecSeries[93, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[94, 1]) && newDevPath.Contains(CalvaTecSeries[94, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[95, 1]) && newDevPath.Contains(CalvaTecSeries[95, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[96, 1]) && newDevPath.Contains(CalvaTecSeries[96, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[68, 1]) && newDevPath.Contains(CalvaTecSeries[68, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[102, 1]) && newDevPath.Contains(CalvaTecSeries[102, 2])
                  )
          {
            CurPage = new Uri(ElreRen_RK100, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[128, 1]) && newDevPath.Contains(CalvaTecSeries[128, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[209, 1]) && newDevPath.Contains(CalvaTecSeries[209, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[131, 1]) && newDevPath.Contains(CalvaTecSeries[131, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[202, 1]) && newDevPath.Contains(CalvaTecSeries[202, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[143, 1]) && newDevPath.Contains(CalvaTecSeries[143, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[149, 1]) && newDevPath.Contains(CalvaTecSeries[149, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[171, 1]) && newDevPath.Contains(CalvaTecSeries[171, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[133, 1]) && newDevPath.Contains(CalvaTecSeries[133, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[135, 1]) && newDevPath.Contains(CalvaTecSeries[135, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[137, 1]) && newDevPath.Contains(CalvaTecSeries[137, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[127, 1]) && newDevPath.Contains(CalvaTecSeries[127, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[177, 1]) && newDevPath.Contains(CalvaTecSeries[177, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[183, 1]) && newDevPath.Contains(CalvaTecSeries[183, 2])
                  )
          {
            CurPage = new Uri(ElreRen_HE100, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[89, 1]) && newDevPath.Contains(CalvaTecSeries[89, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[91, 1]) && newDevPath.Contains(CalvaTecSeries[91, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[92, 1]) && newDevPath.Contains(CalvaTecSeries[92, 2])
                  )
          {
            CurPage = new Uri(ElreRen_S87, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[90, 1]))
          {
            CurPage = new Uri(ElreRen_S87_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[116, 1]) && newDevPath.Contains(CalvaTecSeries[116, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[118, 1]) && newDevPath.Contains(CalvaTecSeries[118, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[119, 1]) && newDevPath.Contains(CalvaTecSeries[119, 2])
                  )
          {
            CurPage = new Uri(ElreRen_Z87, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[117, 1]))
          {
            CurPage = new Uri(ElreRen_Z87_R, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[69, 1]))
          {
            CurPage = new Uri(TORDETEC_EL65, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[113, 1]))
          {
            CurPage = new Uri(TORDETEC_EL65_R, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[130, 1]))
          {
            CurPage = new Uri(TORDETEC_JK65, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[7, 1]) ||
                    newDevPath.Contains(CalvaTecSeries[9, 1]) ||
                    newDevPath.Contains(CalvaTecSeries[10, 1])
                  )
          {
            CurPage = new Uri(TORDETEC_JK66, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[8, 1]))
          {
            CurPage = new Uri(TORDETEC_JK66_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[63, 1]) ||
                    newDevPath.Contains(CalvaTecSeries[65, 1]) ||
                    newDevPath.Contains(CalvaTecSeries[66, 1])
                  )
          {
            CurPage = new Uri(TORDETEC_TH66, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[64, 1]))
          {
            CurPage = new Uri(TORDETEC_TH66_R, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[53, 1]))
          {
            CurPage = new Uri(TORDETEC_TH68, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[54, 1]))
          {
            CurPage = new Uri(TORDETEC_TH68_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[37, 1]) ||
                    newDevPath.Contains(CalvaTecSeries[39, 1]) ||
                    newDevPath.Contains(CalvaTecSeries[40, 1])
                  )
          {
            CurPage = new Uri(TORDETEC_TH80, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[38, 1]))
          {
            CurPage = new Uri(TORDETEC_TH80_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[33, 1]) ||
                    newDevPath.Contains(CalvaTecSeries[35, 1]) ||
                    newDevPath.Contains(CalvaTecSeries[36, 1])
                  )
          {
            CurPage = new Uri(TORDETEC_TH96, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[34, 1]))
          {
            CurPage = new Uri(TORDETEC_TH96_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[25, 1]) && newDevPath.Contains(CalvaTecSeries[25, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[27, 1]) && newDevPath.Contains(CalvaTecSeries[27, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[28, 1]) && newDevPath.Contains(CalvaTecSeries[28, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[71, 1]) && newDevPath.Contains(CalvaTecSeries[71, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[136, 1]) && newDevPath.Contains(CalvaTecSeries[136, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[73, 1]) && newDevPath.Contains(CalvaTecSeries[73, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[74, 1]) && newDevPath.Contains(CalvaTecSeries[74, 2])
                  )
          {
            CurPage = new Uri(GalviTia_A75, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[26, 1]))
          {
            CurPage = new Uri(GalviTia_A75_R, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[72, 1]))
          {
            CurPage = new Uri(GalviTia_A75_S, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[11, 1]) && newDevPath.Contains(CalvaTecSeries[11, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[13, 1]) && newDevPath.Contains(CalvaTecSeries[13, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[14, 1]) && newDevPath.Contains(CalvaTecSeries[14, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[84, 1]) && newDevPath.Contains(CalvaTecSeries[84, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[86, 1]) && newDevPath.Contains(CalvaTecSeries[86, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[87, 1]) && newDevPath.Contains(CalvaTecSeries[87, 2])
                  )
          {
            CurPage = new Uri(GalviTia_R65, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[12, 1]))
          {
            CurPage = new Uri(GalviTia_R65_R, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[85, 1]))
          {
            CurPage = new Uri(GalviTia_R65_S, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[41, 1]) ||
                    newDevPath.Contains(CalvaTecSeries[43, 1]) ||
                    newDevPath.Contains(CalvaTecSeries[44, 1]) ||
                    newDevPath.Contains(CalvaTecSeries[103, 1])
                  )
          {
            CurPage = new Uri(GalviTia_A75_P, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[42, 1]))
          {
            CurPage = new Uri(GalviTia_A75_P_R, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[104, 1]))
          {
            CurPage = new Uri(GalviTia_A75_P_S, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[21, 1]) ||
                    newDevPath.Contains(CalvaTecSeries[23, 1]) ||
                    newDevPath.Contains(CalvaTecSeries[24, 1])
                  )
          {
            CurPage = new Uri(GalviTia_A75_M, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[22, 1]))
          {
            CurPage = new Uri(GalviTia_A75_M_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[29, 1]) ||
                    newDevPath.Contains(CalvaTecSeries[31, 1]) ||
                    newDevPath.Contains(CalvaTecSeries[32, 1])
                  )
          {
            CurPage = new Uri(GalviTia_A75_Pro, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[30, 1]))
          {
            CurPage = new Uri(GalviTia_A75_Pro_R, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[45, 1]) ||
                    newDevPath.Contains(CalvaTecSeries[47, 1]) ||
                    newDevPath.Contains(CalvaTecSeries[48, 1]) ||
                    newDevPath.Contains(CalvaTecSeries[114, 1])
                  )
          {
            CurPage = new Uri(GalviTia_A75_Pro_V1, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[46, 1]))
          {
            CurPage = new Uri(GalviTia_A75_Pro_R_V1, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[115, 1]))
          {
            CurPage = new Uri(GalviTia_A75_Pro_S_V1, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[15, 1]) && newDevPath.Contains(CalvaTecSeries[15, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[17, 1]) && newDevPath.Contains(CalvaTecSeries[17, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[18, 1]) && newDevPath.Contains(CalvaTecSeries[18, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[75, 1]) && newDevPath.Contains(CalvaTecSeries[75, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[77, 1]) && newDevPath.Contains(CalvaTecSeries[77, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[78, 1]) && newDevPath.Contains(CalvaTecSeries[78, 2])
                  )
          {
            CurPage = new Uri(GalviTia_A75_Pro_Magnetic, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[16, 1]))
          {
            CurPage = new Uri(GalviTia_A75_Pro_R_Magnetic, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[76, 1]))
          {
            CurPage = new Uri(GalviTia_A75_Pro_S_Magnetic, UriKind.Relative);
          }
          else if (newDevPath.Contains(CalvaTecSeries[111, 1]))
          {
            CurPage = new Uri(GalviTia_GTMR, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[70, 1]) && newDevPath.Contains(CalvaTecSeries[70, 2]) ||
                    newDevPath.Contains(CalvaTecSeries[88, 1]) && newDevPath.Contains(CalvaTecSeries[88, 2])
                  )
          {
            CurPage = new Uri(GalviTia_R65_Pro, UriKind.Relative);
          }
          else if (
                    newDevPath.Contains(CalvaTecSeries[112, 1]) && newDevPath.Contains(CalvaTecSeries[112, 2])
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
