using SolroNia.Utility;
using FormsControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace SolroNia.Views
{
    public partial class SettingView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Builds list cells whose only content is a centered label showing the bound item's Label
        /// property.
        /// </summary>
        private sealed class SettingLabelItemTemplate
        {
            internal object[] parentValues;
            internal SettingView root;

            /// <summary>
            /// Returns a new ViewCell on each call, so no view instances are shared between cells;
            /// the label binds by path, so its text comes from whatever object is the cell's
            /// BindingContext.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // The second row is one unit high and nothing is placed in it, which leaves a thin
                // strip under the label, while the star row takes the remaining height.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                var label = new Label();
                Grid.SetRow(label, 0);
                label.VerticalTextAlignment = TextAlignment.Center;
                label.TextColor = new Color(0d, 0.47843137383461, 1d, 1d);
                label.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                label.HorizontalTextAlignment = TextAlignment.Center;
                label.SetBinding(Label.TextProperty, "Label");
                grid.Children.Add(label);

                var cell = new ViewCell { View = grid };
                return cell;
            }
        }

        private sealed partial class SettingDetailTemplate
        {
            internal object[] parentValues;
            internal SettingView root;
        }
    }
}
