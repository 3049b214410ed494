/*
 * Wraps one step of a ProgKey as a bindable row. It keeps the shared macro and a zero-based index,
 * and exposes a one-based Step plus display strings read from the macro's parallel arrays.
 * Interval writes go straight into the shared array and raise PropertyChanged.
 */
using System;
using System.ComponentModel;

namespace RenraDex.Keyboard.BraveRel_Max;

public class ProgStep : INotifyPropertyChanged
{
	private ProgKey progKey;

	private int curStep;

	private int step;

	public event PropertyChangedEventHandler PropertyChanged;

	internal void OnPropertyChanged(string propertyName)
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	public ProgStep(ProgKey pk, int curstep)
	{
		progKey = pk;
		curStep = curstep;
		Step = curStep + 1;
	}

	public int Step
	{
		get { return step; }
        set { step = value; }
    }

	public string Name
	{
		get
		{
			// Type 0 looks up a key name by row and column, type 1 a mouse button name; any other
			// type throws.
			if (progKey.type[curStep] == 0)
			{
				return KeyList.keyStr[progKey.keyRow[curStep], progKey.keyCol[curStep]];
			}
			if (progKey.type[curStep] == 1)
			{
				return KeyList.mouseStr[progKey.mouseButton[curStep]];
			}
			throw new Exception("判定错误类型");
		}
	}

	public string Status
	{
		get
		{
			// Status 1 shows as pressed, and every other value shows as released.
			if (progKey.status[curStep] == 1)
			{
				return "按下";
			}
			return "弹起";
		}
	}

	public string Interval
	{
		get
		{
			return progKey.interval[curStep].ToString();
		}
		set
		{
			// Convert.ToUInt16 throws on non-numeric text or values above 65535, so the array is
			// left unchanged in that case.
			progKey.interval[curStep] = Convert.ToUInt16(value);
			OnPropertyChanged("Interval");
		}
	}
}
