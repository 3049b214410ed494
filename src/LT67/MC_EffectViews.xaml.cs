/*
 * Ten code-behind pages, one per lighting effect, each wired the same way to its own singleton
 * view model. Each constructor builds the XAML tree and makes that view model's shared Instance
 * the DataContext. It then forwards the page's Loaded and Unloaded events to the view model's
 * LoadedCmd and UnloadedCmd. Seven pages also bind their color panel's SelectBrush two-way to a
 * view model property whose name comes from LThelper.GetL; Gradient, Star and Stream have no such
 * binding. When a page's storyboard completes, it runs MixCircleViewModel's PageCmd with the same
 * argument on every page.
 */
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
            // InitializeComponent must run first because it creates cpBlink and the other named
            // elements, so binding or touching them before this line would hit null fields.
            InitializeComponent();
            // Instance is one shared view model, so each new MC_BlinkView object sees the state
            // left by the previous one rather than fresh defaults.
            DataContext = MC_BlinkViewModel.Instance;
            // Loaded fires each time the page enters the visual tree, so LoadedCmd runs on every
            // visit, paired with UnloadedCmd when the page leaves; both commands get a null
            // parameter.
            Loaded += (s, e) => MC_BlinkViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BlinkViewModel.Instance.UnloadedCmd.Execute(null);
            // TwoWay with PropertyChanged writes every brush the user picks straight into the view
            // model, and changes made on the view model push back into the panel. The property
            // name is fetched at run time from LThelper.GetL, so a key that names no property
            // gives only a binding trace message, not a compile error or exception.
            cpBlink.SetBinding(ColorControlPanel.SelectBrushProperty, new Binding() { Source = MC_BlinkViewModel.Instance, Path = new PropertyPath(LThelper.GetL(33170)), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }

        /// <summary>
        /// Completion handler for a storyboard that asks MixCircleViewModel to change page, passing
        /// the string LThelper.GetL returns for this key. Each of the ten effect pages passes the
        /// same key, so all of them lead to the same page command result.
        /// </summary>
        private void OnStoryboardCompleted(object sender, EventArgs e)
        {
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
            DataContext = MC_BreathViewModel.Instance;
            // Same pairing as the blink page: each load and unload of this page runs the shared
            // breath view model's commands.
            Loaded += (s, e) => MC_BreathViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BreathViewModel.Instance.UnloadedCmd.Execute(null);
            // Breath color picks go to this page's own view model property, which is named through
            // a different GetL key than the blink page uses.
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
            DataContext = MC_BumpViewModel.Instance;
            Loaded += (s, e) => MC_BumpViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_BumpViewModel.Instance.UnloadedCmd.Execute(null);
            // A brush set here lands on MC_BumpViewModel.Instance, so it is kept when this page is
            // unloaded and loaded again.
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
        public MC_GradientView()
        {
            InitializeComponent();
            // This constructor binds no color panel, so from here the view model gets just the
            // Loaded and Unloaded commands.
            DataContext = MC_GradientViewModel.Instance;
            Loaded += (s, e) => MC_GradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_GradientViewModel.Instance.UnloadedCmd.Execute(null);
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
            DataContext = MC_HorseViewModel.Instance;
            Loaded += (s, e) => MC_HorseViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_HorseViewModel.Instance.UnloadedCmd.Execute(null);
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
            DataContext = MC_LazerViewModel.Instance;
            Loaded += (s, e) => MC_LazerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_LazerViewModel.Instance.UnloadedCmd.Execute(null);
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
            DataContext = MC_NormallyViewModel.Instance;
            Loaded += (s, e) => MC_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_NormallyViewModel.Instance.UnloadedCmd.Execute(null);
            // The brush written here lives on the singleton, so any other code reading
            // MC_NormallyViewModel.Instance sees the latest pick at once.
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
        public MC_StarView()
        {
            InitializeComponent();
            // Star, like Gradient and Stream, sets its DataContext and forwards lifecycle commands
            // but binds no color panel in code.
            DataContext = MC_StarViewModel.Instance;
            Loaded += (s, e) => MC_StarViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_StarViewModel.Instance.UnloadedCmd.Execute(null);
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
        public MC_StreamView()
        {
            InitializeComponent();
            DataContext = MC_StreamViewModel.Instance;
            Loaded += (s, e) => MC_StreamViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_StreamViewModel.Instance.UnloadedCmd.Execute(null);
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
            DataContext = MC_TimerViewModel.Instance;
            Loaded += (s, e) => MC_TimerViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_TimerViewModel.Instance.UnloadedCmd.Execute(null);
            cpTimer.SetBinding(ColorControlPanel.SelectBrushProperty, new Binding() { Source = MC_TimerViewModel.Instance, Path = new PropertyPath(LThelper.GetL(117724)), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }

        /// <summary>
        /// The timer page's handler matches all the others, so changing the page command argument
        /// means changing it in all ten handlers.
        /// </summary>
        private void OnStoryboardCompleted(object sender, EventArgs e)
        {
            MixCircleViewModel.Instance.PageCmd.Execute(LThelper.GetL(16896));
        }
    }
}
