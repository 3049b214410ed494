using System.ComponentModel;

namespace RenraDex.Keyboard.Pro84
{
    /// <summary>
    /// Row view of one step of a ProgKey for an editable list; it reads and writes the shared
    /// ProgKey arrays at index curstep.
    /// </summary>
    public class ProgStep : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        internal void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private ProgKey pk;
        private int curstep;

        public ProgStep(ProgKey pk, int curstep)
        {
            this.pk = pk;
            this.curstep = curstep;
            // Step is the 1-based number shown to the user; curstep stays the 0-based index into
            // the arrays.
            this.Step = this.curstep + 1;
        }
        private int step;
        public int Step
        {
            get { return this.step; }
            set { this.step = value; }
        }
        public string Name
        {
            get
            {
                if (this.pk.type[this.curstep] == 0)
                {
                    return KeyList.keyStr[this.pk.keyRow[this.curstep], this.pk.keyCol[this.curstep]];
                }
                else if (this.pk.type[this.curstep] == 1)
                {
                    return KeyList.mouseStr[this.pk.mouseButton[this.curstep]];
                }
                // Only types 0 (keyboard key) and 1 (mouse button) have a display name; any other
                // value throws.
                throw new System.Exception("wrong progkey name: pkType isn't between 0-1");
            }
        }
        public string Status
        {
            get
            {
                if (this.pk.status[this.curstep] == 1)
                    return "有效";
                return "无效";
            }
        }
        public string Interval
        {
            get
            {
                return pk.interval[curstep].ToString();
            }
            // Convert.ToUInt16 throws on text that is not a number or is outside 0 to 65535, so
            // the stored interval is left unchanged.
            set
            {
                pk.interval[curstep] = System.Convert.ToUInt16(value);
                NotifyPropertyChanged("Interval");
            }
        }
    }
}
