/*
 * Specializes the generic selection list for ContactPersonListItem entries, passing the title and
 * the optional source, null by default, to the base constructor.
 */
using System.Collections.Generic;
using EvbeVo.v2.Client.ViewModels.Misc;

namespace EvbeVo.v2.Client.ViewModels.Generic
{
    public class ContactPersonSelectionListViewModel : SelectionListViewModel<ContactPersonListItem>
    {
        public ContactPersonSelectionListViewModel(string title, IEnumerable<ContactPersonListItem> source = null) : base(
            title, source)
        {
        }
    }
}
