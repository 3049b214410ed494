/*
 * Three WPF pages share one pattern. Each binds to a single shared view-model instance and
 * forwards its Loaded and Unloaded events to that view model's commands. When a storyboard
 * completes, each page runs PageCmd on the shared MixCircleViewModel with 16896.
 */
namespace RenraDex.Keyboard.Pro84
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media.Animation;

    public partial class MC_GradientView : Page
    {
        public MC_GradientView()
        {
            this.InitializeComponent();
            // Because this is a shared instance, every MC_GradientView binds to the same state,
            // which persists across page instances.
            DataContext = MC_GradientViewModel.Instance;
            // WPF can raise Loaded and Unloaded more than once per page as it enters and leaves
            // the visual tree, so these commands run per event, not once per construction.
            Loaded += (s, e) => MC_GradientViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_GradientViewModel.Instance.UnloadedCmd.Execute(null);

        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // The same value goes to PageCmd from all three pages, so each storyboard ending leads
            // to the same page command.
            MixCircleViewModel.Instance.PageCmd.Execute(16896);
        }
    }

    public partial class MC_NormallyView : Page
    {
        public MC_NormallyView()
        {
            // InitializeComponent must run first, because cpNormally below is created by it.
            this.InitializeComponent();
            DataContext = MC_NormallyViewModel.Instance;
            Loaded += (s, e) => MC_NormallyViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_NormallyViewModel.Instance.UnloadedCmd.Execute(null);

            // Two-way with PropertyChanged: every colour change in the picker writes NormallyColor on
            // the shared MC_NormallyViewModel at once, and changes made there repaint the picker,
            // so all views using that instance stay in sync.
            this.cpNormally.SetBinding(ColorControl.ColorControlPanel.SelectBrushProperty,
                new Binding()
                {
                    Source = MC_NormallyViewModel.Instance,
                    Path = new PropertyPath("NormallyColor"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // This matches the other two pages' handlers.
            MixCircleViewModel.Instance.PageCmd.Execute(16896);
        }
    }

    public partial class MC_StarView : Page
    {
        public MC_StarView()
        {
            this.InitializeComponent();
            DataContext = MC_StarViewModel.Instance;
            Loaded += (s, e) => MC_StarViewModel.Instance.LoadedCmd.Execute(null);
            Unloaded += (s, e) => MC_StarViewModel.Instance.UnloadedCmd.Execute(null);

        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // This matches the other two pages' handlers.
            MixCircleViewModel.Instance.PageCmd.Execute(16896);
        }
    }
}
