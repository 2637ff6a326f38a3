/*
 * Draws the full-service table map for the current outlet area. Each table becomes a bordered tile
 * whose colours come from its status and whose content is the table name, optionally with server,
 * guest count, duration and total. AppSettings.TableLayoutAlgorithms picks one of three layouts: a
 * fixed-width grid filled row by row, a grid sized from each table's X/Y position, or columns of
 * eight tables sorted by name. Tapping a tile runs the view model's TableTappedCommand. Tapping or
 * long-pressing vacant and waiting tiles goes to the handlers below, which update the view model's
 * selection and then call ShowTableList again to redraw the whole map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Autofac;
using Newtonsoft.Json.Serialization;
using SolroNia.ViewModels;
using SolroNia.Utility;
using SolroNia.Models;
using SolroNia.Services;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using FormsControls.Base;

namespace SolroNia.Views
{
    /// <summary>
    /// Table Service view.
    /// </summary>
    public partial class FullServiceView : ContentPage, IAnimationPage
    {
        #region Show Table List

        /// <summary>
        /// Shows the table list.
        /// </summary>
        /// <param name="outletAreaModels">Outlet area models.</param>
        public void ShowTableList(ObservableCollection<TableModel> outletAreaModels, double TableHeight, double TableWidth)
        {
            // Both containers are emptied because the name-order layout fills stackListTables
            // while the other two fill gridListTables. Clearing both means tiles from the previous
            // layout mode never stay on screen after the mode changes.
            this.stackListTables.Children.Clear();
            this.gridListTables.Children.Clear();
            this.gridListTables.ColumnDefinitions.Clear();

            // Column count for the by-number layout. Tiles wrap to a new row once this many have
            // been placed in the current row.
            var CountColumn = SolroNia.ControlUI.TableLayoutExtensions.GetNumOfTableColumn();
            var columnIndex = 0;
            var rowIndex = 0;
            // Every redraw switches multi-table selection off, including the redraws the tap
            // handlers below trigger after a single table is selected.
            AppSettings.CanSelectMultipleTable = false;

            // The three layout modes are matched by exact string. Any other value leaves both
            // containers empty after the clearing above, so nothing is drawn.
            if (SolroNia.Utility.AppSettings.TableLayoutAlgorithms == "ByTableNumber")
            {
                // The show-server-name checkbox is only offered in the by-position layout. Here it
                // is unchecked and hidden. AppSettings.ShowServerName itself is not changed, and
                // it still decides below whether the server line is drawn.
                CheckboxShowServerName.IsChecked = false;
                CheckboxShowServerName.IsVisible = false;
                SolroNia.ControlUI.TableLayoutExtensions.ClearColumnDefinitionsExtend(gridListTables);
                // A null list returns after the containers were cleared, so the map is simply
                // shown empty.
                if (outletAreaModels == null)
                {
                    return;
                }

                // Tiles are placed row-major in list order. With CountColumn = 4, the first four
                // tables land in row 0, columns 0 to 3. The fourth makes columnIndex reach 4,
                // which resets it to 0 and moves rowIndex to 1, so the fifth table lands at column
                // 0, row 1.
                foreach (var el in outletAreaModels)
                {
                    // The position is captured before the counters advance. The current tile keeps
                    // its cell even when the wrap to the next row happens on the same pass.
                    var columnPosition = columnIndex;
                    columnIndex++;
                    var rowPosition = rowIndex;
                    // Wrapping happens only when columnIndex equals CountColumn exactly.
                    if (columnIndex == CountColumn)
                    {
                        columnIndex = 0;
                        rowIndex++;
                    }

                    // Vacant colours are the default. Any status not listed in the switch,
                    // including 0, keeps them.
                    Color colorBG = (Color)Application.Current.Resources["VacantBackColor"];
                    Color colorFont = (Color)Application.Current.Resources["VacantFontColor"];

                    // Status codes map to theme resources: 1 served, 2 printed, 3 waiting, 4 hold.
                    // The same mapping is repeated in the other two layouts.
                    switch (el.Status)
                    {
                        case 1:
                            colorBG = (Color)Application.Current.Resources["ServerdBackColor"];
                            colorFont = (Color)Application.Current.Resources["ServerdFontColor"];
                            break;
                        case 2:
                            colorBG = (Color)Application.Current.Resources["PrintedBackColor"];
                            colorFont = (Color)Application.Current.Resources["PrintedFontColor"];
                            break;
                        case 3:
                            colorBG = (Color)Application.Current.Resources["WaitingBackColor"];
                            colorFont = (Color)Application.Current.Resources["WaitingFontColor"];
                            break;
                        case 4:
                            colorBG = (Color)Application.Current.Resources["HoldBackColor"];
                            colorFont = (Color)Application.Current.Resources["HoldFontColor"];
                            break;
                    }

                    // The border is the tile itself. It receives the background colour, the white
                    // outline, the tap command and its grid cell.
                    Syncfusion.XForms.Border.SfBorder border = new Syncfusion.XForms.Border.SfBorder
                    {
                        BorderWidth = 1
                    };
                    border.BorderColor = Color.White;
                    border.BackgroundColor = colorBG;
                    // Tables drawn with the circle picture get a corner radius of 68, which rounds
                    // the tile.
                    if (el.Picture.Equals("TableCircle.png"))
                    {
                        border.CornerRadius = 68;
                    }

                    // A vacant table shows only its name. A TappableLabel is used so tap and
                    // long-press go to the handlers below. ObjectParameter carries the TableID
                    // those handlers cast back to a Guid.
                    if (el.Status == 0)
                    {
                        var content = new SolroNia.ControlUI.TappableLabel()
                        {
                            Text = el.TableNameNoPrefix,
                            TextColor = colorFont,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalTextAlignment = TextAlignment.Center,
                            FontAttributes = FontAttributes.Bold,
                            VerticalTextAlignment = TextAlignment.Center,
                            FontSize =  Device.GetNamedSize(NamedSize.Large, typeof(Label))
                        };
                        content.ObjectParameter = el.TableID;
                        content.Tapped += this.TableList_Label_Tapped;
                        content.TappedHolding += this.TableList_Label_TappedHolding;
                        border.Content = content;
                    }
                    else if (el.Status == 3)
                    {
                        // A waiting table uses StackLayoutCustom, which raises its own Tapped and
                        // TappedHolding events. It shows the name plus the elapsed DurationTime,
                        // and its ObjectParameter likewise holds the TableID.
                        var contentLayout = new SolroNia.ControlUI.StackLayoutCustom();

                        contentLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                        contentLayout.VerticalOptions = LayoutOptions.FillAndExpand;
                        contentLayout.Spacing = 3;

                        contentLayout.TappedHolding += this.TableList_WaitingLayout_TappedHolding;
                        contentLayout.Tapped += this.TableList_WaitingLayout_Tapped;
                        contentLayout.ObjectParameter = el.TableID;

                        var content = new Label()
                        {
                            Text = el.TableNameNoPrefix,
                            TextColor = colorFont,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                        };
                        contentLayout.Children.Add(content);

                        var content1 = new Label()
                        {
                            Text = el.DurationTime,
                            TextColor = colorFont,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            VerticalOptions = LayoutOptions.StartAndExpand,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                        };
                        contentLayout.Children.Add(content1);

                        border.Content = contentLayout;
                    }
                    else
                    {
                        // Every other status (served, printed, hold, or an unknown code) gets a
                        // stacked summary: name, an optional server line, duration, and an
                        // optional total.
                        var contentLayout = new StackLayout();

                        contentLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
                        contentLayout.HorizontalOptions = LayoutOptions.CenterAndExpand;
                        contentLayout.Spacing = 3;

                        var content = new Label()
                        {
                            Text = el.TableNameNoPrefix,
                            TextColor = colorFont,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                        };

                        // The server line is the employee's first name, with the guest count in
                        // brackets when the count is above zero. "Anna" with NumberOfGuest "3"
                        // gives "Anna(3)", while "0" or an empty value gives just "Anna".
                        // NumberOfGuest is parsed with Convert.ToInt32, so a non-numeric string
                        // throws.
                        var numberOfPax = string.Empty;

                        if (!string.IsNullOrEmpty(el.NumberOfGuest) && Convert.ToInt32(el.NumberOfGuest) > 0)
                        {
                            numberOfPax = string.Format("{0}({1})", el.EmployeeFirstName, el.NumberOfGuest);
                        }
                        else
                        {
                            numberOfPax = el.EmployeeFirstName;
                        }

                        var content2 = new Label()
                        {
                            Text = numberOfPax,
                            TextColor = colorFont,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                        };

                        var content1 = new Label()
                        {
                            Text = el.DurationTime,
                            TextColor = colorFont,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                        };

                        // The total is formatted as currency in the device's current culture.
                        var content3 = new Label()
                        {
                            Text =  el.TotalAmount.ToString("C", CultureInfo.CurrentCulture),
                            TextColor = colorFont,
                            FontAttributes = FontAttributes.Bold,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                        };

                        // Children are added in display order, so the order of these calls decides
                        // the stacking order inside the tile.
                        contentLayout.Children.Add(content);

                        // The server line appears only when AppSettings.ShowServerName is on. In
                        // the by-position layout the checkbox reflects this setting.
                        if(AppSettings.ShowServerName)
                        {
                            contentLayout.Children.Add(content2);
                            // The negative top margin pulls the total 2 units closer to the lines
                            // above, which keeps the taller four-line tile compact.
                            content3.Margin = new Thickness(0, -2, 0, 0);;
                        }
                
                        contentLayout.Children.Add(content1);
                        
                        // The amount label is added only when AppSettings.ShowTotalAmount is
                        // false.
                        if (!AppSettings.ShowTotalAmount)
                        {
                            contentLayout.Children.Add(content3);
                        }

                        border.Content = contentLayout;
                    }

                    // Every tile, whatever its status, also gets a tap recognizer bound to
                    // TableTappedCommand with the TableID as its parameter. The BindingContext is
                    // expected to be a FullServiceViewModel. Otherwise the `as` cast yields null
                    // and reading the command throws.
                    TapGestureRecognizer tap = new TapGestureRecognizer();
                    tap.Command = (this.BindingContext as FullServiceViewModel).TableTappedCommand;
                    tap.CommandParameter = el.TableID;
                    border.GestureRecognizers.Add(tap);

                    // The tile is placed at the row-major cell computed before the counters
                    // advanced.
                    this.gridListTables.Children.Add(border, columnPosition, rowPosition);
                }
            }

            else if (SolroNia.Utility.AppSettings.TableLayoutAlgorithms == "ByPosition")
            {
                // Only this layout shows the checkbox, initialised from the stored ShowServerName
                // setting.
                CheckboxShowServerName.IsVisible = true;
                CheckboxShowServerName.IsChecked = AppSettings.ShowServerName;

                // This layout takes two passes. The first builds column and row definitions from
                // the table positions. The second builds the tiles and drops each into the
                // definition covering its position. col and row hold the furthest cell index that
                // already has a definition.
                var col = 0;
                var row = 0;

                SolroNia.ControlUI.TableLayoutExtensions.ClearColumnDefinitionsExtend(gridListTables);

                // Worked example with PositionX values 0, 136 and 340, which give cells 0, 2 and
                // 5. Cell 0 adds nothing. Cell 2 adds a column 2 × 68 = 136 wide and sets col to
                // 2. Cell 5 adds a column 3 × 68 = 204 wide and sets col to 5. The trailing call
                // below then adds one more 68-wide column, so the column edges fall at 136, 340
                // and 408. A definition is added only when a table lies beyond the furthest cell
                // seen so far.
                foreach (var table in outletAreaModels)
                {
                    // The cast binds before the division, so the position is truncated to an
                    // integer and then divided by the 68-unit cell size. For example, 150.7
                    // becomes 150, which gives cell 2.
                    var newCol = (int)table.PositionX / 68;

                    if (newCol > col)
                    {
                        // The span is the number of 68-unit cells between the previous furthest
                        // cell and this one, so a single column can cover several empty cells.
                        handleCreateColumn(newCol - col, col == 0);
                        col = newCol;
                    }

                    var newRow = (int)table.PositionY / 68;
                    if (newRow > row)
                    {
                        handleCreateRow(newRow - row, row == 0);
                        row = newRow;
                    }
                }

                // One extra 68-unit column and row are added after the scan. The tables in the
                // furthest cell need a definition that starts at their own position, and these
                // provide it.
                handleCreateColumn();
                handleCreateRow();


                // The counters are reset so the styling condition below compares each table
                // against cell (0,0).
                col = 0;
                row = 0;

                foreach (var table in outletAreaModels)
                {
                    Syncfusion.XForms.Border.SfBorder border = new Syncfusion.XForms.Border.SfBorder();

                    // Cells are recomputed the same way as in the first pass, then mapped to
                    // definition indices at placement time.
                    var newCol = (int)table.PositionX / 68;

                    var newRow = (int)table.PositionY / 68;

                    double width = table.Width;
                    double height = table.Height;

                    // Every table whose cell lies at or beyond the origin cell is styled here.
                    if (newCol >= col && newRow >= row)
                    {
                        // The border is shown explicitly for tables that pass the cell check.
                        // Integer division truncates toward zero, so a position of -10 still maps
                        // to cell 0, while a position of -100 maps to cell -1 and gets no tile.
                        border.IsVisible = true;

                        Color colorBG = (Color)Application.Current.Resources["VacantBackColor"];
                        Color colorFont = (Color)Application.Current.Resources["VacantFontColor"];

                        switch (table.Status)
                        {
                            case 1:
                                colorBG = (Color)Application.Current.Resources["ServerdBackColor"];
                                colorFont = (Color)Application.Current.Resources["ServerdFontColor"];
                                break;
                            case 2:
                                colorBG = (Color)Application.Current.Resources["PrintedBackColor"];
                                colorFont = (Color)Application.Current.Resources["PrintedFontColor"];
                                break;
                            case 3:
                                colorBG = (Color)Application.Current.Resources["WaitingBackColor"];
                                colorFont = (Color)Application.Current.Resources["WaitingFontColor"];
                                break;
                            case 4:
                                colorBG = (Color)Application.Current.Resources["HoldBackColor"];
                                colorFont = (Color)Application.Current.Resources["HoldFontColor"];
                                break;
                        }
                        border.BorderWidth = 1;
                        border.BorderColor = Color.White;
                        border.BackgroundColor = colorBG;
                        if (table.Picture.Equals("TableCircle.png"))
                        {
                            border.CornerRadius = 68;
                        }

                        // The tile content matches the by-number layout. Vacant tables use a
                        // TappableLabel, waiting tables use a StackLayoutCustom with duration, and
                        // all others use the stacked summary.
                        if (table.Status == 0)
                        {
                            var content = new SolroNia.ControlUI.TappableLabel()
                            {
                                Text = table.TableNameNoPrefix,
                                TextColor = colorFont,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalTextAlignment = TextAlignment.Center,
                                FontAttributes = FontAttributes.Bold,
                                VerticalTextAlignment = TextAlignment.Center,
                                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                            };
                            content.ObjectParameter = table.TableID;
                            content.Tapped += this.TableList_Label_Tapped;
                            content.TappedHolding += this.TableList_Label_TappedHolding;
                            border.Content = content;
                        }
                        else if (table.Status == 3)
                        {
                            var contentLayout = new SolroNia.ControlUI.StackLayoutCustom();

                            contentLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                            contentLayout.VerticalOptions = LayoutOptions.FillAndExpand;
                            contentLayout.Spacing = 3;

                            contentLayout.TappedHolding += this.TableList_WaitingLayout_TappedHolding;
                            contentLayout.Tapped += this.TableList_WaitingLayout_Tapped;
                            contentLayout.ObjectParameter = table.TableID;

                            var content = new Label()
                            {
                                Text = table.TableNameNoPrefix,
                                TextColor = colorFont,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalTextAlignment = TextAlignment.Center,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                            };
                            contentLayout.Children.Add(content);

                            var content1 = new Label()
                            {
                                Text = table.DurationTime,
                                TextColor = colorFont,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                VerticalOptions = LayoutOptions.StartAndExpand,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalTextAlignment = TextAlignment.Center,
                                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                            };
                            contentLayout.Children.Add(content1);

                            border.Content = contentLayout;
                        }
                        else
                        {
                            var contentLayout = new StackLayout();

                            contentLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
                            contentLayout.HorizontalOptions = LayoutOptions.CenterAndExpand;
                            contentLayout.Spacing = 3;

                            var content = new Label()
                            {
                                Text = table.TableNameNoPrefix,
                                TextColor = colorFont,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalTextAlignment = TextAlignment.Center,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                            };

                            var numberOfPax = string.Empty;

                            if (!string.IsNullOrEmpty(table.NumberOfGuest) && Convert.ToInt32(table.NumberOfGuest) > 0)
                            {
                                numberOfPax = string.Format("{0}({1})", table.EmployeeFirstName, table.NumberOfGuest);
                            }
                            else
                            {
                                numberOfPax = table.EmployeeFirstName;
                            }

                            var content2 = new Label()
                            {
                                Text = numberOfPax,
                                TextColor = colorFont,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalTextAlignment = TextAlignment.Center,
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                            };

                            var content1 = new Label()
                            {
                                Text = table.DurationTime,
                                TextColor = colorFont,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalTextAlignment = TextAlignment.Center,
                                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                            };

                            var content3 = new Label()
                            {
                                Text =  table.TotalAmount.ToString("C", CultureInfo.CurrentCulture),
                                TextColor = colorFont,
                                FontAttributes = FontAttributes.Bold,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalTextAlignment = TextAlignment.Center,
                                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                            };

                            contentLayout.Children.Add(content);

                            if(AppSettings.ShowServerName)
                            {
                                contentLayout.Children.Add(content2);
                                content3.Margin = new Thickness(0, -2, 0, 0);;
                            }
                
                            contentLayout.Children.Add(content1);
                        
                            if (!AppSettings.ShowTotalAmount)
                            {
                                contentLayout.Children.Add(content3);
                            }
                            border.Content = contentLayout;
                        }


                        // As in the other layouts, the border carries the TableTappedCommand
                        // recognizer, keyed by TableID.
                        TapGestureRecognizer tap = new TapGestureRecognizer();
                        tap.Command = (this.BindingContext as FullServiceViewModel).TableTappedCommand;
                        tap.CommandParameter = table.TableID;
                        border.GestureRecognizers.Add(tap);

                        // The grid cell is the index of the column and row definitions whose span
                        // covers the table's 68-unit cell, not the raw cell number.
                        this.gridListTables.Children.Add(border, handleColumnIndex(newCol), handleRowIndex(newRow));
                    }
                }

                // Walks the column widths and returns the first column whose running right edge
                // lies past the cell's left edge. With widths 136, 204 and 68: cell 0 (at 0) gives
                // column 0, cell 2 (at 136) gives column 1 because 136 is not below 136, and cell
                // 5 (at 340) gives column 2. Width.Value is read as absolute units, which holds
                // because this layout creates every column with a fixed numeric width.
                int handleColumnIndex(int cell)
                {
                    // A column can span several 68-unit cells, so the cell maps to the column covering it.
                    double end = 0;
                    for (int i = 0; i < gridListTables.ColumnDefinitions.Count; i++)
                    {
                        end += gridListTables.ColumnDefinitions[i].Width.Value;
                        if (cell * 68 < end)
                        {
                            return i;
                        }
                    }
                    // A cell past every edge is clamped into the last column. If no columns exist,
                    // this returns -1.
                    return gridListTables.ColumnDefinitions.Count - 1;
                }
                // Same walk as handleColumnIndex, over the row heights, using each table's Y cell.
                int handleRowIndex(int cell)
                {
                    double end = 0;
                    for (int i = 0; i < gridListTables.RowDefinitions.Count; i++)
                    {
                        end += gridListTables.RowDefinitions[i].Height.Value;
                        if (cell * 68 < end)
                        {
                            return i;
                        }
                    }
                    return gridListTables.RowDefinitions.Count - 1;
                }
                // Appends one column covering span cells of 68 units. A span of 0 is raised to 1,
                // so every call adds a column at least one cell wide.
                void handleCreateColumn(int span = 1, bool isFirst = false)
                {
                    if (span == 0)
                    {
                        span = 1;
                    }
                    gridListTables.ColumnDefinitions.Add(new ColumnDefinition() { Width = 68 * span });
                }
                // Row counterpart of handleCreateColumn: appends one row span × 68 units high,
                // with a minimum of one cell.
                void handleCreateRow(int span = 1, bool isFirst = false)
                {
                    if (span == 0)
                    {
                        span = 1;
                    }
                    gridListTables.RowDefinitions.Add(new RowDefinition() { Height = 68 * span });
                }
            }
            else if (SolroNia.Utility.AppSettings.TableLayoutAlgorithms == "ByTableNameOrder")
            {
                // As in the by-number layout, the server-name checkbox is unchecked and hidden.
                CheckboxShowServerName.IsChecked = false;
                CheckboxShowServerName.IsVisible = false;
                // Tables are sorted by TableName, numbered from 0, and grouped into runs of eight
                // by integer division of that index. With 19 tables, indices 0–7 form group 0,
                // 8–15 form group 1, and 16–18 form group 2. Each group becomes one grid column,
                // so the list reads top to bottom and then left to right.
                var listTablePosition = outletAreaModels.OrderBy(el => el.TableName).Select((s, i) => new { i, item = s }).GroupBy(x => x.i / 8, y => y.item).ToList();
                SolroNia.ControlUI.TableLayoutExtensions.ClearColumnDefinitionsExtend(stackListTables);

                // ToList never returns null, so in practice this returns only when the area has no
                // tables, leaving the stack empty.
                if (listTablePosition == null || listTablePosition.Count == 0)
                {
                    return;
                }

                // The row count is the size of the largest group, which is 8 whenever there are at
                // least eight tables.
                var maxRow = listTablePosition.Select(t => t.Count()).ToList().Max();
                Grid myGrid = new Grid();
                // Rows use Auto height, so each row is as tall as its tallest tile.
                for (int it1 = 0; it1 < maxRow; it1++)
                {
                    RowDefinition rowDefinition = new RowDefinition();
                    GridLength gridLength = new GridLength(1, GridUnitType.Auto);
                    rowDefinition.Height = gridLength;
                    myGrid.RowDefinitions.Add(rowDefinition);
                }

                // One column per group. A ColumnDefinition created without a width defaults to one
                // star, so the columns share the width equally.
                for (int it1 = 0; it1 < listTablePosition.Count(); it1++)
                {
                    ColumnDefinition columnDefinition = new ColumnDefinition();
                    myGrid.ColumnDefinitions.Add(columnDefinition);
                }

                int iterator = 0;

                foreach (var i in listTablePosition)
                {
                    // it is both the position inside the group and the grid row, so the first
                    // table of every group sits in row 0.
                    for (int it = 0; it < i.Count(); it++)
                    {
                        var table = i.ToList()[it];

                        Color colorBG = (Color)Application.Current.Resources["VacantBackColor"];
                        Color colorFont = (Color)Application.Current.Resources["VacantFontColor"];

                        switch (table.Status)
                        {
                            case 1:
                                colorBG = (Color)Application.Current.Resources["ServerdBackColor"];
                                colorFont = (Color)Application.Current.Resources["ServerdFontColor"];
                                break;
                            case 2:
                                colorBG = (Color)Application.Current.Resources["PrintedBackColor"];
                                colorFont = (Color)Application.Current.Resources["PrintedFontColor"];
                                break;
                            case 3:
                                colorBG = (Color)Application.Current.Resources["WaitingBackColor"];
                                colorFont = (Color)Application.Current.Resources["WaitingFontColor"];
                                break;
                            case 4:
                                colorBG = (Color)Application.Current.Resources["HoldBackColor"];
                                colorFont = (Color)Application.Current.Resources["HoldFontColor"];
                                break;
                        }

                        Syncfusion.XForms.Border.SfBorder border = new Syncfusion.XForms.Border.SfBorder
                        {
                            BorderWidth = 1
                        };

                        border.BorderColor = Color.White;
                        border.BackgroundColor = colorBG;
                        if (table.Picture.Equals("TableCircle.png"))
                        {
                            border.CornerRadius = 68;
                        }

                        if (table.Status == 0)
                        {
                            var content = new SolroNia.ControlUI.TappableLabel()
                            {
                                Text = table.TableNameNoPrefix,
                                TextColor = colorFont,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalTextAlignment = TextAlignment.Center,
                                FontAttributes = FontAttributes.Bold,
                                VerticalTextAlignment = TextAlignment.Center,
                                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                            };
                            content.ObjectParameter = table.TableID;
                            content.Tapped += this.TableList_Label_Tapped;
                            content.TappedHolding += this.TableList_Label_TappedHolding;
                            border.Content = content;
                        }
                        else if (table.Status == 3)
                        {
                            var contentLayout = new SolroNia.ControlUI.StackLayoutCustom();

                            contentLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                            contentLayout.VerticalOptions = LayoutOptions.FillAndExpand;
                            contentLayout.Spacing = 3;

                            contentLayout.TappedHolding += this.TableList_WaitingLayout_TappedHolding;
                            contentLayout.Tapped += this.TableList_WaitingLayout_Tapped;
                            contentLayout.ObjectParameter = table.TableID;

                            var content = new Label()
                            {
                                Text = table.TableNameNoPrefix,
                                TextColor = colorFont,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalTextAlignment = TextAlignment.Center,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                            };
                            contentLayout.Children.Add(content);

                            var content1 = new Label()
                            {
                                Text = table.DurationTime,
                                TextColor = colorFont,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                VerticalOptions = LayoutOptions.StartAndExpand,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalTextAlignment = TextAlignment.Center,
                                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                            };
                            contentLayout.Children.Add(content1);

                            border.Content = contentLayout;
                        }
                        else
                        {
                            var contentLayout = new StackLayout();

                            contentLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
                            contentLayout.HorizontalOptions = LayoutOptions.CenterAndExpand;
                            contentLayout.Spacing = 3;

                            var content = new Label()
                            {
                                Text = table.TableNameNoPrefix,
                                TextColor = colorFont,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalTextAlignment = TextAlignment.Center,
                                FontAttributes = FontAttributes.Bold,
                                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                            };

                            var numberOfPax = string.Empty;


                            if (!string.IsNullOrEmpty(table.NumberOfGuest) && Convert.ToInt32(table.NumberOfGuest) > 0)
                            {
                                numberOfPax = string.Format("{0}({1})", table.EmployeeFirstName, table.NumberOfGuest);
                            }
                            else
                            {
                                numberOfPax = table.EmployeeFirstName;
                            }

                            var content2 = new Label()
                            {
                                Text = numberOfPax,
                                TextColor = colorFont,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalTextAlignment = TextAlignment.Center,
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                            };

                            var content1 = new Label()
                            {
                                Text = table.DurationTime,
                                TextColor = colorFont,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalTextAlignment = TextAlignment.Center,
                                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                            };

                            var content3 = new Label()
                            {
                                Text = table.TotalAmount.ToString("C", CultureInfo.CurrentCulture),
                                TextColor = colorFont,
                                FontAttributes = FontAttributes.Bold,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalTextAlignment = TextAlignment.Center,
                                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                            };

                            contentLayout.Children.Add(content);

                            if(AppSettings.ShowServerName)
                            {
                                contentLayout.Children.Add(content2);
                                content3.Margin = new Thickness(0, -2, 0, 0);
                            }
                            contentLayout.Children.Add(content1);

                            if (!AppSettings.ShowTotalAmount)
                            {
                                contentLayout.Children.Add(content3);
                            }

                            border.Content = contentLayout;
                        }

                        TapGestureRecognizer tap = new TapGestureRecognizer();
                        tap.Command = (this.BindingContext as FullServiceViewModel).TableTappedCommand;
                        tap.CommandParameter = table.TableID;
                        border.GestureRecognizers.Add(tap);

                        // The group key, which is the sort index divided by 8, is the column, and
                        // the position inside the group is the row. With 19 tables, the table at
                        // sort index 17 has key 2 and position 1, so it goes to column 2, row 1.
                        myGrid.Children.Add(border, i.Key, it);
                    }

                    iterator = iterator + i.Count();
                }

                // The name-order layout builds its own grid and hosts it in stackListTables, not
                // in gridListTables.
                stackListTables.Children.Add(myGrid);
            }
        }

        #endregion

        #region Event Handler
        /// <summary>
        /// Tappables the label tapped holding.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void TableList_Label_TappedHolding(object sender, EventArgs e)
        {
            // Long-press on a vacant tile. The sender must be the TappableLabel created in
            // ShowTableList. Any other sender is ignored.
            var tappableLabel = sender as SolroNia.ControlUI.TappableLabel;
            if (tappableLabel == null)
            {
                return;
            }

            var viewModel = this.BindingContext as FullServiceViewModel;
            if (viewModel != null)
            {
                // The command runs only if it accepts the TableID stored in ObjectParameter.
                // Nothing happens when the view model is missing or the command refuses.
                if (viewModel.TableHoldingTappedCommand.CanExecute(tappableLabel.ObjectParameter))
                {
                    viewModel.TableHoldingTappedCommand.Execute(tappableLabel.ObjectParameter);
                }
            }
        }

        /// <summary>
        /// Tappables the label tapped.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void TableList_Label_Tapped(object sender, EventArgs e)
        {
            // Tap on a vacant tile. It makes that table the single selection and then rebuilds the
            // map.
            var tappableLabel = sender as SolroNia.ControlUI.TappableLabel;
            if (tappableLabel == null)
            {
                return;
            }

            TableModel tableModels = null;
            FullServiceViewModel viewModel = this.BindingContext as FullServiceViewModel;
            // Previously selected tables are reset to white before the selection list is replaced.
            // Without this step they would keep the highlight colour after they leave the list.
            viewModel.SelectedTableModels.ForEach(table => table.Color = Color.White);
            // The tapped table is found by matching ObjectParameter, cast to Guid, against the
            // TableID values in the view model's TableModels.
            tableModels = viewModel.TableModels.FirstOrDefault(table => table.TableID == (Guid)tappableLabel.ObjectParameter);
            // The found model receives the theme's selected colour. The model's Color property is
            // separate from the status colours ShowTableList uses for the tile background.
            tableModels.Color = (Color)Application.Current.Resources["SelectedTableColor"];
            viewModel.SelectedTableModel = tableModels;
            viewModel.SelectedTableID = tableModels == null ? Guid.Empty : tableModels.TableID;
            // The selection list is replaced with a new one-item list. Together with the flag
            // reset in ShowTableList, this ends any multi-table selection.
            viewModel.SelectedTableModels = new List<TableModel>() { tableModels };
            // ReloadOrderSelected is called after SelectedTableModel and SelectedTableID are set,
            // so it sees the new selection.
            viewModel.ReloadOrderSelected();
            // The whole map is redrawn from the view model's current TableModels, with new tiles
            // and handlers.
            this.ShowTableList(viewModel.TableModels, viewModel.TableHeight, viewModel.TableWidth);
        }

        /// <summary>
        /// Waitings the layout tapped holding.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void TableList_WaitingLayout_TappedHolding(object sender, EventArgs e)
        {
            // Long-press on a waiting tile. It mirrors the vacant-tile long-press, reading the
            // TableID from the StackLayoutCustom that holds the name and duration labels.
            var waitingLayout = sender as SolroNia.ControlUI.StackLayoutCustom;
            if (waitingLayout == null)
            {
                return;
            }

            var viewModel = this.BindingContext as FullServiceViewModel;
            if (viewModel != null)
            {
                // Runs TableHoldingTappedCommand with the TableID only when the command reports it
                // can execute.
                if (viewModel.TableHoldingTappedCommand.CanExecute(waitingLayout.ObjectParameter))
                {
                    viewModel.TableHoldingTappedCommand.Execute(waitingLayout.ObjectParameter);
                }
            }
        }

        /// <summary>
        /// Waitings the layout tapped.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void TableList_WaitingLayout_Tapped(object sender, EventArgs e)
        {
            // Tap on a waiting tile. It performs the same single-table selection as the
            // vacant-tile tap and also asks the view model to show the selected item's detail.
            var waitingLayout = sender as SolroNia.ControlUI.StackLayoutCustom;
            if (waitingLayout == null)
            {
                return;
            }

            TableModel tableModels = null;
            FullServiceViewModel viewModel = this.BindingContext as FullServiceViewModel;
            // Old selections are cleared to white first, so only the newly tapped table keeps the
            // highlight colour.
            viewModel.SelectedTableModels.ForEach(table => table.Color = Color.White);
            // The TableID stored on the layout is cast to Guid and matched against the view
            // model's TableModels.
            tableModels = viewModel.TableModels.FirstOrDefault(table => table.TableID == (Guid)waitingLayout.ObjectParameter);
            tableModels.Color = (Color)Application.Current.Resources["SelectedTableColor"];
            viewModel.SelectedTableModel = tableModels;
            viewModel.SelectedTableID = tableModels == null ? Guid.Empty : tableModels.TableID;
            // The selection becomes exactly this one table.
            viewModel.SelectedTableModels = new List<TableModel>() { tableModels };
            viewModel.ReloadOrderSelected();
            // The detail view is requested after ReloadOrderSelected, once the selected table and
            // its orders have been set.
            viewModel.OnSetViewSelecteItemDetailAsync();
            // Redraws all tiles, so the handlers wired in ShowTableList are attached again to the
            // fresh tiles.
            this.ShowTableList(viewModel.TableModels, viewModel.TableHeight, viewModel.TableWidth);
        }
        #endregion
    }
}
