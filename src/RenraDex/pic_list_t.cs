using System;

namespace RenraDex
{

    /// <summary>
    /// Binary serialization stores the public fields as they are, so renaming a field or changing
    /// its type breaks saved data.
    /// </summary>
    [Serializable]
    public class pic_t
	{
		public UInt16 uid;					// 下载的图片ID编号
		public string path;                   // 保存的路径和名称
		public pic_type_t type;				// 图片类型，1：上发码；2：下发码
		public pic_t()
		{
		}
	}

    [Serializable]
    public class pic_list_t
	{
		public uint uid;			// 版本号
		/// <summary>
		/// Kept apart from pic.Length; writers must keep the two in step.
		/// </summary>
		public int picCount;    // 图片的数目
		public pic_t[] pic;
		public pic_list_t()
		{
		}
	}
}
