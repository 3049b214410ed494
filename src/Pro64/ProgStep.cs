/*
 * Presents one step of a ProgKey as a DataGridView row. It reads the ProgKey's parallel arrays at
 * the step index given to the constructor and writes edits back into that same shared ProgKey.
 */
using System;
using System.ComponentModel;



namespace RenraDex.Keyboard.Pro64
{
	//For DataGridView Show Data
	public class ProgStep : INotifyPropertyChanged
	{
		private ProgKey prog;
		private int curstep;
		private int m_step;
		//实现INotifyPropertyChanged接口，来使数据源属性修改时能够同步显示 
        internal void NotifyPropertyChanged(string info)
        {
         	PropertyChangedEventHandler handler = this.PropertyChanged;
         	if (handler != null)
        	{
				handler(this, new PropertyChangedEventArgs(info));
			}
		}

        public event PropertyChangedEventHandler PropertyChanged;

		//构造函数 												 	
		public ProgStep(ProgKey pk, int curstep)
		{
			this.prog = pk;
			this.curstep = curstep;
			// Step is shown one-based, so curstep 0 appears as step 1.
			this.Step = this.curstep + 1;
		}

		//主要用于步骤序号的显示
		public int Step
		{
			//主要用于dataGrid界面数据的的显示
			get 
			{ 
				return this.m_step;
 			}
			set
			{ 
				this.m_step = value; 
			}
		}
		public string Name
		{
			//主要用于dataGrid界面数据的的显示
			get
			{
				// Type 0 takes the label from the step's row and column, and type 1 from its mouse
				// button index; any other type throws.
				if (this.prog.type[this.curstep] == 0) //Keyboard
					return KeyList.keyStr[this.prog.keyRow[this.curstep], this.prog.keyCol[this.curstep]];
				else if (this.prog.type[this.curstep] == 1)//Mouse
					return KeyList.mouseStr[this.prog.mouseButton[this.curstep]];
				else
					throw new Exception("wrong key type");
			}
		}
		public string Status
		{
			//主要用于dataGrid界面数据的的显示
			get
			{
				if (this.prog.status[this.curstep] == 1)
					return "UP";
				else
					return "DWN";
			}
		}
		public string Interval
		{
			//界面显示时调用
			get
			{
				return this.prog.interval[this.curstep].ToString();
			}
			//修改界面数据时调用
			set
			{
				// The text must parse to a value from 0 to 65535, or Convert throws before the
				// array is written and no change is raised.
				this.prog.interval[this.curstep] = Convert.ToUInt16(value);
				//界面显示数据更新  
	            NotifyPropertyChanged("Interval");
			}
		}
	}
}
