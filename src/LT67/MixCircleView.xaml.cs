using ColorControl;
using RenraDex.Core;
using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace RenraDex.Keyboard.LT67
{
    // ───────────────────────────────────────────────────────────────
    // 闪光页面
    // ───────────────────────────────────────────────────────────────
    public partial class MC_BlinkView : Page
    {
        public MC_BlinkView()
        {
            InitializeComponent();
            // This runs after InitializeComponent because cpBlink is only created there. The path
            // string comes from LThelper.GetL at runtime, so renaming the view-model property must
            // be matched in that lookup or the binding fails silently. The source is the shared
            // Instance, so every MC_BlinkView edits the same settings.
            cpBlink.SetBinding(ColorControlPanel.SelectBrushProperty, new Binding() { Source = MC_BlinkViewModel.Instance, Path = new PropertyPath(LThelper.GetL(33170)), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }

        /// <summary>
        /// Renaming this handler requires the same change in the XAML Completed attribute, or the
        /// markup compile fails.
        /// </summary>
        private void OnStoryboardCompleted(object sender, EventArgs e)
        {
            // Raised by the sbPage storyboard's Completed event, which is wired in the XAML. Every
            // effect page passes this same argument to the same command, so the panel switch
            // doesn't depend on which effect finished.
            MixCircleViewModel.Instance.PageCmd.Execute(LThelper.GetL(16896));
        }
    }

    // ───────────────────────────────────────────────────────────────
    // 呼吸页面
    // ───────────────────────────────────────────────────────────────
    public partial class MC_BreathView : Page
    {
        public MC_BreathView()
        {
            InitializeComponent();
            // TwoWay with PropertyChanged pushes every picker change to the view model at once,
            // not on lost focus, and lets view-model changes move the picker back.
            cpBreath.SetBinding(ColorControlPanel.SelectBrushProperty, new Binding() { Source = MC_BreathViewModel.Instance, Path = new PropertyPath(LThelper.GetL(22530)), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }

        private void OnStoryboardCompleted(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute(LThelper.GetL(16896));
        }
    }

    // ───────────────────────────────────────────────────────────────
    // 碰撞页面
    // ───────────────────────────────────────────────────────────────
    public partial class MC_BumpView : Page
    {
        public MC_BumpView()
        {
            InitializeComponent();
            // Same pattern as the blink page. The path is looked up by its own key, so each effect
            // binds to its own property.
            cpBump.SetBinding(ColorControlPanel.SelectBrushProperty, new Binding() { Source = MC_BumpViewModel.Instance, Path = new PropertyPath(LThelper.GetL(112630)), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }

        private void OnStoryboardCompleted(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute(LThelper.GetL(16896));
        }
    }

    // ───────────────────────────────────────────────────────────────
    // 渐变页面
    // ───────────────────────────────────────────────────────────────
    public partial class MC_GradientView : Page
    {
        /// <summary>
        /// This page has no colour picker in its XAML, so no binding is set. Only the storyboard
        /// handler applies.
        /// </summary>
        public MC_GradientView()
        {
            InitializeComponent();
        }

        private void OnStoryboardCompleted(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute(LThelper.GetL(16896));
        }
    }

    // ───────────────────────────────────────────────────────────────
    // 跑马灯页面
    // ───────────────────────────────────────────────────────────────
    public partial class MC_HorseView : Page
    {
        public MC_HorseView()
        {
            InitializeComponent();
            cpHorse.SetBinding(ColorControlPanel.SelectBrushProperty, new Binding() { Source = MC_HorseViewModel.Instance, Path = new PropertyPath(LThelper.GetL(116960)), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }

        private void OnStoryboardCompleted(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute(LThelper.GetL(16896));
        }
    }

    // ───────────────────────────────────────────────────────────────
    // 激光页面
    // ───────────────────────────────────────────────────────────────
    public partial class MC_LazerView : Page
    {
        public MC_LazerView()
        {
            InitializeComponent();
            cpLazer.SetBinding(ColorControlPanel.SelectBrushProperty, new Binding() { Source = MC_LazerViewModel.Instance, Path = new PropertyPath(LThelper.GetL(117126)), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }

        private void OnStoryboardCompleted(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute(LThelper.GetL(16896));
        }
    }

    // ───────────────────────────────────────────────────────────────
    // 常亮页面
    // ───────────────────────────────────────────────────────────────
    public partial class MC_NormallyView : Page
    {
        public MC_NormallyView()
        {
            InitializeComponent();
            // This page's XAML has a picker but no cbIsCustomRGB button, unlike the other picker
            // pages.
            cpNormally.SetBinding(ColorControlPanel.SelectBrushProperty, new Binding() { Source = MC_NormallyViewModel.Instance, Path = new PropertyPath(LThelper.GetL(20778)), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }

        private void OnStoryboardCompleted(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute(LThelper.GetL(16896));
        }
    }

    // ───────────────────────────────────────────────────────────────
    // 星光页面
    // ───────────────────────────────────────────────────────────────
    public partial class MC_StarView : Page
    {
        /// <summary>
        /// No colour picker here, so only the storyboard handler applies.
        /// </summary>
        public MC_StarView()
        {
            InitializeComponent();
        }

        private void OnStoryboardCompleted(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute(LThelper.GetL(16896));
        }
    }

    // ───────────────────────────────────────────────────────────────
    // 数据流页面
    // ───────────────────────────────────────────────────────────────
    public partial class MC_StreamView : Page
    {
        /// <summary>
        /// No colour picker here, so only the storyboard handler applies.
        /// </summary>
        public MC_StreamView()
        {
            InitializeComponent();
        }

        private void OnStoryboardCompleted(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute(LThelper.GetL(16896));
        }
    }

    // ───────────────────────────────────────────────────────────────
    // 计时页面
    // ───────────────────────────────────────────────────────────────
    public partial class MC_TimerView : Page
    {
        public MC_TimerView()
        {
            InitializeComponent();
            // Must stay after InitializeComponent, since cpTimer is null before it. The binding
            // writes straight into the shared MC_TimerViewModel.Instance.
            cpTimer.SetBinding(ColorControlPanel.SelectBrushProperty, new Binding() { Source = MC_TimerViewModel.Instance, Path = new PropertyPath(LThelper.GetL(117724)), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }

        private void OnStoryboardCompleted(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute(LThelper.GetL(16896));
        }
    }
}
