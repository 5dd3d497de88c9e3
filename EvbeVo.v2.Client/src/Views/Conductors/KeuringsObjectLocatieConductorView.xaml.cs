/*
 * Code-behind for a Xamarin.Forms page that turns clicks on buttons inside a Syncfusion tree view
 * into commands on the bound view model. Each row button finds the tree node whose location
 * matches its own binding context and passes that node to the view model's add, edit or select
 * command. The view model is then given the tree view itself.
 */
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.ViewModels.Conductors;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.TreeView.Engine;
using Syncfusion.XForms.TreeView;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Conductors
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KeuringsObjectLocatieConductorView : ContentPage
    {
        /// <summary>
        /// Null whenever the BindingContext is not this view model type.
        /// </summary>
        private KeuringsObjectLocatieConductorViewModel? KeuringsObjectLocatieConductorViewModel => this.BindingContext as KeuringsObjectLocatieConductorViewModel;

		public KeuringsObjectLocatieConductorView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Depth-first, pre-order flattening: each parent is appended before its descendants, so
        /// for A with children B and C, the result is A, B, C.
        /// </summary>
        private void CollectAllNodes(List<TreeViewNode> nodes, List<TreeViewNode> result)
        {
            foreach (var node in nodes)
            {
                result.Add(node);
                if (node.ChildNodes !=null && node.ChildNodes.Count > 0)
                {
                    CollectAllNodes(node.ChildNodes.ToList(), result);
                }
            }
        }

        /// <summary>
        /// Every node's Content must be a KeuringsObjectLokatie for the cast below. Returns the
        /// first node whose LokatieId equals that of the button's item, or null if none match.
        /// </summary>
        private TreeViewNode? GetCurrentNode(Button button)
        {
            var allnodes = new List<TreeViewNode>();
            CollectAllNodes(treeView.Nodes.ToList(), allnodes);

            var vm = button.BindingContext as KeuringsObjectLokatie;
            var anode = allnodes.Where(n => ((KeuringsObjectLokatie)n.Content).LokatieId == vm.LokatieId).FirstOrDefault();
            return anode;
        }

        private void AddButton_Clicked(object sender, EventArgs e)
        {
            if (sender is Button btn)
            {
                KeuringsObjectLocatieConductorViewModel.AddLocation.Execute(GetCurrentNode(btn));

            }
            // Set after the command is executed, and also when the sender is not a Button.
            KeuringsObjectLocatieConductorViewModel.CurrentTreeView = treeView;
        }

        private void EditButton_Clicked(object sender, EventArgs e)
        {
            if (sender is Button btn)
            {
                KeuringsObjectLocatieConductorViewModel.EditLocation.Execute(GetCurrentNode(btn));
            }
            KeuringsObjectLocatieConductorViewModel.CurrentTreeView = treeView;
        }

        private void SelectButton_Clicked(object sender, EventArgs e)
        {
            if (sender is Button btn)
            {
                KeuringsObjectLocatieConductorViewModel.SelectLocation.Execute(GetCurrentNode(btn));
            }
            KeuringsObjectLocatieConductorViewModel.CurrentTreeView = treeView;
        }

        private void SearchBar_TextChanged(object sender, EventArgs e)
        {
            var text = ((TextChangedEventArgs)e).NewTextValue;

            // True only for a non-null empty string. Typing runs no search; clearing the bar does,
            // with the SearchBar as the command parameter.
            if (text != null && string.IsNullOrEmpty(text)) //text is emtpy
            {
                if (sender is SearchBar searchBar)
                {
                    KeuringsObjectLocatieConductorViewModel.SearchCommand.Execute(searchBar);
                }
            }
        }

        private void GlobalAddButton_Clicked(object sender, EventArgs e)
        {
            if (sender is ToolbarItem)
            {
                // Runs only for a toolbar item, with no command parameter.
                KeuringsObjectLocatieConductorViewModel.AddCommand.Execute(null);
            }
            KeuringsObjectLocatieConductorViewModel.CurrentTreeView = treeView;
        }
    }
}
