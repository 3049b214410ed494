using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;

namespace USBLib
{
    /// <summary>
    /// A HID device's attributes and capabilities, read through hid.dll.
    /// </summary>
    public class HidDevice
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct HIDD_ATTRIBUTES
        {
            public int Size;
            public ushort VendorID;
            public ushort ProductID;
            public ushort VersionNumber;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct HIDP_CAPS
        {
            public short Usage;
            public short UsagePage;
            public short InputReportByteLength;
            public short OutputReportByteLength;
            public short FeatureReportByteLength;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public short[] Reserved;
            public short NumberLinkCollectionNodes;
            public short NumberInputButtonCaps;
            public short NumberInputValueCaps;
            public short NumberInputDataIndices;
            public short NumberOutputButtonCaps;
            public short NumberOutputValueCaps;
            public short NumberOutputDataIndices;
            public short NumberFeatureButtonCaps;
            public short NumberFeatureValueCaps;
            public short NumberFeatureDataIndices;
        }

        public HIDD_ATTRIBUTES Attributes;

        public HIDP_CAPS Capabilities;

        [DllImport("hid.dll", SetLastError = true)]
        private static extern bool HidD_GetAttributes(SafeFileHandle hidDeviceObject, ref HIDD_ATTRIBUTES attributes);

        [DllImport("hid.dll", SetLastError = true)]
        private static extern bool HidD_GetPreparsedData(SafeFileHandle hidDeviceObject, ref IntPtr preparsedData);

        [DllImport("hid.dll", SetLastError = true)]
        private static extern int HidP_GetCaps(IntPtr preparsedData, ref HIDP_CAPS capabilities);

        [DllImport("hid.dll", SetLastError = true)]
        private static extern bool HidD_FreePreparsedData(IntPtr preparsedData);

        [DllImport("hid.dll", SetLastError = true)]
        private static extern bool HidD_FlushQueue(SafeFileHandle hidDeviceObject);

        /// <summary>Reads vendor id, product id and version; attributes.Size must be set first.</summary>
        public static bool GetAttributes(SafeFileHandle handle, ref HIDD_ATTRIBUTES attributes)
        {
            return HidD_GetAttributes(handle, ref attributes);
        }

        /// <summary>The report lengths and usages of the device; all zero when they can't be read.</summary>
        public HIDP_CAPS GetDeviceCapabilities(SafeFileHandle handle)
        {
            HIDP_CAPS caps = new HIDP_CAPS();
            IntPtr preparsedData = IntPtr.Zero;
            if (HidD_GetPreparsedData(handle, ref preparsedData))
            {
                HidP_GetCaps(preparsedData, ref caps);
                HidD_FreePreparsedData(preparsedData);
            }
            return caps;
        }

        public string FormatCapabilities(HIDP_CAPS caps)
        {
            return string.Format("Usage {0:X4}, UsagePage {1:X4}, Input {2}, Output {3}, Feature {4}",
                caps.Usage, caps.UsagePage, caps.InputReportByteLength, caps.OutputReportByteLength, caps.FeatureReportByteLength);
        }

        /// <summary>Drops the input reports queued before the handle is used.</summary>
        public void InitializeHandle(SafeFileHandle handle)
        {
            HidD_FlushQueue(handle);
        }
    }
}
