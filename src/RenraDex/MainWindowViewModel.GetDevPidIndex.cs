/*
 * Belongs to the main window view model and turns a device path string into a DEV_PID_INDEX value
 * by looking up identifier strings in the class's CalvaTecSeries table. A table row is chosen by
 * casting a DEV_PID_INDEX member to int, and a column is either PID_index or the literal 2.
 * Because each row number is the enum member's numeric value, the enum members and the table rows
 * must stay in step; if they drift apart, every branch reads another model's strings. The method
 * reads only CalvaTecSeries, PID_index and GD_SYNC_dev_index, so the table must be filled before
 * the first call.
 */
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
            // The null test runs first so that the comparison and the Contains calls never see
            // null. A path made only of spaces is not stopped here, so it is tested against every
            // branch below.
            if (strTempPath != null && strTempPath != "")
            {
                // Every later branch casts a DEV_PID_INDEX member to int to pick its row, but this
                // one uses the GD_SYNC_dev_index field, so its row does not follow the enum's
                // value for GD_SYNC. String.Contains compares ordinally and is case-sensitive,
                // here and in every test below, so the path must hold each identifier in the same
                // letter case as the table.
                if (strTempPath.Contains(CalvaTecSeries[GD_SYNC_dev_index, PID_index]))
                {
                    // This test comes first, so it outranks all the others. A path that holds the
                    // GD_SYNC identifier returns GD_SYNC even when it also holds the identifiers
                    // of any other row.
                    return DEV_PID_INDEX.GD_SYNC;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GK104P, PID_index]))
                {
                    // The GK104P, S64, IFDNL68 and IFD68 families are matched on the PID column
                    // alone. Column 2 is never consulted for any of their rows, so one identifier
                    // is enough to select each of them.
                    return DEV_PID_INDEX.GK104P;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GK104P_IAP, PID_index]))
                {
                    // Every IAP row in this method, here and in each family below, is tested on
                    // the PID column only. Whether the path also holds a column 2 identifier makes
                    // no difference to recognising an IAP device.
                    return DEV_PID_INDEX.GK104P_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.S64, PID_index]))
                {
                    // S64 rows are reached only when none of the GD_SYNC or GK104P identifiers is
                    // in the path. A path that also holds one of those has already returned above.
                    return DEV_PID_INDEX.S64;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.S64_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.S64_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.S64_BLE, PID_index]))
                {
                    // The BLE row is tested after the plain and IAP rows of S64. A path holding
                    // both the S64 identifier and the S64_BLE identifier therefore returns S64
                    // from an earlier branch, never S64_BLE.
                    return DEV_PID_INDEX.S64_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.S64_BLE_WIN7, PID_index]))
                {
                    // This is reached only when the S64, S64_IAP and S64_BLE identifiers are all
                    // absent. The WIN7 variant has its own row and is told apart from S64_BLE only
                    // by its PID column string.
                    return DEV_PID_INDEX.S64_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.S64_BLE_TEST, PID_index]))
                {
                    // S64_BLE_TEST is the last S64 row and the only TEST row in the method. Any
                    // earlier S64 identifier in the same path wins over it.
                    return DEV_PID_INDEX.S64_BLE_TEST;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.IFDNL68, PID_index]))
                {
                    // IFDNL68 rows come before IFD68 rows. A path holding identifiers from both
                    // families resolves to an IFDNL68 value.
                    return DEV_PID_INDEX.IFDNL68;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.IFDNL68_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.IFDNL68_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.IFDNL68_BLE, PID_index]))
                {
                    // The IFDNL68 BLE row, like the rest of this family, needs only its PID
                    // string. It is reached after the plain and IAP rows of the family have
                    // failed.
                    return DEV_PID_INDEX.IFDNL68_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.IFDNL68_BLE_WIN7, PID_index]))
                {
                    return DEV_PID_INDEX.IFDNL68_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.IFD68, PID_index]))
                {
                    // IFD68 rows are reached only after all four IFDNL68 rows have failed.
                    // Swapping the two groups would change the answer for any path that holds
                    // identifiers from both.
                    return DEV_PID_INDEX.IFD68;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.IFD68_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.IFD68_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.IFD68_BLE, PID_index]))
                {
                    return DEV_PID_INDEX.IFD68_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.IFD68_BLE_WIN7, PID_index]))
                {
                    return DEV_PID_INDEX.IFD68_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix96, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix96, 2]))
                {
                    // From Mix96 on, most rows that are not IAP rows need two hits: the PID column
                    // string and the column 2 string must both appear in the path. Suppose the
                    // Mix96 row held "A" in the PID column and "B" in column 2. A path with A and
                    // B returns here. A path with A but no B falls through, and Mix96_IAP below
                    // still catches it if it holds that row's PID string.
                    return DEV_PID_INDEX.Mix96;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix96_G24, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix96_G24, 2]))
                {
                    // This is reached when the Mix96 pair was incomplete, and the G24 row needs
                    // its own full pair. Because && short-circuits, column 2 is read only after
                    // the PID string has been found.
                    return DEV_PID_INDEX.Mix96_G24;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix96_IAP, PID_index]))
                {
                    // The IAP row sits between the two-condition rows of its family. A path
                    // holding Mix96_IAP's PID string returns here before either BLE test runs.
                    return DEV_PID_INDEX.Mix96_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix96_BLE, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix96_BLE, 2]))
                {
                    // The BLE test comes after Mix96_IAP. A path holding the IAP PID string
                    // together with a full BLE pair therefore returns Mix96_IAP, not Mix96_BLE.
                    return DEV_PID_INDEX.Mix96_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix96_BLE_WIN7, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix96_BLE_WIN7, 2]))
                {
                    // In every family that has both, the BLE_WIN7 row follows the plain BLE row. A
                    // path holding both complete BLE pairs returns the plain BLE value.
                    return DEV_PID_INDEX.Mix96_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix64, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix64, 2]))
                {
                    // Mix64 rows are tested only after every Mix96 row. A path holding a complete
                    // Mix96 pair and a complete Mix64 pair would return a Mix96 value.
                    return DEV_PID_INDEX.Mix64;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix64_G24, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix64_G24, 2]))
                {
                    // In the Mix64 family, as in Mix96, the G24 row is tested second, straight
                    // after the plain row and before the IAP row.
                    return DEV_PID_INDEX.Mix64_G24;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix64_IAP, PID_index]))
                {
                    // Mix64 has two IAP rows, and Mix64_IAP is tried first. A path holding both
                    // IAP PID strings returns Mix64_IAP.
                    return DEV_PID_INDEX.Mix64_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MIX64_562_IAP, PID_index]))
                {
                    // MIX64_562_IAP is reached only if the Mix64_IAP PID string is absent. Like
                    // the other IAP rows, it needs no column 2 match.
                    return DEV_PID_INDEX.MIX64_562_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix64_BLE, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix64_BLE, 2]))
                {
                    // This BLE branch runs only after both Mix64 IAP rows have failed, so neither
                    // IAP PID string is in the path by the time it is reached.
                    return DEV_PID_INDEX.Mix64_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix64_BLE_WIN7, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mix64_BLE_WIN7, 2]))
                {
                    return DEV_PID_INDEX.Mix64_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MixSe64, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MixSe64, 2]))
                {
                    // MixSe64 rows come after all Mix64 rows, so a complete Mix64 pair in the same
                    // path takes precedence over a MixSe64 pair.
                    return DEV_PID_INDEX.MixSe64;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MixSe64_IAP, PID_index]))
                {
                    // Here the IAP row follows the plain row directly, because this family tests
                    // its G24 row last rather than second.
                    return DEV_PID_INDEX.MixSe64_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MixSe64_BLE, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MixSe64_BLE, 2]))
                {
                    return DEV_PID_INDEX.MixSe64_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MixSe64_BLE_WIN7, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MixSe64_BLE_WIN7, 2]))
                {
                    return DEV_PID_INDEX.MixSe64_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MixSe64_G24, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MixSe64_G24, 2]))
                {
                    // Unlike Mix96 and Mix64, the MixSe64 family tests its G24 row last, after
                    // both BLE rows. The same order holds for M64F, MOON65, BG64M, LT64, ID68,
                    // LT67, M96F, U87, U98, M75F and SK75. A path holding complete BLE and G24
                    // pairs of one of these families therefore returns the BLE value.
                    return DEV_PID_INDEX.MixSe64_G24;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M64F, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M64F, 2]))
                {
                    // The M64F rows follow the MixSe64 layout: a two-condition plain row, an IAP
                    // row on the PID string alone, then the BLE, BLE_WIN7 and G24 pairs.
                    return DEV_PID_INDEX.M64F;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M64F_IAP, PID_index]))
                {
                    // This is reached when the M64F pair was incomplete. A path holding only the
                    // IAP PID string, with no column 2 match, stops here.
                    return DEV_PID_INDEX.M64F_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M64F_BLE, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M64F_BLE, 2]))
                {
                    return DEV_PID_INDEX.M64F_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M64F_BLE_WIN7, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M64F_BLE_WIN7, 2]))
                {
                    return DEV_PID_INDEX.M64F_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M64F_G24, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M64F_G24, 2]))
                {
                    return DEV_PID_INDEX.M64F_G24;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MOON65, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MOON65, 2]))
                {
                    // MOON65 has an extra PIC row with its own pair, which is tested right after
                    // the plain row and before the IAP row.
                    return DEV_PID_INDEX.MOON65;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MOON65_PIC, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MOON65_PIC, 2]))
                {
                    // This is reached when the plain MOON65 pair was incomplete. The PIC row is a
                    // separate two-condition test, so it also needs its own column 2 string.
                    return DEV_PID_INDEX.MOON65_PIC;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MOON65_IAP, PID_index]))
                {
                    // The IAP row comes after both MOON65 and MOON65_PIC. A path with the IAP PID
                    // string and a complete PIC pair returns MOON65_PIC.
                    return DEV_PID_INDEX.MOON65_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MOON65_BLE, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MOON65_BLE, 2]))
                {
                    return DEV_PID_INDEX.MOON65_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MOON65_BLE_WIN7, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MOON65_BLE_WIN7, 2]))
                {
                    return DEV_PID_INDEX.MOON65_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MOON65_G24, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MOON65_G24, 2]))
                {
                    return DEV_PID_INDEX.MOON65_G24;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BG64M, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BG64M, 2]))
                {
                    // BG64M rows start another family with the same layout of plain, IAP, BLE,
                    // BLE_WIN7 and G24 rows. Only its IAP row skips column 2.
                    return DEV_PID_INDEX.BG64M;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BG64M_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.BG64M_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BG64M_BLE, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BG64M_BLE, 2]))
                {
                    return DEV_PID_INDEX.BG64M_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BG64M_BLE_WIN7, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BG64M_BLE_WIN7, 2]))
                {
                    return DEV_PID_INDEX.BG64M_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BG64M_G24, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BG64M_G24, 2]))
                {
                    return DEV_PID_INDEX.BG64M_G24;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT64, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT64, 2]))
                {
                    // LT64 rows are tested long before LT67 rows further down. A path holding
                    // complete pairs from both families returns an LT64 value.
                    return DEV_PID_INDEX.LT64;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT64_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.LT64_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT64_BLE, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT64_BLE, 2]))
                {
                    return DEV_PID_INDEX.LT64_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT64_BLE_WIN7, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT64_BLE_WIN7, 2]))
                {
                    return DEV_PID_INDEX.LT64_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT64_G24, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT64_G24, 2]))
                {
                    return DEV_PID_INDEX.LT64_G24;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.ID68, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.ID68, 2]))
                {
                    // ID68 rows have the same layout. Each two-condition row reads the same two
                    // columns, PID_index and 2, of its own table row.
                    return DEV_PID_INDEX.ID68;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.ID68_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.ID68_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.ID68_BLE, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.ID68_BLE, 2]))
                {
                    return DEV_PID_INDEX.ID68_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.ID68_BLE_WIN7, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.ID68_BLE_WIN7, 2]))
                {
                    return DEV_PID_INDEX.ID68_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.ID68_G24, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.ID68_G24, 2]))
                {
                    return DEV_PID_INDEX.ID68_G24;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MC65, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MC65, 2]))
                {
                    // MC65 repeats MOON65's plain, PIC, IAP, BLE and BLE_WIN7 rows, but this
                    // method tests no G24 row for it.
                    return DEV_PID_INDEX.MC65;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MC65_PIC, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MC65_PIC, 2]))
                {
                    // As with MOON65_PIC, this PIC branch needs its own complete pair and is
                    // reached only when the plain MC65 pair failed.
                    return DEV_PID_INDEX.MC65_PIC;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MC65_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.MC65_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MC65_BLE, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MC65_BLE, 2]))
                {
                    return DEV_PID_INDEX.MC65_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MC65_BLE_WIN7, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.MC65_BLE_WIN7, 2]))
                {
                    return DEV_PID_INDEX.MC65_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.XKL68, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.XKL68, 2]))
                {
                    // XKL68 has only four rows here: plain, IAP, BLE and BLE_WIN7, with no G24
                    // test.
                    return DEV_PID_INDEX.XKL68;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.XKL68_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.XKL68_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.XKL68_BLE, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.XKL68_BLE, 2]))
                {
                    return DEV_PID_INDEX.XKL68_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.XKL68_BLE_WIN7, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.XKL68_BLE_WIN7, 2]))
                {
                    return DEV_PID_INDEX.XKL68_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.YU65, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.YU65, 2]))
                {
                    // YU65 uses the same four-row layout as XKL68, and its rows other than the IAP
                    // row need both columns to match.
                    return DEV_PID_INDEX.YU65;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.YU65_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.YU65_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.YU65_BLE, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.YU65_BLE, 2]))
                {
                    return DEV_PID_INDEX.YU65_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.YU65_BLE_WIN7, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.YU65_BLE_WIN7, 2]))
                {
                    return DEV_PID_INDEX.YU65_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT67, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT67, 2]))
                {
                    // LT67 returns to the five-row layout, with G24 tested last after both BLE
                    // rows.
                    return DEV_PID_INDEX.LT67;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT67_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.LT67_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT67_BLE, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT67_BLE, 2]))
                {
                    return DEV_PID_INDEX.LT67_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT67_BLE_WIN7, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT67_BLE_WIN7, 2]))
                {
                    return DEV_PID_INDEX.LT67_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT67_G24, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.LT67_G24, 2]))
                {
                    return DEV_PID_INDEX.LT67_G24;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M96F, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M96F, 2]))
                {
                    // M96F has two IAP rows. Both are tested after the plain row and before the
                    // BLE rows.
                    return DEV_PID_INDEX.M96F;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M96F_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.M96F_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M96FV2_IAP, PID_index]))
                {
                    // M96FV2_IAP is reached only if the M96F_IAP PID string is absent from the
                    // path. A path holding both returns M96F_IAP.
                    return DEV_PID_INDEX.M96FV2_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M96F_BLE, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M96F_BLE, 2]))
                {
                    return DEV_PID_INDEX.M96F_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M96F_BLE_WIN7, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M96F_BLE_WIN7, 2]))
                {
                    return DEV_PID_INDEX.M96F_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M96F_G24, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M96F_G24, 2]))
                {
                    return DEV_PID_INDEX.M96F_G24;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U87, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U87, 2]))
                {
                    // U87 rows are tested before U98 rows. Each family keeps the plain, IAP, BLE,
                    // BLE_WIN7, G24 order.
                    return DEV_PID_INDEX.U87;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U87_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.U87_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U87_BLE, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U87_BLE, 2]))
                {
                    return DEV_PID_INDEX.U87_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U87_BLE_WIN7, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U87_BLE_WIN7, 2]))
                {
                    return DEV_PID_INDEX.U87_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U87_G24, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U87_G24, 2]))
                {
                    return DEV_PID_INDEX.U87_G24;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U98, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U98, 2]))
                {
                    // U98 rows follow the same order. A complete U87 pair elsewhere in the path
                    // would already have returned.
                    return DEV_PID_INDEX.U98;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U98_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.U98_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U98_BLE, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U98_BLE, 2]))
                {
                    return DEV_PID_INDEX.U98_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U98_BLE_WIN7, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U98_BLE_WIN7, 2]))
                {
                    return DEV_PID_INDEX.U98_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U98_G24, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.U98_G24, 2]))
                {
                    return DEV_PID_INDEX.U98_G24;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M75F, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M75F, 2]))
                {
                    // M75F and the SK75 rows that follow it are the last ordinary five-row
                    // families before the grouped branches.
                    return DEV_PID_INDEX.M75F;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M75F_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.M75F_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M75F_BLE, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M75F_BLE, 2]))
                {
                    return DEV_PID_INDEX.M75F_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M75F_BLE_WIN7, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M75F_BLE_WIN7, 2]))
                {
                    return DEV_PID_INDEX.M75F_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M75F_G24, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.M75F_G24, 2]))
                {
                    return DEV_PID_INDEX.M75F_G24;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK75, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK75, 2]))
                {
                    // SK75 rows are tested only after every M75F row has failed. A path holding
                    // complete pairs from both returns an M75F value.
                    return DEV_PID_INDEX.SK75;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK75_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.SK75_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK75_BLE, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK75_BLE, 2]))
                {
                    return DEV_PID_INDEX.SK75_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK75_BLE_WIN7, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK75_BLE_WIN7, 2]))
                {
                    return DEV_PID_INDEX.SK75_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK75_G24, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK75_G24, 2]))
                {
                    // SK75_G24 is the last single-model branch before the two grouped tests below.
                    return DEV_PID_INDEX.SK75_G24;
                }

                else if ((strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_Mix96, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_Mix96, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_Mix64, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_Mix64, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_SK68, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_SK68, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_SK98, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_SK98, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_SK87, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_SK87, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_96MAX, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_96MAX, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_ONLY, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_ONLY, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_ONLY_V2, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_ONLY_V2, 2])))
                {
                    // Eight pairs are joined with ||, so the first complete pair ends the test.
                    // All eight give the single value FENVAVO_PRO_ONLY, and the result does not
                    // show which pair matched. With && inside each pair and || between them, a
                    // group that fails costs at least eight and at most sixteen Contains calls.
                    // Mix96, Mix64 and the other model families are tested above, so a path
                    // holding both a family's own pair and its FENVAVO_PRO pair returns the
                    // family's own value.
                    return DEV_PID_INDEX.FENVAVO_PRO_ONLY;
                }
                else if ((strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_Mix96, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_Mix96, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_M64F, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_M64F, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_MOON65, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_MOON65, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_BG64M, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_BG64M, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_LT64, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_LT64, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_ID68, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_ID68, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_LT67, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_LT67, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_M75F, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_M75F, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_SK75, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_SK75, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_M96F, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_M96F, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_U87, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_U87, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_U98, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_U98, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_Mix64, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_Mix64, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_GD96, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_GD96, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_MixSe64, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_MixSe64, 2])) ||
                         (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_ONLY, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_ONLY, 2])))
                {
                    // Sixteen pairs are joined as in the group above, and any complete pair gives
                    // BraveRel_Max_ONLY. A failing group costs between sixteen and thirty-two
                    // Contains calls. The families tested earlier win over their BraveRel_Max
                    // pairs. GD96_G24 is tested further down, though, so a path holding the
                    // complete BraveRel_Max_GD96 pair returns here even if it also holds the
                    // GD96_G24 pair.
                    return DEV_PID_INDEX.BraveRel_Max_ONLY;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK68, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK68, 2]))
                {
                    // SK68 comes after both grouped branches. A path that also holds the complete
                    // FENVAVO_PRO_SK68 pair returns FENVAVO_PRO_ONLY instead of SK68.
                    return DEV_PID_INDEX.SK68;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK68_IAP, PID_index]))
                {
                    // This is reached when the SK68 pair and both groups failed. The PID string
                    // alone is enough here.
                    return DEV_PID_INDEX.SK68_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK68_BLE, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK68_BLE, 2]))
                {
                    return DEV_PID_INDEX.SK68_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK68_BLE_WIN7, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK68_BLE_WIN7, 2]))
                {
                    return DEV_PID_INDEX.SK68_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GAS68, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GAS68, 2]))
                {
                    // GAS68 has four rows, with no G24 test. Its rows other than the IAP row need
                    // both columns.
                    return DEV_PID_INDEX.GAS68;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GAS68_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.GAS68_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GAS68_BLE, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GAS68_BLE, 2]))
                {
                    return DEV_PID_INDEX.GAS68_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GAS68_BLE_WIN7, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GAS68_BLE_WIN7, 2]))
                {
                    return DEV_PID_INDEX.GAS68_BLE_WIN7;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_PRO_IAP, PID_index]))
                {
                    // The IAP rows for FENVAVO_PRO and BraveRel come only here, after the SK68 and
                    // GAS68 rows. Like all IAP rows, they need the PID string alone.
                    return DEV_PID_INDEX.FENVAVO_PRO_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_IAP, PID_index]))
                {
                    // BraveRel_IAP precedes BraveRel_Max_IAP, so a path holding both PID strings
                    // returns BraveRel_IAP.
                    return DEV_PID_INDEX.BraveRel_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel_Max_IAP, PID_index]))
                {
                    // This is the last IAP row tied to the grouped branches, and it is reached
                    // only when the FENVAVO_PRO_IAP and BraveRel_IAP strings are both absent.
                    return DEV_PID_INDEX.BraveRel_Max_IAP;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro64, PID_index]))
                {
                    // From Pro64 through SK61, every row, BLE rows included, is matched on the PID
                    // column only. One identifier in the path selects the row.
                    return DEV_PID_INDEX.Pro64;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro64_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.Pro64_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro64_BLE, PID_index]))
                {
                    // The BLE row here needs no column 2 match, unlike the BLE rows of the Mix96
                    // to SK75 families above.
                    return DEV_PID_INDEX.Pro64_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro64_BLE_WIN7, PID_index]))
                {
                    return DEV_PID_INDEX.Pro64_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GD64S, PID_index]))
                {
                    // GD64S rows are tested before GD64SE rows. A path holding PID strings of both
                    // returns a GD64S value.
                    return DEV_PID_INDEX.GD64S;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GD64S_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.GD64S_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GD64S_BLE, PID_index]))
                {
                    return DEV_PID_INDEX.GD64S_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GD64S_BLE_WIN7, PID_index]))
                {
                    return DEV_PID_INDEX.GD64S_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GD64SE, PID_index]))
                {
                    // GD64SE has only plain and IAP rows in this method, and both are
                    // single-condition tests.
                    return DEV_PID_INDEX.GD64SE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GD64SE_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.GD64SE_IAP;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mon65, PID_index]))
                {
                    // Mon65 rows have their own table rows, separate from the MOON65 rows tested
                    // far above. They are matched on the PID string alone.
                    return DEV_PID_INDEX.Mon65;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mon65_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.Mon65_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mon65_BLE, PID_index]))
                {
                    return DEV_PID_INDEX.Mon65_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Mon65_BLE_WIN7, PID_index]))
                {
                    return DEV_PID_INDEX.Mon65_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK61, PID_index]))
                {
                    // SK61 is the last family of single-condition rows before the two-condition
                    // Pro96 tests.
                    return DEV_PID_INDEX.SK61;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK61_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.SK61_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK61_BLE, PID_index]))
                {
                    return DEV_PID_INDEX.SK61_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK61_BLE_WIN7, PID_index]))
                {
                    return DEV_PID_INDEX.SK61_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96, 2]))
                {
                    // Pro96 goes back to requiring both the PID string and the column 2 string for
                    // every row except its IAP row.
                    return DEV_PID_INDEX.Pro96;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.Pro96_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96_BLE, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96_BLE, 2]))
                {
                    return DEV_PID_INDEX.Pro96_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96_BLE_WIN7, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96_BLE_WIN7, 2]))
                {
                    return DEV_PID_INDEX.Pro96_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96MAX, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96MAX, 2]))
                {
                    // Pro96MAX rows come after every Pro96 row. A complete Pro96 pair in the same
                    // path returns a Pro96 value.
                    return DEV_PID_INDEX.Pro96MAX;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96MAX_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.Pro96MAX_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96MAX_BLE, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96MAX_BLE, 2]))
                {
                    return DEV_PID_INDEX.Pro96MAX_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96MAX_BLE_WIN7, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro96MAX_BLE_WIN7, 2]))
                {
                    return DEV_PID_INDEX.Pro96MAX_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GD96_G24, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.GD96_G24, 2]))
                {
                    // GD96_G24 is the only GD96 row with a branch of its own here, and it needs a
                    // complete pair.
                    return DEV_PID_INDEX.GD96_G24;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK98, PID_index]))
                {
                    // SK98 rows are single-condition and come before the SK98MAX rows below. A
                    // path holding PID strings of both returns an SK98 value.
                    return DEV_PID_INDEX.SK98;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK98_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.SK98_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK98_BLE, PID_index]))
                {
                    return DEV_PID_INDEX.SK98_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK98_BLE_WIN7, PID_index]))
                {
                    return DEV_PID_INDEX.SK98_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro84, PID_index]))
                {
                    // Pro84 and Pro84_2 are separate rows, and each has its own IAP row. Both
                    // plain rows are tested before either IAP row.
                    return DEV_PID_INDEX.Pro84;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro84_2, PID_index]))
                {
                    return DEV_PID_INDEX.Pro84_2;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro84_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.Pro84_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro84_2_IAP, PID_index]))
                {
                    // This is reached only when the Pro84, Pro84_2 and Pro84_IAP PID strings are
                    // all absent from the path.
                    return DEV_PID_INDEX.Pro84_2_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro84_BLE, PID_index]))
                {
                    return DEV_PID_INDEX.Pro84_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro84_BLE_WIN7, PID_index]))
                {
                    return DEV_PID_INDEX.Pro84_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK108, PID_index]))
                {
                    // SK108 is tested before SK108MAX, and both plain rows are tested before their
                    // IAP rows. A path holding the SK108 PID string returns SK108 whatever else it
                    // holds.
                    return DEV_PID_INDEX.SK108;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK108MAX, PID_index]))
                {
                    // This is reached only when the SK108 PID string is absent, so SK108MAX is
                    // recognised only without it.
                    return DEV_PID_INDEX.SK108MAX;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK108_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.SK108_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK108MAX_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.SK108MAX_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK108_BLE, PID_index]))
                {
                    return DEV_PID_INDEX.SK108_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK108_BLE_WIN7, PID_index]))
                {
                    return DEV_PID_INDEX.SK108_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87, PID_index]))
                {
                    // SK87 rows come before SK87MAX rows, and all of them are single-condition
                    // tests.
                    return DEV_PID_INDEX.SK87;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.SK87_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87_BLE, PID_index]))
                {
                    return DEV_PID_INDEX.SK87_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87_BLE_WIN7, PID_index]))
                {
                    return DEV_PID_INDEX.SK87_BLE_WIN7;
                }
               
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87MAX, PID_index]))
                {
                    // This is reached only when no SK87 row matched. SK87MAX then has two IAP
                    // rows, tried in order.
                    return DEV_PID_INDEX.SK87MAX;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87MAX_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.SK87MAX_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87MAX_2_IAP, PID_index]))
                {
                    // The second SK87MAX IAP row is reached only when the SK87MAX_IAP PID string
                    // is absent.
                    return DEV_PID_INDEX.SK87MAX_2_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87MAX_BLE, PID_index]))
                {
                    return DEV_PID_INDEX.SK87MAX_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK87MAX_BLE_WIN7, PID_index]))
                {
                    return DEV_PID_INDEX.SK87MAX_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK98MAX, PID_index]))
                {
                    // This is reached only when no SK98 row's PID string is in the path.
                    return DEV_PID_INDEX.SK98MAX;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK98MAX_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.SK98MAX_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK98MAX_BLE, PID_index]))
                {
                    return DEV_PID_INDEX.SK98MAX_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.SK98MAX_BLE_WIN7, PID_index]))
                {
                    return DEV_PID_INDEX.SK98MAX_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro21, PID_index]))
                {
                    // Pro21 rows precede Pro17 rows, and both families use PID-only tests.
                    return DEV_PID_INDEX.Pro21;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro21_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.Pro21_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro21_BLE, PID_index]))
                {
                    return DEV_PID_INDEX.Pro21_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro21_BLE_WIN7, PID_index]))
                {
                    return DEV_PID_INDEX.Pro21_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro17, PID_index]))
                {
                    // Pro17 is the last single-condition family before the final two-condition
                    // branches.
                    return DEV_PID_INDEX.Pro17;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro17_IAP, PID_index]))
                {
                    return DEV_PID_INDEX.Pro17_IAP;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro17_BLE, PID_index]))
                {
                    return DEV_PID_INDEX.Pro17_BLE;
                }
                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.Pro17_BLE_WIN7, PID_index]))
                {
                    return DEV_PID_INDEX.Pro17_BLE_WIN7;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_MINI_ONLY, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_MINI_ONLY, 2]))
                {
                    // This needs its own complete pair and comes long after the FENVAVO_PRO group,
                    // which returns FENVAVO_PRO_ONLY for any of its pairs.
                    return DEV_PID_INDEX.FENVAVO_MINI_ONLY;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_MINI_V2, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.FENVAVO_MINI_V2, 2]))
                {
                    // The V2 row is tested after FENVAVO_MINI_ONLY, so a path holding both
                    // complete pairs returns FENVAVO_MINI_ONLY.
                    return DEV_PID_INDEX.FENVAVO_MINI_V2;
                }

                else if (strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel, PID_index]) && strTempPath.Contains(CalvaTecSeries[(int)DEV_PID_INDEX.BraveRel, 2]))
                {
                    // BraveRel is the last named branch. Its IAP row and the BraveRel_Max rows
                    // were tested earlier, so they win if their strings are also in the path.
                    return DEV_PID_INDEX.BraveRel;
                }

            }

            // A null or empty path, and any path that no branch matched, ends here with NO_DEVICE
            // as the single fallback value.
            return DEV_PID_INDEX.NO_DEVICE;
        }
    }
}
