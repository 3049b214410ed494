using System;

namespace RenraDex.Keyboard.MixSe64;

/// <summary>
/// 模块按键
/// </summary>
[Serializable]
public class ModKey
{
    /// <summary>
    /// 类型，包含鼠标、键盘、多媒体、disable
    /// </summary>
    public byte type;

    /// <summary>
    /// 列
    /// </summary>
    public byte keyCol;

    /// <summary>
    /// 行
    /// </summary>
    public byte keyRow;

    /// <summary>
    /// 鼠标按键,type为鼠标按键有效
    /// </summary>
    public byte mouseButton;

    /// <summary>
    /// type为mouse move 有效
    /// </summary>
    public ushort mouseX;

    /// <summary>
    /// type为mouse move 有效
    /// </summary>
    public ushort mouseY;

    /// <summary>
    /// type为mouse wheel有效
    /// </summary>
    public byte mouseWheel;

    /// <summary>
    /// 模式，也是有8种
    /// </summary>
    public byte mode;

    /// <summary>
    /// 连发间隔,连发模式有效
    /// </summary>
    public ushort interval;

    /// <summary>
    /// Every field is a value type, so a memberwise copy leaves the clone fully independent of the
    /// source.
    /// </summary>
    public ModKey Clone()
    {
        return new ModKey
        {
            type = type,
            keyCol = keyCol,
            keyRow = keyRow,
            mouseButton = mouseButton,
            mouseX = mouseX,
            mouseY = mouseY,
            mouseWheel = mouseWheel,
            mode = mode,
            interval = interval
        };
    }
}

/// <summary>
/// 程序按键
/// </summary>
[Serializable]
public class ProgKey
{
    /// <summary>
    /// Upper bound for step, so it is also the largest per-step array a ProgKey should hold.
    /// </summary>
    public const int MAX_PROG_STEP = 360;

    /// <summary>
    /// 程序长度，ushort总长度，不超过360
    /// </summary>
    public ushort step;

    /// <summary>
    /// 是否支持按键轮询，需要连续的一轮动作
    /// </summary>
    public byte isRoll;

    /// <summary>
    /// 一个轮询执行完毕后延时，只有开启轮询必须延时
    /// </summary>
    public ushort rollDelay;

    /// <summary>
    /// step 决定数组大小
    /// </summary>
    public uint[] interval;
    /// <summary>
    /// type包含mouse，key多媒体，没有disable
    /// </summary>
    public byte[] type;

    /// <summary>
    /// col值对应key的索引值，mouse click的索引值
    /// </summary>
    public byte[] keyCol;

    /// <summary>
    /// row值对应key的索引值，mouse move的步数
    /// </summary>
    public byte[] keyRow;

    /// <summary>
    /// type为mouse的有效
    /// </summary>
    public byte[] mouseButton;

    /// <summary>
    /// 按键状态：DOWN UP PRESS RELEASE
    /// </summary>
    public byte[] status;
    /// <summary>
    /// These counters are not copied by Clone, so a cloned ProgKey starts with both at zero.
    /// </summary>
    public int upCnt;
    public int downCnt;

    /// <summary>
    /// 构造时就带入了Step
    /// </summary>
    /// <param name="step"></param>
    public ProgKey(ushort step)
    {
        // All six per-step arrays get the same length here; the other code indexes them in
        // parallel by step number. This constructor does not set the step field, so the caller
        // must set it to match.
        this.interval = new uint[step];
        this.type = new byte[step];
        this.keyCol = new byte[step];
        this.keyRow = new byte[step];
        this.mouseButton = new byte[step];
        this.status = new byte[step];
    }
    /// <summary>
    /// Leaves every array null, so step must stay 0 or Clone will dereference null arrays.
    /// </summary>
    public ProgKey()
    {
    }

    public ProgKey Clone()
    {
        var temp = new ProgKey
        {
            step = this.step,
            isRoll = this.isRoll,
            rollDelay = this.rollDelay
        };
        // With step 0 the arrays are skipped and the clone keeps null arrays, even if the source
        // had allocated them.
        if (this.step > 0)
        {
            // Array.Clone copies the elements, so changing the clone's steps does not affect the
            // source.
            temp.interval = this.interval.Clone() as uint[];
            temp.type = this.type.Clone() as byte[];
            temp.keyCol = this.keyCol.Clone() as byte[];
            temp.keyRow = this.keyRow.Clone() as byte[];
            temp.mouseButton = this.mouseButton.Clone() as byte[];
            temp.status = this.status.Clone() as byte[];
        }
        return temp;
    }
}

[Serializable]
public class MediaKey
{
    /// <summary>
    /// 多媒体案件索引
    /// </summary>
    public byte index;
    /// <summary>
    /// MediaKey() defaults to index 1 and data 0.
    /// </summary>
    public byte data;

    public MediaKey Clone()
    {
        return new MediaKey() { index = this.index, data = this.data };
    }

    public MediaKey(byte index, byte data)
    {
        this.index = index;
        this.data = data;
    }

    /// <summary>
    /// Index 1 rather than 0 is the default for a new media key.
    /// </summary>
    public MediaKey()
    {
        this.index = 1;
        this.data = 0;
    }
}

/// <summary>
/// 最基础的数据结构
/// </summary>
[Serializable]
public class Key
{
    /// <summary>
    /// 模式，0默认键值，1多媒体，2模块按键，3回放宏
    /// </summary>
    public byte mode;
    /// <summary>
    /// 换行时的锁定判定
    /// </summary>
    public byte locked;
    /// <summary>
    /// 模块对象
    /// </summary>
    public ModKey mod;
    /// <summary>
    /// 程序对象
    /// </summary>
    public ProgKey prog;
    /// <summary>
    /// 多媒体对象
    /// </summary>
    public MediaKey media;
}

/// <summary>
/// 整个文件的架构
/// </summary>
[Serializable]
public class FullKeyProg
{
    public uint uid;
    public uint allStep;
    public Key[,] key;

    /// <summary>
    /// The 5 by 14 default grid matches the physical range that IsPhyKey accepts after
    /// AppToPhyIndex; every cell gets a Key, so no cell is ever null.
    /// </summary>
    public FullKeyProg()
    {
        this.key = new Key[5, 14];
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 14; j++)
            {
                this.key[i, j] = new Key();
            }
        }
    }
    /// <summary>
    /// Every cell is filled as in the default constructor; a count of 0 gives an empty grid.
    /// </summary>
    public FullKeyProg(byte row_cnt, byte col_cnt)
    {
        this.key = new Key[row_cnt, col_cnt];
        for (int i = 0; i < row_cnt; i++)
        {
            for (int j = 0; j < col_cnt; j++)
            {
                this.key[i, j] = new Key();
            }
        }
    }
}
