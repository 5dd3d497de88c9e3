/*
 * Describes one menu entry: title, group, font icon, the type to navigate to, an optional view
 * type name and a parameter. Both full constructors turn a null icon name into the spinner glyph,
 * and HasIcon counts that glyph as no icon.
 */
using System;
using EvbeVo.v2.Client.Extensions.Icons;

namespace EvbeVo.v2.Client.ViewModels.Home
{
    public class MasterPageItemViewModel
    {
        public MasterPageItemViewModel()
        {
        }

        public MasterPageItemViewModel(string title, string group, string icon, Type targetType, object parameter = null)
        {
            TargetType = targetType;
            Title = title;
            Group = group;
            Icon = IconFunctions.GetFontIcon(icon ?? "fas-spinner");
            Parameter = parameter;
        }

        public MasterPageItemViewModel(string title, string group, string icon, Type targetType, string targetViewType, object parameter = null)
        {
            TargetType = targetType;
            TargetViewType = targetViewType;
            Title = title;
            Group = group;
            Icon = IconFunctions.GetFontIcon(icon ?? "fas-spinner");
            Parameter = parameter;
        }

        public string Title { get; set; }

        /// <summary>
        /// An entry built with a null icon gets the spinner glyph, so this is false for it.
        /// </summary>
        public bool HasIcon => !string.IsNullOrWhiteSpace(Icon) && Icon != IconFunctions.GetFontIcon("fas-spinner");

        public string Icon { get; set; }

        /// <summary>
        /// TargetType and TargetViewType are only set by constructors; the parameterless one leaves
        /// both null.
        /// </summary>
        public Type TargetType { get; }

        public string TargetViewType { get; }

        public string Group { get; set; }

        public object Parameter { get; set; }
    }
}
