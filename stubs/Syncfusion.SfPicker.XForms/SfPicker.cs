// Stand-in for Syncfusion's SfPicker (package not served here): a multi-column picker shown while
// IsOpen is true. ItemsSource is a list of columns (each a list of values); SelectedItem holds
// one chosen value per column (a Picker per column writes into it); OK raises OkButtonClicked and
// closes, Cancel only closes. Written from how the app calls it.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfPicker.XForms
{
    // The arguments of OkButtonClicked; the app reads nothing from them.
    public class SelectionChangedEventArgs : EventArgs
    {
    }

    public class SfPicker : ContentView
    {
        public static readonly BindableProperty IsOpenProperty =
            BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPicker), false,
                propertyChanged: (b, o, n) => ((SfPicker)b).IsVisible = (bool)n);

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(SfPicker), null,
                propertyChanged: (b, o, n) => ((SfPicker)b).Build());

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(ObservableCollection<object>), typeof(SfPicker), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfPicker)b).Build());

        private readonly StackLayout columns = new StackLayout { Orientation = StackOrientation.Horizontal };

        public SfPicker()
        {
            IsVisible = false;
            var ok = new Button { Text = "OK" };
            ok.Clicked += (s, e) =>
            {
                IsOpen = false;
                OkButtonClicked?.Invoke(this, new SelectionChangedEventArgs());
            };
            var cancel = new Button { Text = "Cancel" };
            cancel.Clicked += (s, e) => IsOpen = false;
            Content = new StackLayout { Children = { columns, new StackLayout { Orientation = StackOrientation.Horizontal, Children = { cancel, ok } } } };
        }

        public event EventHandler<SelectionChangedEventArgs> OkButtonClicked;

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public ObservableCollection<object> SelectedItem
        {
            get { return (ObservableCollection<object>)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        private void Build()
        {
            columns.Children.Clear();
            if (ItemsSource == null)
            {
                return;
            }
            for (int i = 0; i < ItemsSource.Count; i++)
            {
                int column = i;
                var picker = new Picker { ItemsSource = ItemsSource[i] as IList, StyleId = "column" + i };
                if (SelectedItem != null && column < SelectedItem.Count)
                {
                    picker.SelectedItem = SelectedItem[column];
                }
                picker.SelectedIndexChanged += (s, e) =>
                {
                    if (SelectedItem != null && column < SelectedItem.Count && picker.SelectedItem != null)
                    {
                        SelectedItem[column] = picker.SelectedItem;
                    }
                };
                columns.Children.Add(picker);
            }
        }
    }
}
