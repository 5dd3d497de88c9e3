// Stand-in for Syncfusion.SfImageEditor.XForms: shows Source with a save button. Saving writes the
// image to a new file under the temporary folder, in the source's format (PNG for a .png source,
// else JPEG), and raises ImageSaved with that file's location. Only file and stream sources can be
// saved.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Syncfusion.XForms.ImageEditor;
using Xamarin.Forms;

namespace Syncfusion.SfImageEditor.XForms
{
    public class ImageSavedEventArgs : EventArgs
    {
        public ImageSavedEventArgs(string location)
        {
            Location = location;
        }

        /// <summary>The path of the saved image file.</summary>
        public string Location { get; }
    }

    public class SfImageEditor : ContentView
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(SfImageEditor), null, propertyChanged: (b, o, n) => ((SfImageEditor)b).mImage.Source = (ImageSource)n);

        private readonly Image mImage = new Image { Aspect = Aspect.AspectFit, VerticalOptions = LayoutOptions.FillAndExpand };

        public SfImageEditor()
        {
            var saveButton = new Button { Text = "Save" };
            saveButton.Clicked += async (s, e) => await Save();
            var layout = new StackLayout();
            layout.Children.Add(mImage);
            layout.Children.Add(saveButton);
            Content = layout;
        }

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public event EventHandler<ImageSavedEventArgs> ImageSaved;

        private async Task Save()
        {
            Stream stream;
            ImageFormat format = ImageFormat.Jpeg;
            switch (Source)
            {
                case FileImageSource file when File.Exists(file.File):
                    if (string.Equals(Path.GetExtension(file.File), ".png", StringComparison.OrdinalIgnoreCase))
                        format = ImageFormat.Png;
                    stream = File.OpenRead(file.File);
                    break;
                case StreamImageSource streamSource:
                    stream = await streamSource.Stream(CancellationToken.None);
                    break;
                default:
                    return;
            }

            var folder = Path.Combine(Path.GetTempPath(), "ImageEditor");
            Directory.CreateDirectory(folder);
            var location = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + (format == ImageFormat.Png ? ".png" : ".jpg"));
            using (stream)
            using (var target = File.Create(location))
                await stream.CopyToAsync(target);

            ImageSaved?.Invoke(this, new ImageSavedEventArgs(location));
        }
    }
}
