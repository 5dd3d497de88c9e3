/*
 * Checks three client controls directly, without the host's screens. It covers whether
 * RelayGesture runs its action and with which parameter, the feature and layer
 * MapViewFeatureProvider builds for a relation pin, and SimpleLinkLabel's text and enabled state
 * following its command.
 */
using System;
using System.Linq;
using AndroidHost.Headless;
using EvbeVo.v2.Client.Controls;
using Mapsui;
using Mapsui.Styles;
using Xamarin.Forms;
using Xunit;

namespace EvbeVo.v2.Tests
{
    [Collection("Forms")]
    public class ControlsTests
    {
        [Fact]
        public void RelayGestureFiltersOnGestureAndPassesOnlyItsOwnType()
        {
            string ontvangen = "niets";
            // The second lambda is the filter: only a left swipe may run the gesture.
            var gesture = new RelayGesture<string>((r, s) => ontvangen = s, (r, s) => r.GestureType == GestureType.SwipeLeft);

            Assert.True(gesture.CanExecuteGesture(new GestureResult { GestureType = GestureType.SwipeLeft }, "kenmerk"));
            Assert.False(gesture.CanExecuteGesture(new GestureResult { GestureType = GestureType.Tap }, "kenmerk"));

            // The action still runs for an int parameter, but it receives null in place of 42, so
            // ontvangen changes from its start value to null.
            gesture.ExecuteGesture(new GestureResult(), 42);
            Assert.Null(ontvangen);
        }

        [Fact]
        public void RelatiePinCarriesItsIdLabelAndEmbeddedPin()
        {
            var id = Guid.NewGuid();
            var provider = new MapViewFeatureProvider();
            var features = MapViewFeatureProvider.CreateSvgFeature(new MPoint(5, 52), id, "Jansen BV");
            // The layer is built with a null first argument, and the provider keeps it as
            // PointLayer.
            var layer = provider.CreateSvgLayer(null, features);

            var pin = Assert.Single(features);
            Assert.Equal(id.ToString(), pin["Id"]);
            Assert.Equal("Jansen BV", pin["Label"]);
            Assert.Equal(SymbolType.Image, pin.Styles.OfType<SymbolStyle>().Single().SymbolType);
            Assert.Equal("Jansen BV", pin.Styles.OfType<LabelStyle>().Single().Text);
            Assert.Same(layer, provider.PointLayer);
            // Both pin images must be embedded resources of the controls assembly under these
            // names.
            foreach (var naam in new[] { "Pin.svg", "RedPin.svg" })
                Assert.NotNull(typeof(MapViewFeatureProvider).Assembly.GetManifestResourceStream("EvbeVo.v2.Client.Controls.Resources." + naam));
        }

        [Fact]
        public void SimpleLinkLabelShowsTextAndFollowsItsCommand()
        {
            var mag = false;
            var command = new Command(() => { }, () => mag);
            var link = new SimpleLinkLabel { Text = "Terug", Command = command };

            Assert.Equal("Terug", link.DescLabel.Text);
            // The command's CanExecute is false at first, so the link starts disabled.
            // ChangeCanExecute makes it read the new value.
            Assert.False(link.IsEnabled);
            mag = true;
            command.ChangeCanExecute();
            Assert.True(link.IsEnabled);
        }
    }
}
