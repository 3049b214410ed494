/*
 * Holds one serializable record of an index, a full name, a file name, a mode byte and an unsigned
 * id. Setting the Mode, Index or FileName property raises PropertyChanged with that property's
 * name.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace RenraDex
{
    [Serializable]
    public class MixButtomAssociate
    {
        public const int MODE = 13;
        public UInt32 uid;
        public int index;
        public string full_name;
        public string file_name;

        /// <summary>
        /// The constructor assigns fields directly, so no PropertyChanged events fire, and uid
        /// keeps its default of zero.
        /// </summary>
        public MixButtomAssociate(int index, string full_name, string file_name, byte mode) {
            this.index = index;
            this.full_name = full_name;
            this.file_name = file_name;
            this.mode = mode;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public byte mode;

        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public byte Mode
        {
            get { return this.mode; }
            set
            {
                // The event fires only when the value actually changes; Index works the same way.
                if (mode != value)
                {
                    this.mode = value;
                    this.OnPropertyChanged("Mode");
                }
            }
        }

        public string FileName
        {
            get
            {
                // An empty file name is reported as the two-character text backslash-n, because
                // the verbatim literal keeps the backslash. A null name is returned as null.
                if (file_name == "") return @"\n";
                else return this.file_name;
            }
            set
            {
                // Unlike Mode and Index, this setter raises the event on every assignment, even
                // when the value is equal.
                this.file_name = value;
                this.OnPropertyChanged("FileName");
            }
        }

        public int Index
        {
            get { return this.index; }
            set
            {
                if (index != value)
                {
                    this.index = value;
                    this.OnPropertyChanged("Index");
                }
            }
        }
    }
}
