/*
 * Builds the configuration page in code: three tabs whose controls bind by name to the binding
 * context's properties and commands.
 */
using System.Collections.Generic;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Extensions.Converter;
using EvbeVo.v2.Client.Localization;
using SignaturePad.Forms;
using Syncfusion.XForms.MaskedEdit;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Home
{
	public partial class ConfigurationView : ContentPage
	{
		/// <summary>
		/// The test and debug tables stay hidden unless the bound DebugMode value is true.
		/// </summary>
		private void InitializeComponent()
		{
			var humanizerConverter = new HumanizerConverter();
			Resources = new ResourceDictionary();
			Resources.Add("HumanizerConverter", humanizerConverter);
			Title = AppResources.Configuration;

			var menuItem = new ToolbarItem();
			menuItem.SetBinding(MenuItem.CommandProperty, "MenuCommand");
			var menuIcon = new IconImageSourceExtension { Icon = "fas-ellipsis-v" };
			menuItem.IconImageSource = ((IMarkupExtension<FontImageSource>)menuIcon).ProvideValue(null);
			ToolbarItems.Add(menuItem);

			var tabView = new SfTabView();
			tabView.VisibleHeaderCount = 3;

			// General tab
			var generalTab = new SfTabItem
			{
				TitleFontSize = 14,
				TitleFontAttributes = FontAttributes.Bold,
				Title = AppResources.General
			};

			var generalTable = new TableView { Intent = TableIntent.Settings, HasUnevenRows = true };

			var webserviceSection = new TableSection { Title = AppResources.WebserviceUrl };
			var syncUrlCell = new EntryCell();
			syncUrlCell.SetBinding(EntryCell.TextProperty, "SyncURL");
			syncUrlCell.Keyboard = Keyboard.Url;
			webserviceSection.Add(syncUrlCell);

			var updateSection = new TableSection { Title = AppResources.Update };
			var updateLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Margin = new Thickness(15, 10)
			};
			var updateCodeEdit = new SfMaskedEdit();
			updateCodeEdit.SetBinding(SfMaskedEdit.ValueProperty, "UpdateCode");
			updateCodeEdit.Mask = "000 000000009";
			updateCodeEdit.WidthRequest = 200;
			updateCodeEdit.HidePromptOnLeave = true;
			updateLayout.Children.Add(updateCodeEdit);
			var updateButton = new Button { Text = AppResources.Update };
			updateButton.SetBinding(Button.CommandProperty, "UpdateAppCommand");
			updateLayout.Children.Add(updateButton);
			updateSection.Add(new ViewCell { View = updateLayout });

			var versionCell = new TextCell { Text = AppResources._HuidigeVersie };
			versionCell.SetBinding(TextCell.DetailProperty, "VersionString");
			updateSection.Add(versionCell);

			var infoPageButton = new Button
			{
				Text = AppResources.HTMLInfoPage,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Start
			};
			infoPageButton.SetValue(global::Caliburn.Micro.Xamarin.Forms.Message.AttachProperty, "[Action OnHTMLPageButtonClicked]");
			infoPageButton.Margin = new Thickness(15, 10);
			updateSection.Add(new ViewCell { View = infoPageButton });

			var generalRoot = new TableRoot();
			generalRoot.Add(webserviceSection);
			generalRoot.Add(updateSection);
			generalTable.Root = generalRoot;

			var generalScroll = new ScrollView { Content = generalTable };
			generalTab.Content = generalScroll;
			tabView.Items.Add(generalTab);

			// Configuration tab
			var configurationTab = new SfTabItem
			{
				TitleFontSize = 14,
				TitleFontAttributes = FontAttributes.Bold,
				Title = AppResources.Configuration
			};

			var configurationScroll = new ScrollView();
			var configurationLayout = new StackLayout();

			var settingsTable = new TableView { Intent = TableIntent.Settings, HasUnevenRows = true };
			var settingsRoot = new TableRoot();

			var defaultsSection = new TableSection { Title = AppResources._DefaultSettings };

			var directOkCell = new SwitchCell { Text = AppResources.KeuringAutomatischSluitenNaGoedkeuring };
			directOkCell.SetBinding(SwitchCell.OnProperty, "DirectOK");
			defaultsSection.Add(directOkCell);

			var mailAfterSignOffCell = new SwitchCell { Text = AppResources.NaAfmeldenRapportageEmailen };
			mailAfterSignOffCell.SetBinding(SwitchCell.OnProperty, "MailAfterSignOff");
			defaultsSection.Add(mailAfterSignOffCell);

			var saveMapCell = new SwitchCell { Text = AppResources.KaartBijKeuringsObject };
			saveMapCell.SetBinding(SwitchCell.OnProperty, "SaveMapToKeuringsObject");
			defaultsSection.Add(saveMapCell);

			var addBomItemsCell = new SwitchCell { Text = AppResources.AddStuklijstWhenExecutingOfferte };
			addBomItemsCell.SetBinding(SwitchCell.OnProperty, "AddBOMItemsOnExecuteProposal");
			defaultsSection.Add(addBomItemsCell);

			var fileLoggingCell = new SwitchCell { Text = AppResources.FILELOGGING };
			fileLoggingCell.SetBinding(SwitchCell.OnProperty, "FileLogging");
			defaultsSection.Add(fileLoggingCell);

			var scrollEffectCell = new SwitchCell { Text = AppResources.ScrollEffectWithSnellijst };
			scrollEffectCell.SetBinding(SwitchCell.OnProperty, "ScrollEffectJumpList");
			defaultsSection.Add(scrollEffectCell);

			var loadObjectsCell = new SwitchCell { Text = AppResources.LabelKeuringsObjectenLadenOpZoeken };
			loadObjectsCell.SetBinding(SwitchCell.OnProperty, "LoadObjectsOnSearch");
			defaultsSection.Add(loadObjectsCell);

			var showBrandCell = new SwitchCell { Text = AppResources.LabelShowBrandInObjectList };
			showBrandCell.SetBinding(SwitchCell.OnProperty, "ShowBrandInObjectList");
			defaultsSection.Add(showBrandCell);

			var showSupplierNumberCell = new SwitchCell { Text = AppResources.LabelShowSupplierNumberInArticlesList };
			showSupplierNumberCell.SetBinding(SwitchCell.OnProperty, "ShowSupplierArticleNumberInArticleList");
			defaultsSection.Add(showSupplierNumberCell);

			var barcodeRegexCell = new EntryCell { Label = AppResources.BarCodeRegex };
			barcodeRegexCell.SetBinding(EntryCell.TextProperty, "BarcodeRegex");
			barcodeRegexCell.Keyboard = Keyboard.Plain;
			defaultsSection.Add(barcodeRegexCell);

			// Map tile source selection
			var mapTileCell = new ViewCell();
			var mapTileLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Margin = new Thickness(15, 10),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			mapTileLayout.Children.Add(new Label
			{
				Text = AppResources.Kaartweergave,
				TextColor = Color.Gray,
				VerticalTextAlignment = TextAlignment.Center
			});
			var mapTileSelectorLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
			var mapTileLink = new ComplexActionsLinkLabel();
			mapTileLink.SetBinding(ComplexActionsLinkLabel.ItemsSourceProperty, "MapTileSources");
			mapTileLink.SetBinding(ComplexActionsLinkLabel.SelectedItemProperty, "MaptileSource");
			mapTileLink.SetBinding(Label.TextProperty, "MaptileSource", converter: humanizerConverter);
			mapTileLink.VerticalTextAlignment = TextAlignment.Center;
			mapTileLink.HorizontalOptions = LayoutOptions.FillAndExpand;
			var mapTileTemplate = CreateTileSourceItemTemplate();
			mapTileLink.SetValue(ComplexActionsLinkLabel.ItemTemplateProperty, mapTileTemplate);
			mapTileSelectorLayout.Children.Add(mapTileLink);
			mapTileSelectorLayout.Children.Add(new BoxView
			{
				HeightRequest = 1,
				BackgroundColor = Color.Gray,
				HorizontalOptions = LayoutOptions.FillAndExpand
			});
			mapTileLayout.Children.Add(mapTileSelectorLayout);
			mapTileCell.View = mapTileLayout;
			defaultsSection.Add(mapTileCell);

			// Default service order list view selection
			var orderListCell = new ViewCell();
			var orderListLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Margin = new Thickness(15, 10),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			orderListLayout.Children.Add(new Label
			{
				Text = AppResources._ServiceorderlijstStandaardWeergave,
				TextColor = Color.Gray,
				VerticalTextAlignment = TextAlignment.Center
			});
			var orderListSelectorLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
			var orderListLink = new ComplexActionsLinkLabel();
			orderListLink.SetBinding(ComplexActionsLinkLabel.ItemsSourceProperty, "ServiceOrderListDefaultViews");
			orderListLink.SetBinding(ComplexActionsLinkLabel.SelectedItemProperty, "ServiceOrderListDefaultView");
			orderListLink.SetBinding(Label.TextProperty, "ServiceOrderListDefaultView", converter: humanizerConverter);
			orderListLink.VerticalTextAlignment = TextAlignment.Center;
			orderListLink.HorizontalOptions = LayoutOptions.FillAndExpand;
			var orderListTemplate = CreateServiceOrderListDefaultViewItemTemplate();
			orderListLink.SetValue(ComplexActionsLinkLabel.ItemTemplateProperty, orderListTemplate);
			orderListSelectorLayout.Children.Add(orderListLink);
			orderListSelectorLayout.Children.Add(new BoxView
			{
				HeightRequest = 1,
				BackgroundColor = Color.Gray,
				HorizontalOptions = LayoutOptions.FillAndExpand
			});
			orderListLayout.Children.Add(orderListSelectorLayout);
			orderListCell.View = orderListLayout;
			defaultsSection.Add(orderListCell);

			var debugModeCell = new SwitchCell { Text = AppResources.DebugMode };
			debugModeCell.SetBinding(SwitchCell.OnProperty, "DebugMode");
			defaultsSection.Add(debugModeCell);

			settingsRoot.Add(defaultsSection);

			var scannerSection = new TableSection { Title = AppResources.ScannerOpties };

			var connectScannerButton = new Button { Text = AppResources.EngageBluetoothSerialScanner };
			connectScannerButton.SetBinding(Button.CommandProperty, "FConnectScannerCommand");
			connectScannerButton.Margin = new Thickness(15, 10);
			scannerSection.Add(new ViewCell { View = connectScannerButton });

			var clearScannerButton = new Button { Text = AppResources.ClearSavedBluetoothSerialScanner };
			clearScannerButton.SetBinding(Button.CommandProperty, "ClearScannerCommand");
			clearScannerButton.Margin = new Thickness(15, 10);
			scannerSection.Add(new ViewCell { View = clearScannerButton });

			settingsRoot.Add(scannerSection);
			settingsTable.Root = settingsRoot;
			configurationLayout.Children.Add(settingsTable);

			// Test and debug options, only visible in debug mode
			var debugTable = new TableView { Intent = TableIntent.Settings, HasUnevenRows = true };
			debugTable.SetBinding(VisualElement.IsVisibleProperty, "DebugMode");
			var debugRoot = new TableRoot();

			var testSection = new TableSection { Title = AppResources._TestOpties };

			var useCacheCell = new SwitchCell { Text = AppResources.GebruikCache };
			useCacheCell.SetBinding(SwitchCell.OnProperty, "UseCache");
			testSection.Add(useCacheCell);

			var logProcessingCell = new SwitchCell { Text = "Log Processing" };
			logProcessingCell.SetBinding(SwitchCell.OnProperty, "LogProcessing");
			testSection.Add(logProcessingCell);

			var onlineModeCell = new SwitchCell();
			onlineModeCell.SetBinding(Cell.IsEnabledProperty, "IsDebug");
			onlineModeCell.Text = AppResources.WorkOnline;
			onlineModeCell.SetBinding(SwitchCell.OnProperty, "OnlineMode");
			testSection.Add(onlineModeCell);

			var saveOnChangeCell = new SwitchCell { Text = AppResources.AlleenOpslaanWanneerGewijzigd };
			saveOnChangeCell.SetBinding(SwitchCell.OnProperty, "SaveOnChangeOnly");
			testSection.Add(saveOnChangeCell);

			var loggingModeCell = new SwitchCell { Text = AppResources.Loggingmode };
			loggingModeCell.SetBinding(SwitchCell.OnProperty, "LoggingMode");
			testSection.Add(loggingModeCell);

			var animatedCell = new SwitchCell { Text = AppResources.GebruikAnimaties };
			animatedCell.SetBinding(SwitchCell.OnProperty, "Animated");
			testSection.Add(animatedCell);

			var recentButton = new Button();
			recentButton.SetValue(global::Caliburn.Micro.Xamarin.Forms.Message.AttachProperty, "[Event Clicked] = [Action OpenStack()]");
			recentButton.Text = AppResources.RecentGeopend;
			recentButton.Margin = new Thickness(15, 10);
			testSection.Add(new ViewCell { View = recentButton });

			debugRoot.Add(testSection);

			var debugSection = new TableSection { Title = AppResources._DebugOpties };

			var syncForceTestButton = new Button { Text = AppResources.SyncForceTest };
			syncForceTestButton.SetBinding(Button.CommandProperty, "TriggerSyncForceTest");
			syncForceTestButton.Margin = new Thickness(15, 10);
			debugSection.Add(new ViewCell { View = syncForceTestButton });

			var forceGcButton = new Button { Text = AppResources.ForceGCCollect };
			forceGcButton.SetBinding(Button.CommandProperty, "TriggerForceGC");
			forceGcButton.Margin = new Thickness(15, 10);
			debugSection.Add(new ViewCell { View = forceGcButton });

			var databaseOptimisationCell = new SwitchCell { Text = AppResources.EnableDatabaseOptimisationAfterSync };
			databaseOptimisationCell.SetBinding(SwitchCell.OnProperty, "DatabaseOptimisationAfterSync");
			debugSection.Add(databaseOptimisationCell);

			debugRoot.Add(debugSection);
			debugTable.Root = debugRoot;
			configurationLayout.Children.Add(debugTable);

			configurationScroll.Content = configurationLayout;
			configurationTab.Content = configurationScroll;
			tabView.Items.Add(configurationTab);

			// Signature tab
			var signatureTab = new SfTabItem
			{
				TitleFontSize = 14,
				TitleFontAttributes = FontAttributes.Bold,
				Title = AppResources.SignatureLabel
			};

			var signatureLayout = new StackLayout();
			var signatureHeader = new StackLayout();
			signatureHeader.StyleClass = new List<string>(1) { "Textheader" };
			signatureHeader.Children.Add(new Label { Text = AppResources.HandtekeningMonteur });
			signatureLayout.Children.Add(signatureHeader);

			var defaultBlackColor = (Color)Application.Current.Resources["DefaultBlackColor"];

			var signatureArea = new AbsoluteLayout();
			var signaturePad = new SignaturePadView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 200,
				VerticalOptions = LayoutOptions.Fill,
				CaptionText = AppResources.SignatureLabel,
				CaptionTextColor = defaultBlackColor,
				ClearText = AppResources.ClearLabel,
				StrokeColor = defaultBlackColor,
				StrokeWidth = 2
			};
			AbsoluteLayout.SetLayoutBounds(signaturePad, new Rectangle(0, 0, 400, 256));
			var captureSignaturePointsBehavior = new CaptureSignaturePointsBehavior();
			captureSignaturePointsBehavior.SetBinding(CaptureSignaturePointsBehavior.PointsProperty, "SignaturePoints");
			signaturePad.Behaviors.Add(captureSignaturePointsBehavior);
			signatureArea.Children.Add(signaturePad);
			signatureLayout.Children.Add(signatureArea);

			signatureTab.Content = signatureLayout;
			tabView.Items.Add(signatureTab);

			Content = tabView;
		}
	}
}
