/*
 * Hosts an SfTreeView and keeps it in step with the collection it displays. When the items source
 * changes, the view subscribes to the source's collection notifications and refreshes the tree. A
 * Reset notification rebuilds the tree items and invalidates this view's layout. Clearing the
 * binding context removes that subscription.
 */
using System;
using System.ComponentModel;
using Syncfusion.XForms.TreeView;
using Xamarin.Forms;
using EvbeVo.v2.Client.ViewModels.Generic;

namespace EvbeVo.v2.Client.Views.Generic
{
    public partial class LocationTreeView : ContentView
    {
        public LocationTreeView()
        {

			InitializeComponent();

		}

        void TreeView_BindingContextChanged(System.Object sender, System.EventArgs e)
        {
            // Copies this view's context to each behavior so their bindings resolve against the
            // same object.
            foreach(var behavior in treeView.Behaviors)
            {
                behavior.BindingContext = BindingContext;
            }

            if(BindingContext == null)
            {
                if(treeView != null && treeView.ItemsSource is System.Collections.Specialized.INotifyCollectionChanged notifyCollectionChanged)
                {
                    notifyCollectionChanged.CollectionChanged -= C_CollectionChanged;
                }
            }
        }



        void TreeView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes are ignored.
            if (e.PropertyName == nameof(SfTreeView.ItemsSource))
            {
				if (treeView.ItemsSource != null)
				{
					if (treeView.ItemsSource is System.Collections.Specialized.INotifyCollectionChanged notifyCollectionChanged)
					{
						notifyCollectionChanged.CollectionChanged += C_CollectionChanged;
					}

					treeView.RefreshView();
				}
            }
        }

		void C_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
            // Only Reset is handled here; other actions such as Add or Remove are ignored.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
			{
				if (treeView != null)
				{
					treeView.ResetTreeViewItems(null);
					treeView.RefreshView();
				}
				this.InvalidateLayout();
			}
		}
	}
}
