using System.Windows.Input;

namespace EvbeVo.v2.Client.ViewModels.Home
{
    /// <summary>
    /// Plain properties without change notification, so edits after binding do not refresh the
    /// view.
    /// </summary>
    public class HomeInformationItemModel
    {
        #region properties

        /// <summary>
        /// Gets or Sets value of title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or Sets value of description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or Sets value for on click command
        /// </summary>
        public ICommand OnClickCommand { get; set; }

        #endregion

        #region constructors
        
        /// <summary>
        /// OnClickCommand stays null here, so the item has no tap action.
        /// </summary>
        public HomeInformationItemModel(string title, string description)
        {
            Title = title;
            Description = description;
        }

        public HomeInformationItemModel(string title, string description, ICommand ClickCommand)
        {
            Title = title;
            Description = description;
            OnClickCommand = ClickCommand;
        }

        /// <summary>
        /// Parameterless constructor leaves Title, Description and OnClickCommand null, so bindings
        /// must tolerate nulls.
        /// </summary>
        public HomeInformationItemModel() { }

        #endregion

    }
}
