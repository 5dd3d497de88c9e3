/*
 * Filters a Syncfusion SfListView of KeuringsObjectListItem rows by up to three bound predicates
 * combined with AND. Each bindable property takes an Expression<Func<KeuringsObjectListItem,
 * bool>>; its change callback compiles it into its own field, installs
 * FilterKeuringsObjectListItem as the data source filter and refreshes. A value of any other type
 * clears that predicate. Values set before the behaviour is attached are skipped, and attaching
 * does not apply them later.
 */
using System;
using System.Linq.Expressions;
using EvbeVo.v2.Client.ViewModels.KeuringsObject;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.Helpers
{
    public class SfListViewFilterBehaviour : BehaviorBase<SfListView>
    {
        public static readonly BindableProperty FilterExpressionProperty =
            BindableProperty.Create(nameof(FilterExpression), typeof(object), typeof(SfListViewFilterBehaviour), null, BindingMode.OneWay, propertyChanged: OnFilterExpressionChanged);

        public static readonly BindableProperty SearchExpressionProperty =
            BindableProperty.Create(nameof(SearchExpression), typeof(object), typeof(SfListViewFilterBehaviour), null, BindingMode.OneWay, propertyChanged: OnSearchExpressionChanged);

        public static readonly BindableProperty ServiceOrderFilterExpressionProperty =
            BindableProperty.Create(nameof(ServiceOrderFilterExpression), typeof(object), typeof(SfListViewFilterBehaviour), null, BindingMode.OneWay, propertyChanged: OnServiceOrderFilterExpressionChanged);

        /// <summary>
        /// These compiled predicates belong to each instance of this behaviour, so every
        /// instance reads and writes its own three.
        /// </summary>
        private Func<KeuringsObjectListItem, bool> mCompiledFilterExpression;
        private Func<KeuringsObjectListItem, bool> mCompiledSearchExpression;
        private Func<KeuringsObjectListItem, bool> mCompiledServiceOrderFilterExpression;

        /// <summary>
        /// The wrapper reads the value as a string, but the change callback acts only on an
        /// expression value, so only an expression bound to it sets a predicate.
        /// </summary>
        public string SearchExpression
        {
            get => GetValue(SearchExpressionProperty) as string;
            set
            {
                if (string.Equals(SearchExpression, value, StringComparison.Ordinal))
                    return;

                SetValue(SearchExpressionProperty, value);
                OnPropertyChanged(nameof(SearchExpression));
            }
        }

        public object FilterExpression
        {
            get => GetValue(FilterExpressionProperty);
            set
            {
                if (Equals(FilterExpression, value))
                    return;

                SetValue(FilterExpressionProperty, value);
                OnPropertyChanged(nameof(FilterExpression));
            }
        }

        public string ServiceOrderFilterExpression
        {
            get => GetValue(ServiceOrderFilterExpressionProperty) as string;
            set
            {
                if (string.Equals(ServiceOrderFilterExpression, value, StringComparison.Ordinal))
                    return;

                SetValue(ServiceOrderFilterExpressionProperty, value);
                OnPropertyChanged(nameof(ServiceOrderFilterExpression));
            }
        }

        private static void OnFilterExpressionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (SfListViewFilterBehaviour)bindable;
            // Before attach there is no list to refresh; the value stays in the property but takes
            // effect only when it changes again after attach.
            if (behavior.AssociatedObject == null)
                return;

            SfListView listView = behavior.AssociatedObject ?? throw new ArgumentException(nameof(AssociatedObject));

            // The "as" cast yields null for a null or non-expression value, which turns this
            // predicate off.
            behavior.mCompiledFilterExpression = (newValue as Expression<Func<KeuringsObjectListItem, bool>>)?.Compile();
            // All three callbacks install the same method, so whichever one fires, the refresh
            // re-evaluates all three predicates.
            listView.DataSource.Filter = behavior.FilterKeuringsObjectListItem;
            listView.DataSource.RefreshFilter();
        }

        private static void OnSearchExpressionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (SfListViewFilterBehaviour)bindable;
            if (behavior.AssociatedObject == null)
                return;

            SfListView listView = behavior.AssociatedObject ?? throw new ArgumentException(nameof(AssociatedObject));

            behavior.mCompiledSearchExpression = (newValue as Expression<Func<KeuringsObjectListItem, bool>>)?.Compile();
            listView.DataSource.Filter = behavior.FilterKeuringsObjectListItem;
            listView.DataSource.RefreshFilter();
        }

        private static void OnServiceOrderFilterExpressionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (SfListViewFilterBehaviour)bindable;
            if (behavior.AssociatedObject == null)
                return;

            SfListView listView = behavior.AssociatedObject ?? throw new ArgumentException(nameof(AssociatedObject));

            behavior.mCompiledServiceOrderFilterExpression = (newValue as Expression<Func<KeuringsObjectListItem, bool>>)?.Compile();
            listView.DataSource.Filter = behavior.FilterKeuringsObjectListItem;
            listView.DataSource.RefreshFilter();
        }

        /// <summary>
        /// Returns true to keep a row. With the filter and service-order predicates set and search
        /// null, a row is shown only if both set predicates pass.
        /// </summary>
        private bool FilterKeuringsObjectListItem(object obj)
        {
            if (mCompiledFilterExpression == null && mCompiledSearchExpression == null && mCompiledServiceOrderFilterExpression == null)
                return true;

            var item = obj as KeuringsObjectListItem;
            // Rows of another type, or rows without a KeuringsObject, are always shown.
            if (item == null || item.KeuringsObject == null)
                return true;

            try
            {
                return (mCompiledFilterExpression == null || mCompiledFilterExpression(item))
                    && (mCompiledSearchExpression == null || mCompiledSearchExpression(item))
                    && (mCompiledServiceOrderFilterExpression == null || mCompiledServiceOrderFilterExpression(item));
            }
            catch
            {
                // An exception from any predicate keeps the row visible instead of ending the
                // refresh.
                return true;
            }
        }
    }
}
