/*
 * Length-and-pointer pair describing an unmanaged byte blob inside a PropVariant.
 */
using System;

namespace NativeInterop
{
    internal struct BlobData
    {
        public int Length;

        public IntPtr Data;
    }
}
