// Stand-in for Syncfusion.SfDataForm.XForms: the namespace Syncfusion.SfDataForm.XForms, which the
// code imports, holds the editor names the data form knows by default.
namespace Syncfusion.SfDataForm.XForms
{
    public static class DataFormEditorNames
    {
        public const string Text = "Text";
        public const string Numeric = "Numeric";
        public const string MultilineText = "MultilineText";
        public const string Date = "Date";
        public const string Time = "Time";
        public const string Bool = "Bool";
        public const string DropDown = "DropDown";
    }
}
