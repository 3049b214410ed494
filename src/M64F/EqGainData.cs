namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// Signed bytes let each gain go below zero; main_gain is one-dimensional, gain is a
    /// two-dimensional table.
    /// </summary>
    [System.Serializable]
    public class EqGainData
    {
        public uint uid;
        public sbyte[] main_gain;
        public sbyte[,] gain;
        public EqGainData() { }
    }
}
