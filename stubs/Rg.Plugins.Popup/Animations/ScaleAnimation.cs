// Stand-in for Rg.Plugins.Popup (package not served here): the popup animation the app sets in
// code and in XAML (PopupPage.Animation). Data only: the values are kept so a host can read
// them, but nothing is animated.
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>
    /// Describes how a popup scales and moves in and out.
    /// </summary>
    public class ScaleAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; } = MoveAnimationOptions.Center;

        public MoveAnimationOptions PositionOut { get; set; } = MoveAnimationOptions.Center;

        public double ScaleIn { get; set; } = 0.8;

        public double ScaleOut { get; set; } = 0.8;

        /// <summary>
        /// Length of the entry animation in milliseconds.
        /// </summary>
        public int DurationIn { get; set; } = 200;

        /// <summary>
        /// Length of the exit animation in milliseconds.
        /// </summary>
        public int DurationOut { get; set; } = 200;

        public Easing EasingIn { get; set; } = Easing.SinOut;

        public Easing EasingOut { get; set; } = Easing.SinIn;

        public bool HasBackgroundAnimation { get; set; } = true;
    }
}
