/*
 * Holds a single integer command code, RST, equal to one.
 */
using System;

namespace RenraDex.Helper
{
    class DeviceCommand
    {
        public const Int32 RST = 1;
    }
}
