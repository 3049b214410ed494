using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using RenraDex;
using RenraDex.Keyboard.MOON65;
using Xunit;

namespace RenraDex.Tests
{
    // MOON65: its key table, the rule of the init reassembly, and the rows its pages write.
    public class MOON65Tests
    {
        // A MOON65 whose page is open: rows land in the device's rings.
        private static USBLib.UsbDevice Open()
        {
            USBLib.UsbDevice dev = (USBLib.UsbDevice)FormatterServices.GetUninitializedObject(typeof(USBLib.UsbDevice));
            dev.sendBuf.data = new byte[512, 20];
            dev.naviSendBuf.data = new byte[8, 20];
            NavigationViewModel nav = NavigationViewModel.Instance = new NavigationViewModel();
            nav.fastConnList.Add(new FastConn("moon65") { hidDev = dev });
            nav.conn_index = 0;
            return dev;
        }

        private static byte[] Row(USBLib.UsbDevice.DataBuffer buf, int row, int count)
        {
            byte[] r = new byte[count];
            for (int i = 0; i < count; i++) r[i] = buf.data[row, i];
            return r;
        }

        [Fact]
        public void KeyTableGivesEachKeyItsDeviceRowAndColumn()
        {
            byte row = 3, col = 7;
            Assert.True(KeyList.is_phy_key(row, col));
            KeyList.app_to_phy_index(ref row, ref col);
            Assert.Equal(new byte[] { 2, 7 }, new[] { row, col });
            Assert.Equal("J", KeyList.KEY_CHAR_LIST[3, 7]);
        }

        // A key code's label is the label at the row and column the code table gives: Z, B, comma, slash.
        [Fact]
        public void BottomRowKeyCodesGiveTheirOwnLabels()
        {
            foreach (var (code, label) in new[] { (90, "Z"), (66, "B"), (188, ","), (191, "/") })
                Assert.Equal(label, KeyList.KEY_CHAR_LIST[KeyList.VK_TO_INDEX[code, 0], KeyList.VK_TO_INDEX[code, 1]]);
        }

        [Fact]
        public void FunctionRowNavigationKeysAndUnmappedCodesAreNoDeviceKeys()
        {
            Assert.False(KeyList.is_phy_key(0, 2));
            Assert.False(KeyList.is_phy_key(2, 16));
            Assert.False(KeyList.is_phy_key(255, 3));
        }

        [Fact]
        public void NumpadEnterIsToldFromEnter()
        {
            byte row = 3, col = 13;
            KeyList.pad_enter_detect(13, ref row, ref col);
            Assert.Equal(new byte[] { 3, 13 }, new[] { row, col });
            KeyList.pad_enter_detect(0x10D, ref row, ref col);
            Assert.Equal(new byte[] { 4, 20 }, new[] { row, col });
        }

        // HidRcvProc, which copies each 12-byte packet of an init reply to (index - 1) * 12 in its struct, touches
        // WPF types and can't run under Mono; this is the rule it copies by.
        [Fact]
        public void InitReplyPacketIsCopiedOnlyWhereItFitsItsStruct()
        {
            MethodInfo fits = typeof(NavigationViewModel).GetMethod("CopyFits", BindingFlags.NonPublic | BindingFlags.Static);
            int lightCfg = Marshal.SizeOf(typeof(light_cfg_t));

            Assert.True((bool)fits.Invoke(null, new object[] { 12, 6, lightCfg }));
            Assert.False((bool)fits.Invoke(null, new object[] { 24, 6, lightCfg }));
            Assert.False((bool)fits.Invoke(null, new object[] { 12, 12, lightCfg }));
        }

        [Fact]
        public void ComboKeyListsItsTriggerKeysAndItsMediaAction()
        {
            combo_key cbk = new combo_key(new uint[] { 0, 0x200 | 0x1000, 0, 0, 0 }, 0, key_mode_t.MEDIA, null, null,
                new media_key(1, (byte)media_key_value.MEDIA_KEY_01_PLAY_PAUSE));

            Assert.Equal("Tab；Q", cbk.TrigText);
            Assert.Equal("▷||", cbk.CMDText);
        }

        [Fact]
        public void SettingsAndGlobalLightingGoOutAsTwoNavigationRows()
        {
            USBLib.UsbDevice dev = Open();
            NavigationViewModel nav = NavigationViewModel.Instance;
            nav.KeyDelay = 6;
            nav.IsWinLock = 1;
            nav.Bright = 90;
            nav.PageThread_Proc();

            Assert.Equal(new byte[] { 0x08, 0x02, 0, 0, 0, 6, 0, 1 }, Row(dev.naviSendBuf, 0, 8));
            Assert.Equal(new byte[] { 0x08, 0x11, 0, 0, 0, 90 }, Row(dev.naviSendBuf, 1, 6));
            Assert.Equal(2, dev.naviSendBuf.writeAddr);
        }

        [Fact]
        public void NavigationRingWrapsAtEightRows()
        {
            USBLib.UsbDevice dev = Open();
            dev.naviSendBuf.writeAddr = 7;
            NavigationViewModel.Instance.NAVI_OFF_SAVE_CMD();

            Assert.Equal(new byte[] { 0x08, 0xF2 }, Row(dev.naviSendBuf, 7, 2));
            Assert.Equal(0, dev.naviSendBuf.writeAddr);
        }

        [Fact]
        public void IapModeGoesToTheFirstKeyboardWhenNoPageIsOpen()
        {
            USBLib.UsbDevice dev = Open();
            NavigationViewModel.Instance.conn_index = -1;
            NavigationViewModel.Instance.IAP_MODE_CMD();

            Assert.Equal(new byte[] { 0x08, 0xDD }, Row(dev.naviSendBuf, 0, 2));
        }

        [Fact]
        public void BacklightGradientRowCarriesModeAndSpeed()
        {
            USBLib.UsbDevice dev = Open();
            NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;
            MB_GradientViewModel.Instance.GradientSpeed = 0x0123;
            MB_GradientViewModel.Instance.PageThread_Proc();

            Assert.Equal(new byte[] { 0x08, 0x05, 0x04, 0, 0x23, 0x01 }, Row(dev.sendBuf, 0, 6));
        }

        [Fact]
        public void LightStripRowCarriesItsMode()
        {
            USBLib.UsbDevice dev = Open();
            NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
            MC_GradientViewModel.Instance.GradientSpeed = 0x0200;
            MC_GradientViewModel.Instance.PageThread_Proc();

            Assert.Equal(new byte[] { 0x08, 0x0B, 0, 0x04, 0x00, 0x02 }, Row(dev.sendBuf, 0, 6));
        }

        // Switching circle sync on closes the open effect page (SUB_CLOSE) and gives navigation back.
        [Fact]
        public void CircleSyncClosesTheOpenEffectPage()
        {
            var nav = NavigationViewModel.Instance = new NavigationViewModel();
            var circle = MixCircleViewModel.Instance;
            circle.PageCmd.Execute("MC_BREATH");
            MC_BreathViewModel.Instance.LoadedCmd.Execute(null);
            nav.MC_Sync = 1;
            Assert.True(circle.IsNaviEnabled);
            Assert.False(MC_BreathViewModel.Instance.IsEnabled);
        }
    }
}
