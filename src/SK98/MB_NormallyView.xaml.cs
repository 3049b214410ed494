using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RenraDex.Keyboard.SK98
{
    /// <summary>
    /// MB_NormallyView.xaml 的交互逻辑
    /// </summary>
    public partial class MB_NormallyView : Page
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MB_NormallyView()
        {
            // 实体化
            InitializeComponent();
            DataContext = MB_NormallyViewModel.Instance;
            Loaded += (s, e) => MB_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MB_NormallyViewModel.Instance.UnloadedCmd.Execute(null);

            // 绑定
            cpNormally.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty,
                new Binding()
                {
                    Source = MB_NormallyViewModel.Instance,
                    Path = new PropertyPath($"NormallyColor"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                });
        }

        /// <summary>
        /// 页面退出动画完成响应函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Storyboard_Completed_D(object sender, EventArgs e)
        {
            // Raised when sbExit finishes. The colour panel's TwoWay binding has already written
            // each pick to MB_NormallyViewModel.NormallyColor as it changed, so moving to the empty
            // page keeps the chosen brush.
            MixButtomViewModel.Instance.PageCmd.Execute(MixButtomPageCmd.SUB_CLOSE_OVER.ToString());
        }
    }
}
