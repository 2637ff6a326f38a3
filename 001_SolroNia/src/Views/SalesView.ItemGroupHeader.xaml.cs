/*
 * Builds two pieces of the sales page's user interface in code. A tap handler on the main layout
 * resets the header spacing on short tablets, closes the keyboard popup, hides the category list
 * and takes focus from the item filter box. A grid factory builds the header for an item group: a
 * bound quantity total, a bound name and a thin bar underneath.
 */
using System.Threading.Tasks;
using SolroNia.Model;
using SolroNia.Utility;
using SolroNia.ViewModels;
using FormsControls.Base;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    public partial class SalesView : ContentPage, IAnimationPage
    {
        #region FIELDS
        #endregion

        #region PROPERTIES  
        #endregion
        private void AddUnfocusTapGesture()
        {
            //Unfocus filterItemText when click screen
            var tapGestureRecognizer = new TapGestureRecognizer();
            // The handler does not need the tap's sender or arguments, so any tap on the layout
            // has the same effect.
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                // Spacing is only written when it is not already zero, so repeated taps do not
                // reassign it.
                if (DeviceHelper.IsShortTablet() && Header.Spacing != 0)
                {
                    Header.Spacing = 0;
                }
                // The popup is closed on the main thread through a background task. The handler
                // does not wait for it, so the category list is hidden and the filter box
                // unfocused before the popup is closed.
                _ = Task.Factory.StartNew(() => Device.BeginInvokeOnMainThread(() =>
                {
                    PopupHelper.ClosePopupUIInAbsoluteLayout(ContentAbsolute, "keyboard");
                }));
                listViewCategory.IsVisible = false;
                filterItemText.Unfocus();
            };
            // The recognizer goes on SalesMain, so a tap anywhere on that layout triggers the
            // handler.
            SalesMain.GestureRecognizers.Add(tapGestureRecognizer);
        }

        #region METHODS

        #region Method Header
        /// <summary>
        /// Header template showing the summed quantity and the name of an item
        /// </summary>
        private Grid CreateItemGroupHeaderView()
        {
            // Row 0 fills the height and row 1 is 1 unit tall. The columns are 0, 40 and star
            // wide, so column 1 holds the quantity and column 2 takes the rest of the width.
            Grid gridHeader = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(1) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0) },
                    new ColumnDefinition { Width = new GridLength(40) },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Label lbl_SumQtyItems = new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HeightRequest = 60,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(lbl_SumQtyItems, 0);
            Grid.SetColumn(lbl_SumQtyItems, 1);
            // The binding paths come from nameof on CategoryViewModel, so renaming those members
            // also updates the paths. The format adds thousands separators and up to two decimals:
            // 1234.5 shows as "1,234.5" and 3 as "3".
            lbl_SumQtyItems.SetBinding(Label.TextProperty, new Binding
            {
                Path = nameof(Model.CustomObject.CategoryViewModel.SumQtyItem),
                StringFormat = "{0:#,##0.##}"
            });
            // The total's visibility comes from its own bound flag, so hiding it leaves column 1
            // empty while the name stays.
            lbl_SumQtyItems.SetBinding(Label.IsVisibleProperty, new Binding
            {
                Path = nameof(Model.CustomObject.CategoryViewModel.Visible_SumQtyItem)
            });
            gridHeader.Children.Add(lbl_SumQtyItems);
            Label lbl_ItemName = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(lbl_ItemName, 0);
            Grid.SetColumn(lbl_ItemName, 2);
            lbl_ItemName.SetBinding(Label.TextProperty, new Binding
            {
                Path = nameof(Model.CustomObject.CategoryViewModel.name)
            });
            gridHeader.Children.Add(lbl_ItemName);
            // The gray frame is 30 wide and 0.5 high, centered in row 1, and has no column set.
            Frame img_Barcode = new Frame
            {
                BackgroundColor = Color.Gray,
                HeightRequest = 0.5,
                WidthRequest = 30,
                HorizontalOptions =LayoutOptions.Center

            };
            Grid.SetRow(img_Barcode, 1);
            gridHeader.Children.Add(img_Barcode);
            return gridHeader;
        }
        #endregion
        #endregion

    }
}
