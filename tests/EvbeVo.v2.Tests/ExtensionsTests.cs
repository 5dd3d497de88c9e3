using System;
using System.Threading;
using System.Threading.Tasks;
using EvbeVo.v2.Client.Extensions.Converter;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Extensions.Icons;
using EvbeVo.v2.Client.Extensions.Validations;
using NodaTime;
using Xamarin.Forms;
using Xunit;

namespace EvbeVo.v2.Tests
{
    public class ExtensionsTests
    {
        private class ErrorSink : IErrorHandler
        {
            public readonly TaskCompletionSource<Exception> Gevangen = new TaskCompletionSource<Exception>();
            public void HandleError(Exception ex) => Gevangen.TrySetResult(ex);
        }

        [Fact]
        public async Task AsyncCommandRunsOnlyWhenAllowedAndReportsFailure()
        {
            var sink = new ErrorSink();
            var toegestaan = false;
            var command = new AsyncCommand(() => throw new InvalidOperationException("kapot"), () => toegestaan, sink);

            command.Execute(null);
            Assert.False(sink.Gevangen.Task.IsCompleted);

            toegestaan = true;
            command.Execute(null);
            var ex = await sink.Gevangen.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal("kapot", ex.Message);
        }

        [Fact]
        public void ValidatorReportsBrokenRulesPerProperty()
        {
            string achternaam = null;
            var validator = new Validator();
            validator.AddValidationRule(() => achternaam)
                     .Condition(() => string.IsNullOrWhiteSpace(achternaam))
                     .Message("Achternaam ontbreekt");

            Assert.True(validator.HasError);
            Assert.Equal("Achternaam ontbreekt", validator[nameof(achternaam)]);
            Assert.Equal("Achternaam ontbreekt", validator.Validate());

            achternaam = "Jansen";
            Assert.False(validator.HasError);
            Assert.Equal(string.Empty, validator.Validate());
        }

        [Fact]
        public void SignatureSurvivesStorageAndEmptyMeansNotSigned()
        {
            var punten = new[] { new Point(1.5, 2), new Point(300, 40.25) };
            Assert.Equal(punten, SignatureConverter.Convert(SignatureConverter.ConvertBack(punten)));
            Assert.Equal(string.Empty, SignatureConverter.ConvertBack(Array.Empty<Point>()));
        }

        [Fact]
        public void IconNamesGiveTheirGlyph()
        {
            Assert.Equal("\uf0c7", IconFunctions.GetFontIcon("fas-save"));
            Assert.Equal("\ue88a", IconFunctions.GetFontIcon("md-home"));
            Assert.Equal("", IconFunctions.GetFontIcon("fas-no-such-icon"));
        }

        [Fact]
        public void InstantConverterShowsAmsterdamClockTime()
        {
            var start = Instant.FromUtc(2024, 3, 1, 7, 15);
            Assert.Equal("08:15", new InstantConverter().Convert(start, typeof(string), "HH\\:mm", null));
        }
    }
}
