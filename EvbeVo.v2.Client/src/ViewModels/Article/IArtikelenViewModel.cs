/*
 * Describes an article-browsing view model: a filter string with a search command, and selectable
 * group and article items, each backed by a settable observable collection.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using EvbeVo.v2.Client.ViewModels.Shared;

namespace EvbeVo.v2.Client.ViewModels.Article
{
    public interface IArtikelenViewModel
    {
        string CurrentFilter { get; set; }
        ICommand SearchCommand { get; }
        ArticleGroupModel SelectedGroup { get; set; }
        ObservableCollection<ArticleGroupModel> Groepen { get; set; }
        ArticleModel ArtikelSelectedItem { get; set; }
        ObservableCollection<ArticleModel> Artikelen { get; set; }
    }
}
