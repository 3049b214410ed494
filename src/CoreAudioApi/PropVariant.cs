/*
 * Mirrors the native PROPVARIANT layout so that a property value read from the audio APIs can be
 * turned into a managed object. The variant type tag sits at offset 0 and every payload field
 * overlaps at offset 8, so only the field matching the tag holds meaningful data. The Value getter
 * reads the tag and picks the matching field, and it copies blobs into a new byte array through
 * BlobToBytes.
 */
using System;
using System.Runtime.InteropServices;

namespace CoreAudioApi
{
    #pragma warning disable 649
    [StructLayout(LayoutKind.Explicit)]
    public struct PropVariant
    {
        [FieldOffset(0)] private short vt;
        [FieldOffset(2)] private short wReserved1;
        [FieldOffset(4)] private short wReserved2;
        [FieldOffset(6)] private short wReserved3;
        /// <summary>
        /// All payload fields share offset 8, and the one to read depends on vt.
        /// </summary>
        [FieldOffset(8)] private sbyte cVal;
        [FieldOffset(8)] private byte bVal;
        [FieldOffset(8)] private short iVal;
        [FieldOffset(8)] private ushort uiVal;
        [FieldOffset(8)] private int lVal;
        [FieldOffset(8)] private uint ulVal;
        [FieldOffset(8)] private long hVal;
        [FieldOffset(8)] private ulong uhVal;
        [FieldOffset(8)] private float fltVal;
        [FieldOffset(8)] private double dblVal;
        [FieldOffset(8)] private NativeInterop.BlobData blobVal;
        [FieldOffset(8)] private DateTime date;
        [FieldOffset(8)] private bool boolVal;
        [FieldOffset(8)] private int scode;
        [FieldOffset(8)] private System.Runtime.InteropServices.ComTypes.FILETIME filetime;
        [FieldOffset(8)] private IntPtr ptrVal;
        
        /// <summary>
        /// Copies blobVal.Length bytes one at a time from the unmanaged pointer, so a length of
        /// zero yields an empty array.
        /// </summary>
        internal byte[] BlobToBytes()
        {
            byte[] destination = new byte[blobVal.Length];
            for (int i = 0; i < blobVal.Length; i++)
            {
                destination[i] = Marshal.ReadByte(blobVal.Data, i);
            }

            return destination;
        }

        public object Value
        {
            get
            {
                var variantType = ((VarEnum)vt);
                switch (variantType)
                {
                    case VarEnum.VT_I1:
                        return bVal;
                    case VarEnum.VT_I2:
                        return iVal;
                    case VarEnum.VT_I4:
                        return lVal;
                    case VarEnum.VT_I8:
                        return hVal;
                    case VarEnum.VT_INT:
                        return iVal;
                    case VarEnum.VT_UI4:
                        return ulVal;
                    case VarEnum.VT_LPWSTR:
                        return Marshal.PtrToStringUni(ptrVal);
                    case VarEnum.VT_BLOB:
                        return BlobToBytes();
                }

                // Tags without a case produce a descriptive string instead of throwing, so callers
                // must check the returned object's type.
                return "Unsupported Type " + variantType;
            }
        }
    }
}
