using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;

namespace USBLib
{
    /// <summary>
    /// kernel32 file access to a device path.
    /// </summary>
    public static class NativeFileMethods
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeFileHandle CreateFileW(string fileName, uint desiredAccess, int shareMode, IntPtr securityAttributes, int creationDisposition, int flagsAndAttributes, IntPtr templateFile);

        public static SafeFileHandle CreateFile(string fileName, uint desiredAccess, int shareMode, IntPtr securityAttributes, int creationDisposition, int flagsAndAttributes, int templateFile)
        {
            return CreateFileW(fileName, desiredAccess, shareMode, securityAttributes, creationDisposition, flagsAndAttributes, new IntPtr(templateFile));
        }
    }
}
