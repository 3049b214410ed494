using System;
using System.Windows.Media;
using System.ComponentModel;
using Helpers;

namespace RenraDex
{
	/// <summary>
	/// Does not declare INotifyPropertyChanged, so WPF bindings will not subscribe to
	/// PropertyChanged; handlers must be attached in code.
	/// </summary>
	public class PicData
	{
		public event PropertyChangedEventHandler PropertyChanged;

		void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		private RelayCommand _picClickCmd;
		public RelayCommand PicClickCmd
		{
			get
			{
				return _picClickCmd;
			}
			set
			{
				_picClickCmd = value;
			}
		}

		/// <summary>
		/// Always true, so the command never disables the button and CanExecuteChanged is never
		/// needed.
		/// </summary>
		public bool PicClickCmd_CanExecute(object parameter)
		{
			return true;
		}

		public void PicClickCmd_Execute(object parameter)
		{

			// The click raises a change notice named by the command parameter, so a null parameter
			// throws NullReferenceException here.
			OnPropertyChanged(parameter.ToString());
		}

		/// <summary>
		/// PicType is not a constructor argument and stays at its default until assigned.
		/// </summary>
		public PicData(ushort uid, Brush brush, ImageSource imgSource, int row, int col, string picPath, bool enable)
		{
			this.PicUID = uid;
			this.Brush = brush;
			this.ImgSource = imgSource;
			this.Row = row;
			this.Col = col;
			this.PicPath = picPath;
			this.Enable = enable;
			// Built after the properties are set so each instance owns its own command bound to
			// this object.
			PicClickCmd = new RelayCommand(PicClickCmd_Execute, PicClickCmd_CanExecute);
		}

		private UInt16 _picUID;
		/// <summary>
		/// 图片上传返回的UID
		/// </summary>
		public UInt16 PicUID
		{
			get
			{
				return _picUID;
			}
			// Setters raise no change notice; a bound view will not refresh when a value is
			// changed after binding.
			set
			{
				_picUID = value;
			}
		}

		private pic_type_t _picType;
		/// <summary>
		/// 界面显示图片的类型
		/// </summary>
		public pic_type_t PicType
		{
			get
			{
				return _picType;
			}
			set
			{
				_picType = value;
			}
		}


		private Brush _brush;
		/// <summary>
		/// 右键菜单的编辑选项颜色
		/// </summary>
		public Brush Brush
		{
			get
			{
				return _brush;
			}
			set
			{
				_brush = value;
			}
		}


		private ImageSource _imgSource;
		/// <summary>
		/// 图片资源所在位置
		/// </summary>
		public ImageSource ImgSource
		{
			get
			{
				return _imgSource;
			}
			set
			{
				_imgSource = value;
			}
		}


		private int _row;
		/// <summary>
		/// 图片按钮所在行，从0开始，用于xml的存储和加载
		/// </summary>
		public int Row
		{
			get
			{
				return _row;
			}
			set
			{
				_row = value;
			}
		}


		private int _col;
		/// <summary>
		/// 图片按钮所在列，从0开始，用于xml的存储和加载
		/// </summary>
		public int Col
		{
			get
			{
				return _col;
			}
			set
			{
				_col = value;
			}
		}


		private string _picPath;
		public string PicPath
		{
			get
			{
				return _picPath;
			}
			set
			{
				_picPath = value;
			}
		}


		private bool _enable;
		/// <summary>
		/// 图片是否已经绑定
		/// </summary>
		public bool Enable
		{
			get
			{
				return _enable;
			}
			set
			{
				_enable = value;
			}
		}
	}
}
