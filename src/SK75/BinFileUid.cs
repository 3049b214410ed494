using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// Reads the device uid stored in a memory file written by NavigationViewModel.MemToBinFile (a serialized object
    /// with a public uid field).
    /// </summary>
    public static class BinFileUid
    {
        public static uint Read(string path)
        {
            using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                object mem = new BinaryFormatter().Deserialize(stream);
                return Convert.ToUInt32(mem.GetType().GetField("uid").GetValue(mem));
            }
        }
    }
}
