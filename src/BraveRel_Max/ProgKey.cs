/*
 * Stores a macro as parallel per-step arrays, plus repeat settings and press counters. The sized
 * constructor allocates each array to the given length, while the parameterless one leaves them
 * null. Clone copies the header fields and duplicates the arrays.
 */
using System;

namespace RenraDex.Keyboard.BraveRel_Max;

[Serializable]
public class ProgKey
{
	public const int MAX_PROG_STEP = 1000;

	public ushort step; //宏步骤数
	public byte isRoll; //是否为连发模式
	public ushort rollDelay; //连发间隔
	public uint[] interval;
	public byte[] type;
	public byte[] keyCol;
	public byte[] keyRow;
	public byte[] mouseButton;
	public byte[] status;
	public Int32 upCnt; //按键抬起计数
	public Int32 downCnt; //按键按下计数

	public ProgKey(ushort step)
	{
		// Arrays are sized by the argument, but the step field itself stays 0 until assigned.
		interval = new uint[step];
		type = new byte[step];
		keyCol = new byte[step];
		keyRow = new byte[step];
		mouseButton = new byte[step];
		status = new byte[step];
	}

	public ProgKey Clone()
	{
		ProgKey new_progkey = new ProgKey();
        new_progkey.step = this.step;
        new_progkey.isRoll = this.isRoll;
        new_progkey.rollDelay = this.rollDelay;
        // With step at 0 the copy keeps null arrays; otherwise each array is cloned, and since
        // elements are value types the copy is independent.
        if (this.step > 0)
		{
			new_progkey.interval = (uint[])this.interval.Clone();
			new_progkey.type = (byte[])this.type.Clone();
			new_progkey.keyCol = (byte[])this.keyCol.Clone();
			new_progkey.keyRow = (byte[])this.keyRow.Clone();
			new_progkey.mouseButton = (byte[])this.mouseButton.Clone();
			new_progkey.status = (byte[])this.status.Clone();
		}
		return new_progkey;
	}

	public ProgKey()
	{
	}
}
