// Stand-in for Syncfusion.SfDataGrid.XForms: a plain grid of rows, one label per column. With
// AutoGenerateColumns the columns are the public properties of the first item (a property hiding
// one of its base class's name counts once, as the hiding one); each cell is offered
// to QueryCellStyle before it shows, and a tapped row raises GridTapped with its item.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using Syncfusion.Data;
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid.XForms
{
    public enum ColumnSizer
    {
        None,
        Star,
        Auto
    }

    public class SfDataGrid : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(SfDataGrid), null, propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty AutoGenerateColumnsProperty =
            BindableProperty.Create(nameof(AutoGenerateColumns), typeof(bool), typeof(SfDataGrid), true, propertyChanged: (b, o, n) => ((SfDataGrid)b).Refresh());

        public static readonly BindableProperty ColumnSizerProperty =
            BindableProperty.Create(nameof(ColumnSizer), typeof(ColumnSizer), typeof(SfDataGrid), ColumnSizer.None, propertyChanged: (b, o, n) => ((SfDataGrid)b).Refresh());

        /// <summary>
        /// The three swipe properties are only stored. This stub has no swipe handling, while
        /// Syncfusion's grid lets a row be swiped to reveal its swipe templates.
        /// </summary>
        public static readonly BindableProperty SwipeOffsetProperty =
            BindableProperty.Create(nameof(SwipeOffset), typeof(double), typeof(SfDataGrid), 200d);

        public static readonly BindableProperty SwipeThresholdProperty =
            BindableProperty.Create(nameof(SwipeThreshold), typeof(double), typeof(SfDataGrid), 0d);

        public static readonly BindableProperty SwitchColumnOnSwipingProperty =
            BindableProperty.Create(nameof(SwitchColumnOnSwiping), typeof(bool), typeof(SfDataGrid), false);

        /// <summary>
        /// The rows sit in a plain StackLayout with no ScrollView around it, so rows past the
        /// view's height cannot be scrolled into sight; Syncfusion's grid scrolls its rows.
        /// </summary>
        private readonly StackLayout mRows = new StackLayout { Spacing = 0 };
        private readonly DataGridView mView;

        public SfDataGrid()
        {
            mView = new DataGridView(this);
            Content = mRows;
        }

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public bool AutoGenerateColumns
        {
            get => (bool)GetValue(AutoGenerateColumnsProperty);
            set => SetValue(AutoGenerateColumnsProperty, value);
        }

        public ColumnSizer ColumnSizer
        {
            get => (ColumnSizer)GetValue(ColumnSizerProperty);
            set => SetValue(ColumnSizerProperty, value);
        }

        public double SwipeOffset
        {
            get => (double)GetValue(SwipeOffsetProperty);
            set => SetValue(SwipeOffsetProperty, value);
        }

        public double SwipeThreshold
        {
            get => (double)GetValue(SwipeThresholdProperty);
            set => SetValue(SwipeThresholdProperty, value);
        }

        public bool SwitchColumnOnSwiping
        {
            get => (bool)GetValue(SwitchColumnOnSwipingProperty);
            set => SetValue(SwitchColumnOnSwipingProperty, value);
        }

        /// <summary>The rows of ItemsSource, in their order.</summary>
        public ICollectionViewAdv View => mView;

        public event EventHandler<GridTappedEventArgs> GridTapped;

        public event EventHandler<QueryCellStyleEventArgs> QueryCellStyle;

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var grid = (SfDataGrid)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= grid.OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += grid.OnCollectionChanged;
            grid.Refresh();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            mRows.Children.Clear();
            var items = (ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
            // With AutoGenerateColumns off, nothing shows, because this stub has no Columns
            // collection; Syncfusion's grid then shows the columns defined in its Columns.
            if (!AutoGenerateColumns || items.Count == 0)
                return;

            var columns = items[0].GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .GroupBy(p => p.Name).Select(g => g.First())
                .Select(p => new GridColumn { MappingName = p.Name, HeaderText = p.Name })
                .ToList();

            mRows.Children.Add(CreateRow(null, -1, columns));
            for (var rowIndex = 0; rowIndex < items.Count; rowIndex++)
                mRows.Children.Add(CreateRow(items[rowIndex], rowIndex, columns));
        }

        private View CreateRow(object rowData, int rowIndex, List<GridColumn> columns)
        {
            var row = new Grid { ColumnSpacing = 0 };
            for (var columnIndex = 0; columnIndex < columns.Count; columnIndex++)
            {
                var column = columns[columnIndex];
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = ColumnSizer == ColumnSizer.Star ? GridLength.Star : GridLength.Auto });

                var cell = new Label
                {
                    Text = rowData == null
                        ? column.HeaderText
                        : rowData.GetType().GetProperties().FirstOrDefault(p => p.Name == column.MappingName)?.GetValue(rowData)?.ToString()
                };
                if (rowData != null)
                {
                    var args = new QueryCellStyleEventArgs { Column = column, RowData = rowData };
                    QueryCellStyle?.Invoke(this, args);
                    if (args.Handled)
                    {
                        cell.BackgroundColor = args.Style.BackgroundColor;
                        if (args.Style.ForegroundColor != Color.Default)
                            cell.TextColor = args.Style.ForegroundColor;
                    }
                }
                Grid.SetColumn(cell, columnIndex);
                row.Children.Add(cell);
            }

            if (rowData != null)
            {
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) => GridTapped?.Invoke(this, new GridTappedEventArgs { RowData = rowData });
                row.GestureRecognizers.Add(tap);
            }
            return row;
        }

        private class DataGridView : ICollectionViewAdv
        {
            private readonly SfDataGrid mGrid;

            public DataGridView(SfDataGrid grid)
            {
                mGrid = grid;
            }

            public IEnumerable SourceCollection => mGrid.ItemsSource as IEnumerable ?? Enumerable.Empty<object>();
        }
    }

    public class GridColumn
    {
        public string MappingName { get; set; }

        public string HeaderText { get; set; }
    }

    public class DataGridStyle
    {
        public Color BackgroundColor { get; set; } = Color.Default;

        public Color ForegroundColor { get; set; } = Color.Default;
    }

    public class GridTappedEventArgs : EventArgs
    {
        public object RowData { get; set; }
    }

    public class QueryCellStyleEventArgs : EventArgs
    {
        public GridColumn Column { get; set; }

        public object RowData { get; set; }

        public DataGridStyle Style { get; } = new DataGridStyle();

        public bool Handled { get; set; }
    }
}
