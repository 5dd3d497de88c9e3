// Stand-in for Syncfusion.SfImageEditor.XForms: the file formats the image editor saves in
// (namespace Syncfusion.XForms.ImageEditor, which the code imports).
namespace Syncfusion.XForms.ImageEditor
{
    public enum ImageFormat
    {
        Jpeg,
        Png
    }
}
