using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.UserControl
{
    /// <summary>
    /// A key cell of the key-programming pages. The layout places it at AppRow/AppCol of the page
    /// grid and gives the key's PhyRow/PhyCol on the device. A click toggles IsSelected (one key
    /// of the grid is selected at a time), then runs the Command with the cell as parameter. The
    /// cell shows its Mode as its colour, and its selection (or a held key or mouse button) as a
    /// highlighted border.
    /// </summary>
    public class ProgKeyboardButton : Button
    {
        private bool isKeyDown, isMouseDown, isSelected, isLocked, progFlagVisible;
        private ProgMode mode;

        public byte AppRow { get; set; }
        public byte AppCol { get; set; }
        public byte PhyRow { get; set; }
        public byte PhyCol { get; set; }
        public KeyStyle CurStyle { get; set; }

        public bool IsKeyDown { get => isKeyDown; set { isKeyDown = value; ShowState(); } }
        public bool IsMouseDown { get => isMouseDown; set { isMouseDown = value; ShowState(); } }
        public bool IsSelected { get => isSelected; set { isSelected = value; ShowState(); } }
        public bool IsLocked { get => isLocked; set { isLocked = value; ShowState(); } }
        public bool ProgFlagVisible { get => progFlagVisible; set { progFlagVisible = value; ShowState(); } }
        public ProgMode Mode { get => mode; set { mode = value; ShowState(); } }

        protected override void OnClick()
        {
            if (Parent is Panel grid)
            {
                foreach (var other in grid.Children.OfType<ProgKeyboardButton>())
                    if (other != this) other.IsSelected = false;
            }
            IsSelected = !IsSelected;
            base.OnClick();
        }

        private void ShowState()
        {
            Brush modeBrush = null;
            switch (mode)
            {
                case ProgMode.Prog: modeBrush = Brushes.Orange; break;
                case ProgMode.Media: modeBrush = Brushes.MediumPurple; break;
                case ProgMode.Hot: modeBrush = Brushes.IndianRed; break;
                case ProgMode.Change: modeBrush = Brushes.SeaGreen; break;
            }
            if (modeBrush == null) ClearValue(BackgroundProperty); else Background = modeBrush;

            if (isSelected || isKeyDown || isMouseDown) BorderBrush = Brushes.DodgerBlue;
            else ClearValue(BorderBrushProperty);
            BorderThickness = new Thickness(progFlagVisible ? 3 : 1);
            Opacity = isLocked ? 0.5 : 1.0;
        }
    }
}
