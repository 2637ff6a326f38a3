/*
 * Code-behind for a floor-plan page that shows the restaurant's tables and forwards user gestures
 * to a FullServiceViewModel taken from the page's BindingContext. Taps on a table go to
 * TableTappedAsync, and long presses go to SeatOn, each carrying the control's ObjectParameter. On
 * each appearance the page resets the guest count, sets the login name, loads the tables and
 * subscribes to ticket broadcasts that reload them. It unsubscribes from those broadcasts on
 * disappearance. A 10 by 9 grid of bordered cells can be rebuilt, and the pixel width of its first
 * column can be read as a square cell size.
 */
using System;
using System.Linq;
using SolroNia.ControlUI;
using SolroNia.Model.Class.HubConnection;
using SolroNia.Utility;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels;
using FormsControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FullServiceView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Stays null if the BindingContext set during InitializeComponent is not a
        /// FullServiceViewModel, so every handler checks it before use.
        /// </summary>
        private FullServiceViewModel model;
        public const int NumberColums = 10;
        public const int NumberRows = 9;
        public Size m_CurrentTableSize;
        /// <summary>
        /// Set only by DrawTableLayout, always equal to WidthTable, so cells are square.
        /// </summary>
        public double HeightTable;
        public double WidthTable;
        public double Height_GridListTable;

        public double Width_GridListTable;

        /// <summary>
        /// Each read builds a new animation object; the zero duration makes page transitions
        /// immediate.
        /// </summary>
        public IPageAnimation PageAnimation
        {
            get
            {
                return new SlidePageAnimation
                {
                    Duration = AnimationDuration.Zero,

                    Subtype = AnimationSubtype.Default
                };
            }
        }

        public void OnAnimationFinished(bool isPopAnimation)
        {
        }

        public void OnAnimationStarted(bool isPopAnimation)
        {
        }

        #region -- Constructor --

        public FullServiceView()
        {
            try
            {
                // Must run before the BindingContext is read, since the XAML loaded here is what
                // assigns it.
                this.InitializeComponent();
                this.model = BindingContext as FullServiceViewModel;
                listViewAreas.ItemTemplate = LoadDataTemplate();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("FullServiceView on " + nameof(FullServiceView), ex);
                System.Diagnostics.Debug.WriteLine("Oops! Something went wrong!" + ex);
            }
          
        }

        #endregion

        #region -- Private Implementation

        private void InitGridListTables()
        {
            try
            {
                // Removing over a ToList copy avoids changing the Children collection while it is
                // being enumerated.
                if (gridListTables.Children.Count > 0)
                {
                    foreach (var item in gridListTables.Children.ToList())
                    {
                        gridListTables.Children.Remove(item);
                    }
                }

                var numberColums = NumberColums;
                var numberRows = NumberRows;

                var column = 0;

                var row = 0;
                var nunberCell = numberRows * numberColums;
                // The loop fills cells row by row across 90 cells: at i = 9 the cell is column 9,
                // row 0, and column then wraps to 0 while row becomes 1, so i = 10 lands at column
                // 0, row 1 and i = 89 ends at column 9, row 8.
                for (var i = 0; i < nunberCell; i++)
                {
                    var cell = column++;
                    // The row is captured before the wrap check so the last cell of a row is not
                    // placed on the next row.
                    var currentRow = row;
                    if (column == numberColums)
                    {
                        column = 0;
                        row++;
                    }

                    var tableLayout = new Syncfusion.XForms.Border.SfBorder
                    {
                        BorderWidth = 1,
                    };
                    tableLayout.BorderColor = Color.White;

                    this.gridListTables.Children.Add(tableLayout, cell, currentRow);
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("gridListTables_BindingContextChanged on " + nameof(FullServiceView), ex);
            }
        }

        private void DrawTableLayout()
        {
            // ActualWidth is a non-public instance property of ColumnDefinition, so it is read
            // through reflection; Single throws unless exactly one property of that name exists.
            var width = this.gridListTables.ColumnDefinitions[0].GetType().GetProperties(
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Single(
                pi => pi.Name == "ActualWidth").GetValue(this.gridListTables.ColumnDefinitions[0], null);

            // The int cast truncates the rendered width, so a column 73.6 wide gives 73 for both
            // height and width.
            HeightTable = WidthTable = (int)Convert.ToDouble(width);
        }
        #endregion

        #region -- Override --

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back button, so this page cannot be left that
            // way.
            return true;
        }
        #endregion

        #region -- Public Implementation --
        private void WaitingLayout_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (sender == null)
                    return;
                if (model == null)
                    return;

                // If the sender is not a StackLayoutCustom the cast yields null, the
                // ObjectParameter access throws, and the catch only logs it.
                var grid = sender as StackLayoutCustom;
                model.TableTappedAsync(grid.ObjectParameter);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("WaitingLayout_Tapped on " + nameof(FullServiceView), ex);
            }
        }

        private void WaitingLayout_TappedHolding(object sender, EventArgs e)
        {
            try
            {
                if (sender == null)
                    return;
                if (model == null)
                    return;


                var grid = sender as StackLayoutCustom;
                // Unlike the tap handler, a failed cast here passes null to SeatOn instead of
                // throwing.
                model.SeatOn(grid?.ObjectParameter);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("WaitingLayout_TappedHolding on " + nameof(FullServiceView), ex);
            }
        }

        private void TappableLabel_TappedHolding(object sender, EventArgs e)
        {
            try
            {
                if (sender == null)
                    return;
                if (model == null)
                    return;

                var label = sender as TappableLabel;
             
                model.SeatOn(label?.ObjectParameter);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("TappableLabel_TappedHolding on " + nameof(FullServiceView), ex);
            }
        }

        private void TappableLabel_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (sender == null)
                    return;
                if (model == null)
                    return;
               
                var label = sender as TappableLabel;
                model.TableTappedAsync(label.ObjectParameter);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("TappableLabel_Tapped on " + nameof(FullServiceView), ex);
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                // Kept in its own try so a failure in analytics still lets base.OnAppearing and
                // the table load run.
                Analytics.TrackEvent(GetType().ToString());
            }
            catch (Exception ex)
            {
                Analytics.TrackEvent("Error OnAppearing " + GetType().ToString());
                Crashes.TrackError(ex);
            }
            base.OnAppearing();
            try
            {
                if (this.model != null)
                {
                    // The chained assignment gives both guest fields the same zero before the
                    // tables are read.
                    this.model.NumberOfGuestsValue =model.NumberOfGuestsString= 0;
                    this.model.LoginName = AppSettings.Employee?.EmployeeFirstName;
                    // Back from the sale page the tables are read again, and again whenever the
                    // server reports a changed ticket while the floor plan is shown.
                    this.model.LoadTables();
                    // Paired with the Unsubscribe in OnDisappearing, so repeated visits keep only
                    // one live subscription to this message for this page.
                    MessagingCenter.Subscribe<ClsOnBroadCast>(this, "OnBroadCastMessageForSaleReceipts", message => this.model.LoadTables());
                }
               
                // The checkbox is set from the stored setting each time, so it matches AppSettings
                // even after another page changes it.
                this.CheckboxShowServerName.IsChecked = AppSettings.ShowServerName;
            }
            catch { }
        }
        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                MessagingCenter.Unsubscribe<ClsOnBroadCast>(this, "OnBroadCastMessageForSaleReceipts");
            }
            catch (Exception ex)
            {
                Analytics.TrackEvent("Error OnDisappearing " + GetType().ToString());
                Crashes.TrackError(ex);
            }
        }
        #endregion

        private void CheckboxShowServerName_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            // A null IsChecked is stored as false.
            AppSettings.ShowServerName = CheckboxShowServerName.IsChecked.GetValueOrDefault();
            gridListTables_BindingContextChanged(null, null);
        }

        private void ListViewCheckIn_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }
    }
}
