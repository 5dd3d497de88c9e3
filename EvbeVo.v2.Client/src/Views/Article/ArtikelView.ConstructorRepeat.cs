/*
 * Builds the article popup page, and its focus handler selects the whole content of a numeric text
 * box.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Syncfusion.SfNumericTextBox.XForms;
using Syncfusion.XForms.ComboBox;

namespace EvbeVo.v2.Client.Views.Article
{
    public partial class ArtikelView : PopupPage
	{
		public ArtikelView ()
		{
            InitializeComponent();


        }

        private void SfNumericTextBox_Focused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // Senders that are not numeric text boxes are ignored.
            if (sender is SfNumericTextBox sfNumericTextBox)
            {
                // Any exception from SelectAll is swallowed, so focus still goes ahead, just
                // without the selection.
                try
                {
                    sfNumericTextBox.SelectAll();
                }
                catch (Exception)
                {
                    
                }
             
            }
        }
    }
}
