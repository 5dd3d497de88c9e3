using System;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Extensions.Selectors
{
    /// <summary>
    /// Picks the template of a checklist row by its question (the row's Item): a grouping title
    /// gets the header, a question with a formula the formula template, an open answer the text
    /// box, every other question the option list.
    /// </summary>
    public class ChecklistDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate HeaderTemplate { get; set; }

        public DataTemplate FormulaDataTemplate { get; set; }

        public DataTemplate TextboxDataTemplate { get; set; }

        public DataTemplate OptionListDataTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var question = Read(item, "Item") ?? item;

            if (Read(question, "IsGroeperingsTitel") is true)
                return HeaderTemplate;
            if (!string.IsNullOrWhiteSpace(Read(question, "FormuleIngesteldeWaarde") as string))
                return FormulaDataTemplate;
            if (Read(question, "IsOpenAntwoord") is true)
                return TextboxDataTemplate;
            return OptionListDataTemplate;
        }

        // The rows and questions live in higher assemblies, so they are read by property name.
        private static object Read(object source, string property)
        {
            return source?.GetType().GetProperty(property)?.GetValue(source);
        }
    }
}
