/*
 * Builds the table floor plan for FullServiceView in code, as part of the page's partial class.
 * When the grid's binding context becomes a List<TableModel>, gridListTables_BindingContextChanged
 * clears the grid and adds an SfBorder for each table. Tables are either packed row by row in list
 * order when AppSettings.IsSortedAlphabe is set, or placed in the cell derived from each table's
 * PositionX and PositionY. Each border is coloured from application resources by table status and
 * holds a tappable label, a tappable waiting layout, or a stack of name, server, duration and
 * total labels. gridListTables_LayoutChanged adds square row definitions, each as tall as the
 * first column's actual width, stores that size in WidthTable and HeightTable, then unsubscribes
 * itself once it succeeds. Taps reach both page handlers on the inner views and the view model's
 * TableTappedCommand on the border, each carrying the table's TableID.
 */
using SolroNia.ControlUI;
using SolroNia.Models;
using SolroNia.Utility;
using SolroNia.Utility.Enum;
using SolroNia.ViewModels;
using FormsControls.Base;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syncfusion.XForms.Border;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    public partial class FullServiceView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Rebuilds the grid's children whenever its BindingContext changes. Nothing happens unless
        /// the context is a List&lt;TableModel&gt;, so a null or other value leaves the current
        /// children in place. Any exception is caught and logged below. Causes include a null
        /// Picture, a non-numeric NumberOfGuest, or a page BindingContext that is not a
        /// FullServiceViewModel. After such a failure the grid keeps only the tables drawn before
        /// it.
        /// </summary>
        private void gridListTables_BindingContextChanged(object sender, EventArgs e)
        {
            try
            {
                if (gridListTables.BindingContext is List<TableModel>)
                {
                    if (gridListTables.Children.Count > 0)
                    {
                        // Iterates a ToList copy so that removing items does not change the
                        // collection being enumerated.
                        foreach (var item in gridListTables.Children.ToList())
                        {
                            gridListTables.Children.Remove(item);
                        }
                    }

                    // Draw the tables sorted alphabetically
                    if (AppSettings.IsSortedAlphabe)
                    {
                        // This branch ignores PositionX and PositionY and lays tables out purely
                        // in list order.
                        var lisTables = gridListTables.BindingContext as List<TableModel>;
                        // The column count comes from the grid's own ColumnDefinitions here, while
                        // the positioned branch wraps on NumberColums instead.
                        int CountColumn = gridListTables.ColumnDefinitions.Count;
                        int columnIndex = 0;
                        int rowIndex = 0;
                        lisTables.ForEach(el =>
                        {
                            // Column and row are captured before advancing. With 5 columns, items
                            // 0 to 4 land in row 0 at columns 0 to 4. After item 4, columnIndex
                            // reaches 5 and resets to 0, so item 5 goes to column 0 of row 1.
                            int col = columnIndex++;
                            int row = rowIndex;
                            // With zero column definitions this test never matches after the
                            // increment, so every table lands in row 0 with ever-growing column
                            // indices.
                            if (columnIndex == CountColumn)
                            {
                                columnIndex = 0;
                                rowIndex++;
                            }

                            // Vacant colours are the default, so any status not matched by the
                            // switch keeps them, including Vacant itself.
                            var backgroundColor = (Color)Application.Current.Resources["VacantBackColor"];
                            var fontColor = (Color)Application.Current.Resources["VacantFontColor"];
                            // status 1 Server,3 waiting,4 hold
                            switch (el.Status)
                            {
                                case (int)TableStatus.Server:
                                    backgroundColor = (Color)Application.Current.Resources["ServerdBackColor"];
                                    fontColor = (Color)Application.Current.Resources["ServerdFontColor"];
                                    break;
                                case (int)TableStatus.Printed:
                                    backgroundColor = (Color)Application.Current.Resources["PrintedBackColor"];
                                    fontColor = (Color)Application.Current.Resources["PrintedFontColor"];
                                    break;
                                case (int)TableStatus.Waiting:
                                    backgroundColor = (Color)Application.Current.Resources["WaitingBackColor"];
                                    fontColor = (Color)Application.Current.Resources["WaitingFontColor"];
                                    break;
                                case (int)TableStatus.Hold:
                                    backgroundColor = (Color)Application.Current.Resources["HoldBackColor"];
                                    fontColor = (Color)Application.Current.Resources["HoldFontColor"];
                                    break;
                            }
                            // Every table gets a fresh border with a white one-unit outline and
                            // the status background colour.
                            var border = new SfBorder
                            {
                                BorderWidth = 1,
                            };
                            border.BorderColor = Color.White;
                            border.BackgroundColor = backgroundColor;

                            // Only tables whose Picture is exactly "TableCircle.png" get rounded
                            // corners. Equals is called on Picture itself, so a null Picture
                            // throws and ends drawing through the catch.
                            if (el.Picture.Equals("TableCircle.png"))
                            {
                                border.CornerRadius = 68;
                            }

                            // A vacant table shows only its name. The TappableLabel carries the
                            // TableID in ObjectParameter so the page's tap and hold handlers can
                            // tell which table was touched.
                            if (el.Status == (int)TableStatus.Vacant)
                            {
                                var lbName = new TappableLabel()
                                {
                                    Text = el.TableNameNoPrefix,
                                    TextColor = fontColor,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    FontAttributes = FontAttributes.Bold,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                                    ObjectParameter = el.TableID
                                };
                                // These handlers are in addition to the border's
                                // TableTappedCommand recognizer added further down.
                                lbName.Tapped += TappableLabel_Tapped;
                                lbName.TappedHolding += TappableLabel_TappedHolding;
                                border.Content = lbName;
                            }
                            else if (el.Status == (int)TableStatus.Waiting)
                            {
                                // For a waiting table the whole layout, not its labels, carries
                                // the tap and hold handlers and the TableID, so a touch anywhere
                                // in the cell is handled.
                                var slwait = new StackLayoutCustom()
                                {
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    Spacing = 3
                                };

                                slwait.TappedHolding += WaitingLayout_TappedHolding;
                                slwait.Tapped += WaitingLayout_Tapped;
                                slwait.ObjectParameter = el.TableID;

                                // The name is bold and centred; the duration below it is anchored
                                // toward the top of the remaining space.
                                Label lb1 = new Label()
                                {
                                    Text = el.TableNameNoPrefix,
                                    TextColor = fontColor,
                                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    FontAttributes = FontAttributes.Bold,
                                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                                };
                                slwait.Children.Add(lb1);

                                Label lb2 = new Label()
                                {
                                    Text = el.DurationTime,
                                    TextColor = fontColor,
                                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                                    VerticalOptions = LayoutOptions.StartAndExpand,
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                                };
                                slwait.Children.Add(lb2);

                                border.Content = slwait;
                            }
                            else
                            {
                                // Server, Printed, Hold and any unlisted status get a plain stack
                                // of up to four labels: name, server, duration and total.
                                var sl = new StackLayout
                                {
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                                    Spacing = 3
                                };

                                Label lb1 = new Label()
                                {
                                    Text = el.TableNameNoPrefix,
                                    TextColor = fontColor,
                                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    FontAttributes = FontAttributes.Bold,
                                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                                };

                                // The server label's text is decided below from the employee name
                                // and guest count.
                                Label lb2 = new Label()
                                {
                                    TextColor = fontColor,
                                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                                };

                                // The IsNullOrEmpty test runs first so an empty string never
                                // reaches Convert.ToInt32. A non-numeric value such as "abc"
                                // throws FormatException and is caught below. For example,
                                // NumberOfGuest "4" yields "Name(4)", while "0" shows the name
                                // alone.
                                if (!string.IsNullOrEmpty(el.NumberOfGuest) && Convert.ToInt32(el.NumberOfGuest) > 0)
                                {
                                    lb2.Text = string.Format("{0}({1})", el.EmployeeFirstName, el.NumberOfGuest);
                                }
                                else
                                {
                                    lb2.Text = el.EmployeeFirstName;
                                }

                                Label lb3 = new Label()
                                {
                                    Text = el.DurationTime,
                                    TextColor = fontColor,
                                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                                };
                                // Formats the total as currency for the device culture. For
                                // example, 12.5 under en-US shows "$12.50".
                                Label lb4 = new Label()
                                {
                                    Text = el.TotalAmount.ToString("C", CultureInfo.CurrentCulture),
                                    TextColor = fontColor,
                                    FontAttributes = FontAttributes.Bold,
                                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                                };
                                // Children are added in display order: name, server if enabled,
                                // duration, then total if enabled.
                                sl.Children.Add(lb1);
                                if (AppSettings.ShowServerName)
                                {
                                    sl.Children.Add(lb2);
                                    // The total is pulled up two units when the server line is
                                    // present, tightening the four-line stack.
                                    lb4.Margin = new Thickness(0, -2, 0, 0);
                                }
                                sl.Children.Add(lb3);
                                // The total label is added only when AppSettings.ShowTotalAmount
                                // is false.
                                if (!AppSettings.ShowTotalAmount)
                                {
                                    sl.Children.Add(lb4);
                                }
                                border.Content = sl;
                            }

                            // Every border gets this recognizer regardless of status. The command
                            // is read from the page's BindingContext through an as-cast, so any
                            // other context type yields null and throws here.
                            var tapTableGestureRecognizerLabel = new TapGestureRecognizer();
                            tapTableGestureRecognizerLabel.Command = (BindingContext as FullServiceViewModel).TableTappedCommand;
                            tapTableGestureRecognizerLabel.CommandParameter = el.TableID;
                            border.GestureRecognizers.Add(tapTableGestureRecognizerLabel);

                            // Places the border at the computed column and row of the grid.
                            gridListTables.Children.Add(border, col, row);
                        });
                    }
                    else
                    {
                        // Positioned layout: walks a fixed set of grid cells and fills each one
                        // with whatever table maps to it.
                        int col = 0;
                        int row = 0;
                        // Exactly 90 cells are generated. If NumberColums is 10, they fill rows 0
                        // to 8, matching the 9 row definitions gridListTables_LayoutChanged adds
                        // in this mode.
                        int count = 90;
                        var listtable = gridListTables.BindingContext as List<TableModel>;
                        for (var i = 0; i < count; i++)
                        {
                            // c and r hold this cell's coordinates before col advances. For
                            // example, with NumberColums 10 and i = 10, the previous pass wrapped
                            // col to 0 and set row to 1, so this cell is (0, 1).
                            int c = col++;
                            int r = row;
                            if (col == NumberColums)
                            {
                                col = 0;
                                row += 1;
                            }
                            // Each cell gets a border even if no table maps to it, so the grid
                            // always ends with 90 children, hidden unless a match below makes them
                            // visible.
                            var buttonBorder = new SfBorder();
                            buttonBorder.IsVisible = false;
                            var border = buttonBorder;
                            // The whole table list is scanned for every cell, so the work is 90
                            // times the number of tables.
                            listtable.ForEach(table =>
                            {
                                // Integer division maps a stored position to a cell. PositionX 150
                                // and PositionY 70 give column 2 and row 1. Because C# division
                                // truncates toward zero, small negative positions such as -50 also
                                // give 0. Tables whose cell falls outside the 90 generated cells
                                // are never shown.
                                int x = table.PositionX / 68;
                                int y = table.PositionY / 68;
                                int width = table.Width;
                                int heigth = table.Height;
                                // If two tables map to the same cell, the later one in the list
                                // overwrites the colours and content. The border then also carries
                                // two tap recognizers, and a circular corner radius set by the
                                // earlier table stays.
                                if (x == c && y == r)
                                {
                                    border.IsVisible = true;
                                    var backgroundColor = (Color)Application.Current.Resources["VacantBackColor"];
                                    var fontColor = (Color)Application.Current.Resources["VacantFontColor"];
                                    // status 1 Server,3 waiting,4 hold
                                    switch (table.Status)
                                    {
                                        case (int)TableStatus.Server:
                                            backgroundColor = (Color)Application.Current.Resources["ServerdBackColor"];
                                            fontColor = (Color)Application.Current.Resources["ServerdFontColor"];
                                            break;
                                        case (int)TableStatus.Printed:
                                            backgroundColor = (Color)Application.Current.Resources["PrintedBackColor"];
                                            fontColor = (Color)Application.Current.Resources["PrintedFontColor"];
                                            break;
                                        case (int)TableStatus.Waiting:
                                            backgroundColor = (Color)Application.Current.Resources["WaitingBackColor"];
                                            fontColor = (Color)Application.Current.Resources["WaitingFontColor"];
                                            break;
                                        case (int)TableStatus.Hold:
                                            backgroundColor = (Color)Application.Current.Resources["HoldBackColor"];
                                            fontColor = (Color)Application.Current.Resources["HoldFontColor"];
                                            break;
                                    }
                                    // Styling is applied to the shared cell border rather than a
                                    // new one, because the border was created before the table
                                    // scan.
                                    border.BorderWidth = 1;
                                    border.BorderColor = Color.White;
                                    border.BackgroundColor = backgroundColor;

                                    // Same rounding rule as the sorted branch: only the exact
                                    // "TableCircle.png" picture name rounds the corners, and a
                                    // null Picture throws.
                                    if (table.Picture.Equals("TableCircle.png"))
                                    {
                                        border.CornerRadius = 68;
                                    }

                                    // Assign table name to label
                                    if (table.Status == (int)TableStatus.Vacant)
                                    {
                                        var lbName = new TappableLabel()
                                        {
                                            Text = table.TableNameNoPrefix,
                                            TextColor = fontColor,
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                            HorizontalTextAlignment = TextAlignment.Center,
                                            FontAttributes = FontAttributes.Bold,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                                            ObjectParameter = table.TableID
                                        };
                                        lbName.Tapped += TappableLabel_Tapped;
                                        lbName.TappedHolding += TappableLabel_TappedHolding;
                                        border.Content = lbName;
                                    }
                                    else if (table.Status == (int)TableStatus.Waiting)
                                    {
                                        // As in the sorted branch, the waiting layout itself
                                        // carries the handlers and the TableID.
                                        var slwait = new StackLayoutCustom()
                                        {
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                            Spacing = 3
                                        };

                                        slwait.TappedHolding += WaitingLayout_TappedHolding;
                                        slwait.Tapped += WaitingLayout_Tapped;
                                        slwait.ObjectParameter = table.TableID;

                                        Label lbWaitTableName = new Label()
                                        {
                                            Text = table.TableNameNoPrefix,
                                            TextColor = fontColor,
                                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                                            VerticalOptions = LayoutOptions.CenterAndExpand,
                                            HorizontalTextAlignment = TextAlignment.Center,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            FontAttributes = FontAttributes.Bold,
                                            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                                        };
                                        slwait.Children.Add(lbWaitTableName);

                                        Label lbTime = new Label()
                                        {
                                            Text = table.DurationTime,
                                            TextColor = fontColor,
                                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                                            VerticalOptions = LayoutOptions.StartAndExpand,
                                            HorizontalTextAlignment = TextAlignment.Center,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                                        };
                                        slwait.Children.Add(lbTime);

                                        border.Content = slwait;
                                    }
                                    else
                                    {
                                        // The same four-label stack as the sorted branch, built
                                        // from this matched table.
                                        var sl = new StackLayout
                                        {
                                            VerticalOptions = LayoutOptions.CenterAndExpand,
                                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                                            Spacing = 3
                                        };

                                        Label lb1 = new Label()
                                        {
                                            Text = table.TableNameNoPrefix,
                                            TextColor = fontColor,
                                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                                            HorizontalTextAlignment = TextAlignment.Center,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            FontAttributes = FontAttributes.Bold,
                                            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                                        };

                                        Label lb2 = new Label()
                                        {
                                            TextColor = fontColor,
                                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                                            HorizontalTextAlignment = TextAlignment.Center,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                                        };

                                        // Same guest-count rule as above: empty or zero shows only
                                        // the employee name, and non-numeric text throws and is
                                        // logged.
                                        if (!string.IsNullOrEmpty(table.NumberOfGuest) && Convert.ToInt32(table.NumberOfGuest) > 0)
                                        {
                                            lb2.Text = string.Format("{0}({1})", table.EmployeeFirstName, table.NumberOfGuest);
                                        }
                                        else
                                        {
                                            lb2.Text = table.EmployeeFirstName;
                                        }

                                        Label lb3 = new Label()
                                        {
                                            Text = table.DurationTime,
                                            TextColor = fontColor,
                                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                                            HorizontalTextAlignment = TextAlignment.Center,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                                        };
                                        Label lb4 = new Label()
                                        {
                                            Text = table.TotalAmount.ToString("C", CultureInfo.CurrentCulture),
                                            TextColor = fontColor,
                                            FontAttributes = FontAttributes.Bold,
                                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                                            HorizontalTextAlignment = TextAlignment.Center,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                                        };
                                        sl.Children.Add(lb1);
                                        // The server line and the total follow the same
                                        // AppSettings switches as the sorted branch.
                                        if (AppSettings.ShowServerName)
                                        {
                                            sl.Children.Add(lb2);
                                            lb4.Margin = new Thickness(0, -2, 0, 0);
                                        }
                                        sl.Children.Add(lb3);
                                        if (!AppSettings.ShowTotalAmount)
                                        {
                                            sl.Children.Add(lb4);
                                        }
                                        border.Content = sl;
                                    }

                                    // Added once per matching table, so a cell shared by several
                                    // tables collects several recognizers.
                                    var tapTableGestureRecognizerLabel = new TapGestureRecognizer();
                                    tapTableGestureRecognizerLabel.Command = (BindingContext as FullServiceViewModel).TableTappedCommand;
                                    tapTableGestureRecognizerLabel.CommandParameter = table.TableID;
                                    border.GestureRecognizers.Add(tapTableGestureRecognizerLabel);
                                }
                            });
                            // Added whether or not a table matched, keeping every generated cell
                            // occupied by a border.
                            gridListTables.Children.Add(border, c, r);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and swallowed, so the page stays up with whatever children
                // were added before it.
                Utility.Logs.MireTraOderLogger.Error("gridListTables_BindingContextChanged on FullServiceView", ex);
            }
        }

        /// <summary>
        /// Creates the grid's row definitions from the first column's rendered width, so that rows
        /// match columns in size.
        /// </summary>
        private void gridListTables_LayoutChanged(object sender, EventArgs e)
        {
            try
            {
                // Runs only while the grid still has no rows and already has a binding context.
                // Layout passes before the context is set change nothing and leave the handler
                // subscribed.
                if (gridListTables.RowDefinitions.Count == 0 && gridListTables.BindingContext != null)
                {
                    // Sorted mode adds NumberColums rows, giving as many rows as that value.
                    // Positioned mode always adds 9 rows, matching 90 cells at ten per row.
                    int RowCount = AppSettings.IsSortedAlphabe ? NumberColums : 9;
                    // Reads the non-public ActualWidth property of the first column by reflection.
                    // Single throws unless exactly one property has that name, and
                    // ColumnDefinitions[0] throws when the grid has no columns.
                    var widthCell = gridListTables.ColumnDefinitions[0].GetType().GetProperties(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                                            .Single(pi => pi.Name == "ActualWidth").GetValue(gridListTables.ColumnDefinitions[0], null);
                    // The boxed width is turned into a double through ToString and double.Parse.
                    // Both use the current culture, so the value round-trips. WidthTable and
                    // HeightTable are set equal, making each table cell square.
                    WidthTable = HeightTable = double.Parse(widthCell.ToString());
                    for (int i = 0; i < RowCount; i++)
                    {
                        // Each row's height equals the column width, so every cell is square. For
                        // example, a 100-unit-wide column gives rows 100 units tall.
                        gridListTables.RowDefinitions.Add(new RowDefinition()
                        {
                            Height = double.Parse(widthCell.ToString())
                        });
                    }
                    // Unsubscribing after a successful pass keeps the rows from being added again.
                    // If an exception occurs earlier, the handler stays attached and retries on
                    // the next layout change.
                    gridListTables.LayoutChanged -= gridListTables_LayoutChanged;
                }
            }
            catch (Exception ex)
            {
                // Errors here are logged and swallowed, leaving the grid without row definitions
                // until a later layout change succeeds.
                Utility.Logs.MireTraOderLogger.Error("gridListTables_LayoutChanged on FullServiceView", ex);
            }
        }
    }
}
