// Stand-in for Syncfusion's SfPullToRefresh (package not served here): a ContentView that shows
// its PullableContent, with an ActivityIndicator above it while IsRefreshing is true. A pull is a
// downward swipe on the control (a SwipeGestureRecognizer): unless a refresh is running, it sets
// IsRefreshing and raises Refreshing; the app sets IsRefreshing back to false when done. Written
// from how the app calls it.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfPullToRefresh.XForms
{
    public class SfPullToRefresh : ContentView
    {
        public static readonly BindableProperty IsRefreshingProperty =
            BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(SfPullToRefresh), false);

        public static readonly BindableProperty PullableContentProperty =
            BindableProperty.Create(nameof(PullableContent), typeof(View), typeof(SfPullToRefresh), null,
                propertyChanged: (b, o, n) => ((SfPullToRefresh)b).OnPullableContentChanged((View)o, (View)n));

        private readonly StackLayout stack;

        public SfPullToRefresh()
        {
            var indicator = new ActivityIndicator();
            indicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding(nameof(IsRefreshing), source: this));
            indicator.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(IsRefreshing), source: this));
            stack = new StackLayout { Spacing = 0 };
            stack.Children.Add(indicator);
            Content = stack;

            var pull = new SwipeGestureRecognizer { Direction = SwipeDirection.Down };
            pull.Swiped += (sender, e) => OnPulled();
            GestureRecognizers.Add(pull);
        }

        public event EventHandler Refreshing;

        public bool IsRefreshing
        {
            get { return (bool)GetValue(IsRefreshingProperty); }
            set { SetValue(IsRefreshingProperty, value); }
        }

        public View PullableContent
        {
            get { return (View)GetValue(PullableContentProperty); }
            set { SetValue(PullableContentProperty, value); }
        }

        private void OnPulled()
        {
            if (!IsEnabled || IsRefreshing)
            {
                return;
            }
            SetValueFromRenderer(IsRefreshingProperty, true);
            Refreshing?.Invoke(this, EventArgs.Empty);
        }

        private void OnPullableContentChanged(View oldContent, View newContent)
        {
            if (oldContent != null)
            {
                stack.Children.Remove(oldContent);
            }
            if (newContent != null)
            {
                newContent.VerticalOptions = LayoutOptions.FillAndExpand;
                stack.Children.Add(newContent);
            }
        }
    }
}
