namespace EvbeVo.v2.Client.Views.KeuringsResultaat {

    public partial class KeuringsResultaatListView : global::Xamarin.Forms.ContentPage
    {
        private void InitializeComponent() {
            this.SetValue(global::Xamarin.Forms.Page.TitleProperty, "Historie");
            var tabView1 = new global::Syncfusion.XForms.TabView.SfTabView();
            tabView1.SetValue(global::Syncfusion.XForms.TabView.SfTabView.VisibleHeaderCountProperty, (int?)3);
            tabView1.SetBinding(global::Syncfusion.XForms.TabView.SfTabView.SelectedIndexProperty, new global::Xamarin.Forms.Binding("CurrentPageIndex"));

            var tabItem1 = new global::Syncfusion.XForms.TabView.SfTabItem();
            tabItem1.SetValue(global::Syncfusion.XForms.TabView.SfTabItem.TitleFontSizeProperty, 14d);
            tabItem1.SetValue(global::Syncfusion.XForms.TabView.SfTabItem.TitleFontAttributesProperty, global::Xamarin.Forms.FontAttributes.Bold);
            tabItem1.SetValue(global::Syncfusion.XForms.TabView.SfTabItem.TitleProperty, global::EvbeVo.v2.Client.Localization.AppResources.EHTitle);
            var stackLayout1 = new global::Xamarin.Forms.StackLayout();
            var listView1 = new global::Xamarin.Forms.ListView(global::Xamarin.Forms.ListViewCachingStrategy.RecycleElement);
            listView1.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
            listView1.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
            listView1.SetValue(global::Xamarin.Forms.ListView.HasUnevenRowsProperty, true);
            listView1.SetValue(global::Xamarin.Forms.ListView.RowHeightProperty, 60);
            listView1.SetValue(global::Xamarin.Forms.ListView.SelectionModeProperty, global::Xamarin.Forms.ListViewSelectionMode.Single);
            listView1.SetBinding(global::Xamarin.Forms.ListView.ItemsSourceProperty, new global::Xamarin.Forms.Binding("ExtraHandelingVanObjects"));
            listView1.SetBinding(global::Xamarin.Forms.ListView.SelectedItemProperty, new global::Xamarin.Forms.Binding("SelectedExtraHandeling"));
            var dataTemplate1 = new global::Xamarin.Forms.DataTemplate(() => {
                var headerLayout = new global::Xamarin.Forms.StackLayout();
                headerLayout.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                headerLayout.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                var headerLabel = new global::Xamarin.Forms.Label();
                headerLabel.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                headerLabel.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::EvbeVo.v2.Client.StaticResources.HeaderFormBackgroundColor);
                headerLabel.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::EvbeVo.v2.Client.StaticResources.HeaderFormTextColor);
                headerLabel.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 20d);
                headerLabel.SetValue(global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.Center);
                headerLabel.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.Center);
                headerLabel.SetValue(global::Xamarin.Forms.Label.TextProperty, "KeuringsResultaat");
                headerLayout.Children.Add(headerLabel);
                return headerLayout;
            });
            listView1.SetValue(global::Xamarin.Forms.ListView.HeaderTemplateProperty, dataTemplate1);
            var dataTemplate2 = new global::Xamarin.Forms.DataTemplate(() => {
                var itemLayout = new global::Xamarin.Forms.StackLayout();
                itemLayout.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                itemLayout.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.StartAndExpand);
                var itemLabel = new global::Xamarin.Forms.Label();
                itemLabel.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
                itemLabel.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
                itemLabel.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::EvbeVo.v2.Client.StaticResources.TableBackgroundUneven);
                itemLabel.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.Start);
                itemLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Text"));
                itemLayout.Children.Add(itemLabel);
                return new global::Xamarin.Forms.ViewCell { View = itemLayout };
            });
            listView1.SetValue(global::Xamarin.Forms.ListView.ItemTemplateProperty, new global::Xamarin.Forms.DataTemplate(() => new ExtraHandelingTemplate { parentValues = new object[] { listView1, stackLayout1, this } }.LoadDataTemplate()));
            stackLayout1.Children.Add(listView1);
            var button1 = new global::Xamarin.Forms.Button();
            button1.SetValue(global::Xamarin.Forms.Button.TextProperty, global::EvbeVo.v2.Client.Localization.AppResources.KrLvSkipHistory);
            button1.SetValue(global::Xamarin.Forms.VisualElement.IsVisibleProperty, false);
            button1.SetBinding(global::Xamarin.Forms.Button.CommandProperty, new global::Xamarin.Forms.Binding("SkipHistoryCommand"));
            var dataTrigger1 = new global::Xamarin.Forms.DataTrigger(typeof(global::Xamarin.Forms.Button));
            dataTrigger1.Binding = new global::Xamarin.Forms.Binding("UpdatingHistory");
            dataTrigger1.Value = "True";
            var setter1 = new global::Xamarin.Forms.Setter();
            setter1.Property = global::Xamarin.Forms.VisualElement.IsVisibleProperty;
            setter1.Value = true;
            dataTrigger1.Setters.Add(setter1);
            button1.Triggers.Add(dataTrigger1);
            stackLayout1.Children.Add(button1);
            var boxView1 = new global::Xamarin.Forms.BoxView();
            boxView1.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 40d);
            boxView1.SetValue(global::Xamarin.Forms.BoxView.ColorProperty, global::Xamarin.Forms.Color.Transparent);
            stackLayout1.Children.Add(boxView1);
            tabItem1.SetValue(global::Syncfusion.XForms.TabView.SfTabItem.ContentProperty, stackLayout1);
            tabView1.Items.Add(tabItem1);

            var tabItem2 = new global::Syncfusion.XForms.TabView.SfTabItem();
            tabItem2.SetValue(global::Syncfusion.XForms.TabView.SfTabItem.TitleFontSizeProperty, 14d);
            tabItem2.SetValue(global::Syncfusion.XForms.TabView.SfTabItem.TitleFontAttributesProperty, global::Xamarin.Forms.FontAttributes.Bold);
            tabItem2.SetValue(global::Syncfusion.XForms.TabView.SfTabItem.TitleProperty, global::EvbeVo.v2.Client.Localization.AppResources.InspectionLabel);
            var stackLayout2 = new global::Xamarin.Forms.StackLayout();
            var listView2 = new global::Xamarin.Forms.ListView(global::Xamarin.Forms.ListViewCachingStrategy.RecycleElement);
            listView2.SetValue(global::Xamarin.Forms.ListView.SelectionModeProperty, global::Xamarin.Forms.ListViewSelectionMode.Single);
            listView2.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
            listView2.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
            listView2.SetValue(global::Xamarin.Forms.ListView.HasUnevenRowsProperty, true);
            listView2.SetValue(global::Xamarin.Forms.ListView.RowHeightProperty, 60);
            listView2.SetBinding(global::Xamarin.Forms.ListView.ItemsSourceProperty, new global::Xamarin.Forms.Binding("KeuringsResultaatHistory"));
            listView2.SetBinding(global::Xamarin.Forms.ListView.SelectedItemProperty, new global::Xamarin.Forms.Binding("CurrentKeuringsResultaat"));
            var dataTemplate3 = new global::Xamarin.Forms.DataTemplate(() => {
                var headerLayout = new global::Xamarin.Forms.StackLayout();
                headerLayout.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                headerLayout.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                var headerLabel = new global::Xamarin.Forms.Label();
                headerLabel.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                headerLabel.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::EvbeVo.v2.Client.StaticResources.HeaderFormBackgroundColor);
                headerLabel.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::EvbeVo.v2.Client.StaticResources.HeaderFormTextColor);
                headerLabel.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 20d);
                headerLabel.SetValue(global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.Center);
                headerLabel.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.Center);
                headerLabel.SetValue(global::Xamarin.Forms.Label.TextProperty, "KeuringsResultaat");
                headerLayout.Children.Add(headerLabel);
                return headerLayout;
            });
            listView2.SetValue(global::Xamarin.Forms.ListView.HeaderTemplateProperty, dataTemplate3);
            var dataTemplate4 = new global::Xamarin.Forms.DataTemplate(() => {
                var itemLayout = new global::Xamarin.Forms.StackLayout();
                itemLayout.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Horizontal);
                var label1 = new global::Xamarin.Forms.Label();
                label1.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                label1.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                label1.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 20d);
                label1.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, 120d);
                label1.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.Start);
                label1.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("KeuringSoort"));
                itemLayout.Children.Add(label1);
                var label2 = new global::Xamarin.Forms.Label();
                label2.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                label2.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, 100d);
                label2.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 20d);
                label2.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.Start);
                label2.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("StartTime", stringFormat: "{0:HH:mm:ss}"));
                itemLayout.Children.Add(label2);
                var label3 = new global::Xamarin.Forms.Label();
                label3.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                label3.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, 100d);
                label3.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 20d);
                label3.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.Start);
                label3.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("EndTime", stringFormat: "{0:HH:mm:ss}"));
                itemLayout.Children.Add(label3);
                return new global::Xamarin.Forms.ViewCell { View = itemLayout };
            });
            listView2.SetValue(global::Xamarin.Forms.ListView.ItemTemplateProperty, new global::Xamarin.Forms.DataTemplate(() => new cn { parentValues = new object[] { listView2, stackLayout2, this } }.LoadDataTemplate()));
            stackLayout2.Children.Add(listView2);
            tabItem2.SetValue(global::Syncfusion.XForms.TabView.SfTabItem.ContentProperty, stackLayout2);
            tabView1.Items.Add(tabItem2);

            var tabItem3 = new global::Syncfusion.XForms.TabView.SfTabItem();
            tabItem3.SetValue(global::Syncfusion.XForms.TabView.SfTabItem.TitleFontSizeProperty, 14d);
            tabItem3.SetValue(global::Syncfusion.XForms.TabView.SfTabItem.TitleFontAttributesProperty, global::Xamarin.Forms.FontAttributes.Bold);
            tabItem3.SetValue(global::Syncfusion.XForms.TabView.SfTabItem.TitleProperty, global::EvbeVo.v2.Client.Localization.AppResources.AdviesArtikelen);
            var listView3 = new global::Xamarin.Forms.ListView(global::Xamarin.Forms.ListViewCachingStrategy.RecycleElement);
            listView3.SetBinding(global::Xamarin.Forms.ListView.ItemsSourceProperty, new global::Xamarin.Forms.Binding("PartRequestHistory", global::Xamarin.Forms.BindingMode.OneWay));
            listView3.SetValue(global::Xamarin.Forms.ListView.HasUnevenRowsProperty, true);
            listView3.SetValue(global::Xamarin.Forms.ListView.IsGroupingEnabledProperty, true);
            var dataTemplate5 = new global::Xamarin.Forms.DataTemplate(() => {
                var groupLabel = new global::Xamarin.Forms.Label();
                groupLabel.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                groupLabel.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::EvbeVo.v2.Client.StaticResources.HeaderFormBackgroundColor);
                groupLabel.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 20d);
                groupLabel.SetValue(global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.Center);
                groupLabel.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.Center);
                groupLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Group.GroupTitle"));
                return new global::Xamarin.Forms.ViewCell { View = groupLabel };
            });
            listView3.SetValue(global::Xamarin.Forms.ListView.GroupHeaderTemplateProperty, dataTemplate5);
            var dataTemplate6 = new global::Xamarin.Forms.DataTemplate(() => {
                var itemLayout = new global::Xamarin.Forms.StackLayout();
                itemLayout.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.StartAndExpand);
                itemLayout.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.StartAndExpand);
                var label1 = new global::Xamarin.Forms.Label();
                label1.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
                label1.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
                label1.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::EvbeVo.v2.Client.StaticResources.TableBackgroundUneven);
                label1.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.Start);
                label1.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("DeelBeschrijving"));
                itemLayout.Children.Add(label1);
                var label2 = new global::Xamarin.Forms.Label();
                label2.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
                label2.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
                label2.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::EvbeVo.v2.Client.StaticResources.TableBackgroundUneven);
                label2.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.Start);
                label2.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("PartCounterHistories.Count"));
                itemLayout.Children.Add(label2);
                return new global::Xamarin.Forms.ViewCell { View = itemLayout };
            });
            listView3.SetValue(global::Xamarin.Forms.ListView.ItemTemplateProperty, new global::Xamarin.Forms.DataTemplate(() => new PartRequestHistoryTemplate().LoadDataTemplate()));
            tabItem3.SetValue(global::Syncfusion.XForms.TabView.SfTabItem.ContentProperty, listView3);
            tabView1.Items.Add(tabItem3);

            this.SetValue(global::Xamarin.Forms.ContentPage.ContentProperty, tabView1);
        }
    }
}
