using System;
using System.Linq;
using System.Windows;
using RenraDex.Helpers;
using System.Management;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Security;
using System.Security.Cryptography;
using System.Web;

namespace RenraDex
{
    public partial class MainWindowViewModel : ViewModelBase
    {
          /// <summary>
          /// Maps a device path to a keyboard model and mode by testing, in a fixed order, whether
          /// the path contains identifier strings taken from CalvaTecSeries. The first branch that
          /// matches wins. A null or empty path, or one that matches no branch, gives NO_DEVICE.
          /// Because every test is a plain substring Contains, the order of the branches decides
          /// the result whenever one identifier string also appears inside another path. A new
          /// model must go where no earlier branch already matches its paths.
          /// </summary>
          private DEV_PID_INDEX GetDevPidIndex(string strTempPath)
        {
            // Null and empty paths skip every test and fall through to NO_DEVICE, which also keeps
            // Contains from being called on null.
            if (strTempPath != null && strTempPath != "")
            {
                // This check runs before every model, so a path containing this entry always
                // counts as GD_SYNC, even if it would also match a later row.
                if (strTempPath.Contains(CalvaTecSeries[GD_SYNC_dev_index, PID_index]))
                {
                    return DEV_PID_INDEX.GD_SYNC;
                }
                else if (strTempPath.Contains(CalvaTecSeries[0, 1]))
                {
                    return DEV_PID_INDEX.GK104P;
                }
                else if (strTempPath.Contains(CalvaTecSeries[1, 1]))
                {
                    return DEV_PID_INDEX.GK104P_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[2, 1]))
                {
                    return DEV_PID_INDEX.S64;
                }
                else if (strTempPath.Contains(CalvaTecSeries[3, 1]))
                {
                    return DEV_PID_INDEX.S64_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[4, 1]))
                {
                    return DEV_PID_INDEX.S64_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[5, 1]))
                {
                    return DEV_PID_INDEX.S64_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[6, 1]))
                {
                    return DEV_PID_INDEX.S64_BLE_TEST;
                }

                else if (strTempPath.Contains(CalvaTecSeries[55, 1]))
                {
                    return DEV_PID_INDEX.IFDNL68;
                }
                else if (strTempPath.Contains(CalvaTecSeries[56, 1]))
                {
                    return DEV_PID_INDEX.IFDNL68_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[57, 1]))
                {
                    return DEV_PID_INDEX.IFDNL68_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[58, 1]))
                {
                    return DEV_PID_INDEX.IFDNL68_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[49, 1]))
                {
                    return DEV_PID_INDEX.IFD68;
                }
                else if (strTempPath.Contains(CalvaTecSeries[50, 1]))
                {
                    return DEV_PID_INDEX.IFD68_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[51, 1]))
                {
                    return DEV_PID_INDEX.IFD68_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[52, 1]))
                {
                    return DEV_PID_INDEX.IFD68_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[97, 1]) && strTempPath.Contains(CalvaTecSeries[97, 2]))
                {
                    return DEV_PID_INDEX.Mix96;
                }
                else if (strTempPath.Contains(CalvaTecSeries[129, 1]) && strTempPath.Contains(CalvaTecSeries[129, 2]))
                {
                    return DEV_PID_INDEX.Mix96_G24;
                }
                else if (strTempPath.Contains(CalvaTecSeries[98, 1]))
                {
                    return DEV_PID_INDEX.Mix96_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[99, 1]) && strTempPath.Contains(CalvaTecSeries[99, 2]))
                {
                    return DEV_PID_INDEX.Mix96_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[100, 1]) && strTempPath.Contains(CalvaTecSeries[100, 2]))
                {
                    return DEV_PID_INDEX.Mix96_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[59, 1]) && strTempPath.Contains(CalvaTecSeries[59, 2]))
                {
                    return DEV_PID_INDEX.Mix64;
                }
                else if (strTempPath.Contains(CalvaTecSeries[134, 1]) && strTempPath.Contains(CalvaTecSeries[134, 2]))
                {
                    return DEV_PID_INDEX.Mix64_G24;
                }
                else if (strTempPath.Contains(CalvaTecSeries[60, 1]))
                {
                    return DEV_PID_INDEX.Mix64_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[121, 1]))
                {
                    return DEV_PID_INDEX.MIX64_562_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[61, 1]) && strTempPath.Contains(CalvaTecSeries[61, 2]))
                {
                    return DEV_PID_INDEX.Mix64_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[62, 1]) && strTempPath.Contains(CalvaTecSeries[62, 2]))
                {
                    return DEV_PID_INDEX.Mix64_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[105, 1]) && strTempPath.Contains(CalvaTecSeries[105, 2]))
                {
                    return DEV_PID_INDEX.MixSe64;
                }
                else if (strTempPath.Contains(CalvaTecSeries[106, 1]))
                {
                    return DEV_PID_INDEX.MixSe64_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[107, 1]) && strTempPath.Contains(CalvaTecSeries[107, 2]))
                {
                    return DEV_PID_INDEX.MixSe64_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[108, 1]) && strTempPath.Contains(CalvaTecSeries[108, 2]))
                {
                    return DEV_PID_INDEX.MixSe64_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[138, 1]) && strTempPath.Contains(CalvaTecSeries[138, 2]))
                {
                    return DEV_PID_INDEX.MixSe64_G24;
                }

                else if (strTempPath.Contains(CalvaTecSeries[122, 1]) && strTempPath.Contains(CalvaTecSeries[122, 2]))
                {
                    return DEV_PID_INDEX.M64F;
                }
                else if (strTempPath.Contains(CalvaTecSeries[123, 1]))
                {
                    return DEV_PID_INDEX.M64F_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[124, 1]) && strTempPath.Contains(CalvaTecSeries[124, 2]))
                {
                    return DEV_PID_INDEX.M64F_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[125, 1]) && strTempPath.Contains(CalvaTecSeries[125, 2]))
                {
                    return DEV_PID_INDEX.M64F_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[132, 1]) && strTempPath.Contains(CalvaTecSeries[132, 2]))
                {
                    return DEV_PID_INDEX.M64F_G24;
                }

                else if (strTempPath.Contains(CalvaTecSeries[204, 1]) && strTempPath.Contains(CalvaTecSeries[204, 2]))
                {
                    return DEV_PID_INDEX.MOON65;
                }
                else if (strTempPath.Contains(CalvaTecSeries[205, 1]) && strTempPath.Contains(CalvaTecSeries[205, 2]))
                {
                    return DEV_PID_INDEX.MOON65_PIC;
                }
                else if (strTempPath.Contains(CalvaTecSeries[206, 1]))
                {
                    return DEV_PID_INDEX.MOON65_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[207, 1]) && strTempPath.Contains(CalvaTecSeries[207, 2]))
                {
                    return DEV_PID_INDEX.MOON65_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[208, 1]) && strTempPath.Contains(CalvaTecSeries[208, 2]))
                {
                    return DEV_PID_INDEX.MOON65_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[210, 1]) && strTempPath.Contains(CalvaTecSeries[210, 2]))
                {
                    return DEV_PID_INDEX.MOON65_G24;
                }

                else if (strTempPath.Contains(CalvaTecSeries[198, 1]) && strTempPath.Contains(CalvaTecSeries[198, 2]))
                {
                    return DEV_PID_INDEX.BG64M;
                }
                else if (strTempPath.Contains(CalvaTecSeries[199, 1]))
                {
                    return DEV_PID_INDEX.BG64M_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[200, 1]) && strTempPath.Contains(CalvaTecSeries[200, 2]))
                {
                    return DEV_PID_INDEX.BG64M_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[201, 1]) && strTempPath.Contains(CalvaTecSeries[201, 2]))
                {
                    return DEV_PID_INDEX.BG64M_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[203, 1]) && strTempPath.Contains(CalvaTecSeries[203, 2]))
                {
                    return DEV_PID_INDEX.BG64M_G24;
                }

                else if (strTempPath.Contains(CalvaTecSeries[151, 1]) && strTempPath.Contains(CalvaTecSeries[151, 2]))
                {
                    return DEV_PID_INDEX.LT64;
                }
                else if (strTempPath.Contains(CalvaTecSeries[152, 1]))
                {
                    return DEV_PID_INDEX.LT64_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[153, 1]) && strTempPath.Contains(CalvaTecSeries[153, 2]))
                {
                    return DEV_PID_INDEX.LT64_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[154, 1]) && strTempPath.Contains(CalvaTecSeries[154, 2]))
                {
                    return DEV_PID_INDEX.LT64_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[156, 1]) && strTempPath.Contains(CalvaTecSeries[156, 2]))
                {
                    return DEV_PID_INDEX.LT64_G24;
                }

                else if (strTempPath.Contains(CalvaTecSeries[192, 1]) && strTempPath.Contains(CalvaTecSeries[192, 2]))
                {
                    return DEV_PID_INDEX.ID68;
                }
                else if (strTempPath.Contains(CalvaTecSeries[193, 1]))
                {
                    return DEV_PID_INDEX.ID68_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[194, 1]) && strTempPath.Contains(CalvaTecSeries[194, 2]))
                {
                    return DEV_PID_INDEX.ID68_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[195, 1]) && strTempPath.Contains(CalvaTecSeries[195, 2]))
                {
                    return DEV_PID_INDEX.ID68_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[197, 1]) && strTempPath.Contains(CalvaTecSeries[197, 2]))
                {
                    return DEV_PID_INDEX.ID68_G24;
                }

                else if (strTempPath.Contains(CalvaTecSeries[185, 1]) && strTempPath.Contains(CalvaTecSeries[185, 2]))
                {
                    return DEV_PID_INDEX.MC65;
                }
                else if (strTempPath.Contains(CalvaTecSeries[186, 1]) && strTempPath.Contains(CalvaTecSeries[186, 2]))
                {
                    return DEV_PID_INDEX.MC65_PIC;
                }
                else if (strTempPath.Contains(CalvaTecSeries[187, 1]))
                {
                    return DEV_PID_INDEX.MC65_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[188, 1]) && strTempPath.Contains(CalvaTecSeries[188, 2]))
                {
                    return DEV_PID_INDEX.MC65_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[189, 1]) && strTempPath.Contains(CalvaTecSeries[189, 2]))
                {
                    return DEV_PID_INDEX.MC65_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[163, 1]) && strTempPath.Contains(CalvaTecSeries[163, 2]))
                {
                    return DEV_PID_INDEX.XKL68;
                }
                else if (strTempPath.Contains(CalvaTecSeries[164, 1]))
                {
                    return DEV_PID_INDEX.XKL68_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[165, 1]) && strTempPath.Contains(CalvaTecSeries[165, 2]))
                {
                    return DEV_PID_INDEX.XKL68_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[166, 1]) && strTempPath.Contains(CalvaTecSeries[166, 2]))
                {
                    return DEV_PID_INDEX.XKL68_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[211, 1]) && strTempPath.Contains(CalvaTecSeries[211, 2]))
                {
                    return DEV_PID_INDEX.YU65;
                }
                else if (strTempPath.Contains(CalvaTecSeries[212, 1]))
                {
                    return DEV_PID_INDEX.YU65_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[213, 1]) && strTempPath.Contains(CalvaTecSeries[213, 2]))
                {
                    return DEV_PID_INDEX.YU65_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[214, 1]) && strTempPath.Contains(CalvaTecSeries[214, 2]))
                {
                    return DEV_PID_INDEX.YU65_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[157, 1]) && strTempPath.Contains(CalvaTecSeries[157, 2]))
                {
                    return DEV_PID_INDEX.LT67;
                }
                else if (strTempPath.Contains(CalvaTecSeries[158, 1]))
                {
                    return DEV_PID_INDEX.LT67_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[159, 1]) && strTempPath.Contains(CalvaTecSeries[159, 2]))
                {
                    return DEV_PID_INDEX.LT67_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[160, 1]) && strTempPath.Contains(CalvaTecSeries[160, 2]))
                {
                    return DEV_PID_INDEX.LT67_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[162, 1]) && strTempPath.Contains(CalvaTecSeries[162, 2]))
                {
                    return DEV_PID_INDEX.LT67_G24;
                }

                else if (strTempPath.Contains(CalvaTecSeries[139, 1]) && strTempPath.Contains(CalvaTecSeries[139, 2]))
                {
                    return DEV_PID_INDEX.M96F;
                }
                else if (strTempPath.Contains(CalvaTecSeries[140, 1]))
                {
                    return DEV_PID_INDEX.M96F_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[191, 1]))
                {
                    return DEV_PID_INDEX.M96FV2_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[141, 1]) && strTempPath.Contains(CalvaTecSeries[141, 2]))
                {
                    return DEV_PID_INDEX.M96F_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[142, 1]) && strTempPath.Contains(CalvaTecSeries[142, 2]))
                {
                    return DEV_PID_INDEX.M96F_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[144, 1]) && strTempPath.Contains(CalvaTecSeries[144, 2]))
                {
                    return DEV_PID_INDEX.M96F_G24;
                }

                else if (strTempPath.Contains(CalvaTecSeries[173, 1]) && strTempPath.Contains(CalvaTecSeries[173, 2]))
                {
                    return DEV_PID_INDEX.U87;
                }
                else if (strTempPath.Contains(CalvaTecSeries[174, 1]))
                {
                    return DEV_PID_INDEX.U87_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[175, 1]) && strTempPath.Contains(CalvaTecSeries[175, 2]))
                {
                    return DEV_PID_INDEX.U87_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[176, 1]) && strTempPath.Contains(CalvaTecSeries[176, 2]))
                {
                    return DEV_PID_INDEX.U87_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[178, 1]) && strTempPath.Contains(CalvaTecSeries[178, 2]))
                {
                    return DEV_PID_INDEX.U87_G24;
                }

                else if (strTempPath.Contains(CalvaTecSeries[179, 1]) && strTempPath.Contains(CalvaTecSeries[179, 2]))
                {
                    return DEV_PID_INDEX.U98;
                }
                else if (strTempPath.Contains(CalvaTecSeries[180, 1]))
                {
                    return DEV_PID_INDEX.U98_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[181, 1]) && strTempPath.Contains(CalvaTecSeries[181, 2]))
                {
                    return DEV_PID_INDEX.U98_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[182, 1]) && strTempPath.Contains(CalvaTecSeries[182, 2]))
                {
                    return DEV_PID_INDEX.U98_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[184, 1]) && strTempPath.Contains(CalvaTecSeries[184, 2]))
                {
                    return DEV_PID_INDEX.U98_G24;
                }

                else if (strTempPath.Contains(CalvaTecSeries[145, 1]) && strTempPath.Contains(CalvaTecSeries[145, 2]))
                {
                    return DEV_PID_INDEX.M75F;
                }
                else if (strTempPath.Contains(CalvaTecSeries[146, 1]))
                {
                    return DEV_PID_INDEX.M75F_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[147, 1]) && strTempPath.Contains(CalvaTecSeries[147, 2]))
                {
                    return DEV_PID_INDEX.M75F_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[148, 1]) && strTempPath.Contains(CalvaTecSeries[148, 2]))
                {
                    return DEV_PID_INDEX.M75F_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[150, 1]) && strTempPath.Contains(CalvaTecSeries[150, 2]))
                {
                    return DEV_PID_INDEX.M75F_G24;
                }
                else if (strTempPath.Contains(CalvaTecSeries[167, 1]) && strTempPath.Contains(CalvaTecSeries[167, 2]))
                {
                    return DEV_PID_INDEX.SK75;
                }
                else if (strTempPath.Contains(CalvaTecSeries[168, 1]))
                {
                    return DEV_PID_INDEX.SK75_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[169, 1]) && strTempPath.Contains(CalvaTecSeries[169, 2]))
                {
                    return DEV_PID_INDEX.SK75_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[170, 1]) && strTempPath.Contains(CalvaTecSeries[170, 2]))
                {
                    return DEV_PID_INDEX.SK75_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[172, 1]) && strTempPath.Contains(CalvaTecSeries[172, 2]))
                {
                    return DEV_PID_INDEX.SK75_G24;
                }

                else if ((strTempPath.Contains(CalvaTecSeries[101, 1]) && strTempPath.Contains(CalvaTecSeries[101, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[67, 1]) && strTempPath.Contains(CalvaTecSeries[67, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[93, 1]) && strTempPath.Contains(CalvaTecSeries[93, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[95, 1]) && strTempPath.Contains(CalvaTecSeries[95, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[94, 1]) && strTempPath.Contains(CalvaTecSeries[94, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[96, 1]) && strTempPath.Contains(CalvaTecSeries[96, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[68, 1]) && strTempPath.Contains(CalvaTecSeries[68, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[102, 1]) && strTempPath.Contains(CalvaTecSeries[102, 2])))
                {
                    return DEV_PID_INDEX.FENVAVO_PRO_ONLY;
                }
                else if ((strTempPath.Contains(CalvaTecSeries[128, 1]) && strTempPath.Contains(CalvaTecSeries[128, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[131, 1]) && strTempPath.Contains(CalvaTecSeries[131, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[209, 1]) && strTempPath.Contains(CalvaTecSeries[209, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[202, 1]) && strTempPath.Contains(CalvaTecSeries[202, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[155, 1]) && strTempPath.Contains(CalvaTecSeries[155, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[196, 1]) && strTempPath.Contains(CalvaTecSeries[196, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[161, 1]) && strTempPath.Contains(CalvaTecSeries[161, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[149, 1]) && strTempPath.Contains(CalvaTecSeries[149, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[171, 1]) && strTempPath.Contains(CalvaTecSeries[171, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[143, 1]) && strTempPath.Contains(CalvaTecSeries[143, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[177, 1]) && strTempPath.Contains(CalvaTecSeries[177, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[183, 1]) && strTempPath.Contains(CalvaTecSeries[183, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[133, 1]) && strTempPath.Contains(CalvaTecSeries[133, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[135, 1]) && strTempPath.Contains(CalvaTecSeries[135, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[137, 1]) && strTempPath.Contains(CalvaTecSeries[137, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[127, 1]) && strTempPath.Contains(CalvaTecSeries[127, 2])))
                {
                    return DEV_PID_INDEX.BraveRel_Max_ONLY;
                }
                else if (strTempPath.Contains(CalvaTecSeries[89, 1]) && strTempPath.Contains(CalvaTecSeries[89, 2]))
                {
                    return DEV_PID_INDEX.SK68;
                }
                else if (strTempPath.Contains(CalvaTecSeries[90, 1]))
                {
                    return DEV_PID_INDEX.SK68_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[91, 1]) && strTempPath.Contains(CalvaTecSeries[91, 2]))
                {
                    return DEV_PID_INDEX.SK68_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[92, 1]) && strTempPath.Contains(CalvaTecSeries[92, 2]))
                {
                    return DEV_PID_INDEX.SK68_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[116, 1]) && strTempPath.Contains(CalvaTecSeries[116, 2]))
                {
                    return DEV_PID_INDEX.GAS68;
                }
                else if (strTempPath.Contains(CalvaTecSeries[117, 1]))
                {
                    return DEV_PID_INDEX.GAS68_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[118, 1]) && strTempPath.Contains(CalvaTecSeries[118, 2]))
                {
                    return DEV_PID_INDEX.GAS68_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[119, 1]) && strTempPath.Contains(CalvaTecSeries[119, 2]))
                {
                    return DEV_PID_INDEX.GAS68_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[69, 1]))
                {
                    return DEV_PID_INDEX.FENVAVO_PRO_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[113, 1]))
                {
                    return DEV_PID_INDEX.BraveRel_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[130, 1]))
                {
                    return DEV_PID_INDEX.BraveRel_Max_IAP;
                }

                else if (strTempPath.Contains(CalvaTecSeries[7, 1]))
                {
                    return DEV_PID_INDEX.Pro64;
                }
                else if (strTempPath.Contains(CalvaTecSeries[8, 1]))
                {
                    return DEV_PID_INDEX.Pro64_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[9, 1]))
                {
                    return DEV_PID_INDEX.Pro64_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[10, 1]))
                {
                    return DEV_PID_INDEX.Pro64_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[63, 1]))
                {
                    return DEV_PID_INDEX.GD64S;
                }
                else if (strTempPath.Contains(CalvaTecSeries[64, 1]))
                {
                    return DEV_PID_INDEX.GD64S_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[65, 1]))
                {
                    return DEV_PID_INDEX.GD64S_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[66, 1]))
                {
                    return DEV_PID_INDEX.GD64S_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[53, 1]))
                {
                    return DEV_PID_INDEX.GD64SE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[54, 1]))
                {
                    return DEV_PID_INDEX.GD64SE_IAP;
                }

                else if (strTempPath.Contains(CalvaTecSeries[37, 1]))
                {
                    return DEV_PID_INDEX.Mon65;
                }
                else if (strTempPath.Contains(CalvaTecSeries[38, 1]))
                {
                    return DEV_PID_INDEX.Mon65_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[39, 1]))
                {
                    return DEV_PID_INDEX.Mon65_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[40, 1]))
                {
                    return DEV_PID_INDEX.Mon65_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[33, 1]))
                {
                    return DEV_PID_INDEX.SK61;
                }
                else if (strTempPath.Contains(CalvaTecSeries[34, 1]))
                {
                    return DEV_PID_INDEX.SK61_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[35, 1]))
                {
                    return DEV_PID_INDEX.SK61_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[36, 1]))
                {
                    return DEV_PID_INDEX.SK61_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[25, 1]) && strTempPath.Contains(CalvaTecSeries[25, 2]))
                {
                    return DEV_PID_INDEX.Pro96;
                }
                else if (strTempPath.Contains(CalvaTecSeries[26, 1]))
                {
                    return DEV_PID_INDEX.Pro96_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[27, 1]) && strTempPath.Contains(CalvaTecSeries[27, 2]))
                {
                    return DEV_PID_INDEX.Pro96_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[28, 1]) && strTempPath.Contains(CalvaTecSeries[28, 2]))
                {
                    return DEV_PID_INDEX.Pro96_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[71, 1]) && strTempPath.Contains(CalvaTecSeries[71, 2]))
                {
                    return DEV_PID_INDEX.Pro96MAX;
                }
                else if (strTempPath.Contains(CalvaTecSeries[72, 1]))
                {
                    return DEV_PID_INDEX.Pro96MAX_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[73, 1]) && strTempPath.Contains(CalvaTecSeries[73, 2]))
                {
                    return DEV_PID_INDEX.Pro96MAX_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[74, 1]) && strTempPath.Contains(CalvaTecSeries[74, 2]))
                {
                    return DEV_PID_INDEX.Pro96MAX_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[136, 1]) && strTempPath.Contains(CalvaTecSeries[136, 2]))
                {
                    return DEV_PID_INDEX.GD96_G24;
                }
                else if (strTempPath.Contains(CalvaTecSeries[11, 1]))
                {
                    return DEV_PID_INDEX.SK98;
                }
                else if (strTempPath.Contains(CalvaTecSeries[12, 1]))
                {
                    return DEV_PID_INDEX.SK98_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[13, 1]))
                {
                    return DEV_PID_INDEX.SK98_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[14, 1]))
                {
                    return DEV_PID_INDEX.SK98_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[41, 1]))
                {
                    return DEV_PID_INDEX.Pro84;
                }
                else if (strTempPath.Contains(CalvaTecSeries[103, 1]))
                {
                    return DEV_PID_INDEX.Pro84_2;
                }
                else if (strTempPath.Contains(CalvaTecSeries[42, 1]))
                {
                    return DEV_PID_INDEX.Pro84_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[104, 1]))
                {
                    return DEV_PID_INDEX.Pro84_2_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[43, 1]))
                {
                    return DEV_PID_INDEX.Pro84_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[44, 1]))
                {
                    return DEV_PID_INDEX.Pro84_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[45, 1]))
                {
                    return DEV_PID_INDEX.SK108;
                }
                else if (strTempPath.Contains(CalvaTecSeries[114, 1]))
                {
                    return DEV_PID_INDEX.SK108MAX;
                }
                else if (strTempPath.Contains(CalvaTecSeries[46, 1]))
                {
                    return DEV_PID_INDEX.SK108_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[115, 1]))
                {
                    return DEV_PID_INDEX.SK108MAX_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[47, 1]))
                {
                    return DEV_PID_INDEX.SK108_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[48, 1]))
                {
                    return DEV_PID_INDEX.SK108_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[15, 1]))
                {
                    return DEV_PID_INDEX.SK87;
                }
                else if (strTempPath.Contains(CalvaTecSeries[16, 1]))
                {
                    return DEV_PID_INDEX.SK87_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[17, 1]))
                {
                    return DEV_PID_INDEX.SK87_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[18, 1]))
                {
                    return DEV_PID_INDEX.SK87_BLE_WIN7;
                }
               
                else if (strTempPath.Contains(CalvaTecSeries[75, 1]))
                {
                    return DEV_PID_INDEX.SK87MAX;
                }
                else if (strTempPath.Contains(CalvaTecSeries[76, 1]))
                {
                    return DEV_PID_INDEX.SK87MAX_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[111, 1]))
                {
                    return DEV_PID_INDEX.SK87MAX_2_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[77, 1]))
                {
                    return DEV_PID_INDEX.SK87MAX_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[78, 1]))
                {
                    return DEV_PID_INDEX.SK87MAX_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[84, 1]))
                {
                    return DEV_PID_INDEX.SK98MAX;
                }
                else if (strTempPath.Contains(CalvaTecSeries[85, 1]))
                {
                    return DEV_PID_INDEX.SK98MAX_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[86, 1]))
                {
                    return DEV_PID_INDEX.SK98MAX_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[87, 1]))
                {
                    return DEV_PID_INDEX.SK98MAX_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[21, 1]))
                {
                    return DEV_PID_INDEX.Pro21;
                }
                else if (strTempPath.Contains(CalvaTecSeries[22, 1]))
                {
                    return DEV_PID_INDEX.Pro21_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[23, 1]))
                {
                    return DEV_PID_INDEX.Pro21_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[24, 1]))
                {
                    return DEV_PID_INDEX.Pro21_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[29, 1]))
                {
                    return DEV_PID_INDEX.Pro17;
                }
                else if (strTempPath.Contains(CalvaTecSeries[30, 1]))
                {
                    return DEV_PID_INDEX.Pro17_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[31, 1]))
                {
                    return DEV_PID_INDEX.Pro17_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[32, 1]))
                {
                    return DEV_PID_INDEX.Pro17_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[70, 1]) && strTempPath.Contains(CalvaTecSeries[70, 2]))
                {
                    return DEV_PID_INDEX.FENVAVO_MINI_ONLY;
                }

                else if (strTempPath.Contains(CalvaTecSeries[88, 1]) && strTempPath.Contains(CalvaTecSeries[88, 2]))
                {
                    return DEV_PID_INDEX.FENVAVO_MINI_V2;
                }

                else if (strTempPath.Contains(CalvaTecSeries[112, 1]) && strTempPath.Contains(CalvaTecSeries[112, 2]))
                {
                    return DEV_PID_INDEX.BraveRel;
                }

            }

            // This is reached for a null or empty path, and for any path that none of the rows
            // above matched.
            return DEV_PID_INDEX.NO_DEVICE;
        }
    }
}
