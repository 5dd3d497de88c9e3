/*
 * Handles the image editor's save event by copying the saved image over the photo path of the
 * finding selected in the bound view model.
 */
using System;
using System.IO;
using Syncfusion.SfImageEditor.XForms;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Views.KeuringsResultaat
{
	public partial class KeuringsResultaatBevindingenView : ContentPage
	{
		async void SfImageEditor_OnImageSaved(object sender, ImageSavedEventArgs args)
		{
			string imagePath = args.Location;
			var vM = (ViewModels.KeuringsResultaat.KeuringsResultaatBevindingenViewModel)BindingContext;

			// Falls back to Guid.Empty when the state manager has no current relatie.
			var path = await BusinessLogic.ModelFunctions.KeuringsObject.GetBevindingPhotoPath(vM.FileHelper,
				vM.StateManager.CurrentRelatie ?? Guid.Empty, vM.CurrentKeuringsResultaatBevinding.BevindingId);

			File.Copy(imagePath, path, true);
		}
	}
}
