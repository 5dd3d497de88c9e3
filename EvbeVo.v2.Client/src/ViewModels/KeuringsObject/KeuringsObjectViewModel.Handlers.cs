/*
 * Backs the inspection-object edit screen: change handlers copy picked list items into
 * CurrentKeuringsObject, while other methods load field captions, open the characteristic and
 * location pickers, take or pick a photo, and turn a barcode or NFC scan into an object number.
 * Validation runs in two stages, a forced-scan setting check and then the configured rules, and
 * both feed UpdateMessage. UpdateMessage first has CheckCharacteristics rewrite ErrorMessage and
 * then appends the rule errors. CurrentKeuringsObject and ErrorMessage are the state shared by
 * nearly all members. OverrideError is raised while another screen is opened on top of this one.
 */
using System;
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Linq;
using NodaTime;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using System.Drawing;
using System.Threading.Tasks;
using Xamarin.Forms;
using EvbeVo.v2.Shared.Common;
using static EvbeVo.v2.Shared.Common.Constantes;
using Rg.Plugins.Popup.Services;
using Caliburn.Micro.Xamarin.Forms;
using EvbeVo.v2.Client.BusinessLogic.ModelFunctions;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Conductors;
using EvbeVo.v2.Client.ViewModels.Generic;
using EvbeVo.v2.Client.ViewModels.KeuringsResultaat;
using EvbeVo.v2.Client.ViewModels.ServiceOrder;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using ReactiveUI.Fody.Helpers;

namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
	public partial class KeuringsObjectViewModel : CYSANOValidatingScreen, IIsSingleton
	{
		#region Methods
		/// <summary>
		/// Accu and QualityCode mirror each other for Torvirix objects. Each handler sets the other,
		/// and the null check together with an unchanged value keeps this from looping.
		/// </summary>
		public void OnAccuChanged()
		{
			if (Accu == null)
			{
				return;
			}

			// Both the list id and its description are stored, so the object keeps the display
			// text next to the key.
			CurrentKeuringsObject.TypeAccuId = Accu.LijstId;
			CurrentKeuringsObject.TypeAccu = Accu.Omschrijving;

			if (mIsAnsul)
			{
				QualityCode = Accu;
			}
		}

		public void OnLampChanged()
		{
			// A null selection, such as while the list is being rebuilt, leaves the stored id as
			// it was rather than clearing it.
			if (Lamp == null)
			{
				return;
			}

			CurrentKeuringsObject.TypeLampId = Lamp.LijstId;
		}

		public void OnPictoChanged()
		{
			if (Picto == null)
			{
				return;
			}

			CurrentKeuringsObject.PictogramId = Picto.LijstId;
		}

		public void OnQualityCodeChanged()
		{
			if (QualityCode == null)
			{
				return;
			}

			// When mIsAnsul is set, the quality-code picker stands in for the accu type: it writes
			// TypeAccuId and TypeAccu and returns before the object's own QualityCode is touched.
			if (mIsAnsul)
			{
				CurrentKeuringsObject.TypeAccuId = QualityCode.LijstId;
				CurrentKeuringsObject.TypeAccu = QualityCode.Omschrijving;
				Accu = QualityCode;

				return;
			}

			CurrentKeuringsObject.QualityCode = QualityCode.LijstId;
		}

		/// <summary>
		/// Fills the five optional-field captions in two layers: first the localized defaults, then
		/// any non-blank caption stored for the object's category, field by field. Any exception
		/// ends the method quietly, so the captions already set remain.
		/// </summary>
		public async Task SetOptionalLabelsAsync()
		{
			try
			{
				if (CurrentLabelsOptioneleVelden == null)
				{
					// A new instance is made only when none exists; otherwise the current one is
					// overwritten in place.
					CurrentLabelsOptioneleVelden = new StamtabelLabelsOptioneleVelden();
				}

				CurrentLabelsOptioneleVelden.LabelOptioneelVeld1 = AppResources.OptionalFieldOneLabel ?? "";
				CurrentLabelsOptioneleVelden.LabelOptioneelVeld2 = AppResources.OptionalFieldTwoLabel ?? "";
				CurrentLabelsOptioneleVelden.LabelOptioneelVeld3 = AppResources.OptionalFieldThreeLabel ?? "";
				CurrentLabelsOptioneleVelden.LabelOptioneelVeld4 = AppResources.OptionalFieldFourLabel ?? "";
				CurrentLabelsOptioneleVelden.LabelOptioneelVeld5 = AppResources.OptionalFieldFiveLabel ?? "";

				// Keyed by the object's category id. If that category has only caption 2 filled,
				// only field 2 replaces its default and the other four keep the localized text.
				var categorieLabels = await DataService.Get<StamtabelLabelsOptioneleVelden>(CurrentKeuringsObject.Categorieid);

				if (categorieLabels == null)
				{
					return;
				}
				if (!string.IsNullOrWhiteSpace(categorieLabels.LabelOptioneelVeld1))
				{
					CurrentLabelsOptioneleVelden.LabelOptioneelVeld1 = categorieLabels.LabelOptioneelVeld1;
				}
				if (!string.IsNullOrWhiteSpace(categorieLabels.LabelOptioneelVeld2))
				{
					CurrentLabelsOptioneleVelden.LabelOptioneelVeld2 = categorieLabels.LabelOptioneelVeld2;
				}

				if (!string.IsNullOrWhiteSpace(categorieLabels.LabelOptioneelVeld3))
				{
					CurrentLabelsOptioneleVelden.LabelOptioneelVeld3 = categorieLabels.LabelOptioneelVeld3;
				}
				if (!string.IsNullOrWhiteSpace(categorieLabels.LabelOptioneelVeld4))
				{
					CurrentLabelsOptioneleVelden.LabelOptioneelVeld4 = categorieLabels.LabelOptioneelVeld4;
				}
				if (!string.IsNullOrWhiteSpace(categorieLabels.LabelOptioneelVeld5))
				{
					CurrentLabelsOptioneleVelden.LabelOptioneelVeld5 = categorieLabels.LabelOptioneelVeld5;
				}
			}
			catch (Exception)
			{
			}

		}

		/// <summary>
		/// Opens the characteristic picker at the given step. The picker walks on through the later
		/// steps and writes the chosen category, kind, brand and type to the current object.
		/// </summary>
		public async Task OpenKenmerk(KenmerkSelectionStep step)
		{
			// OverrideError stays raised for as long as the awaited picker navigation takes, and
			// is lowered once it returns.
			OverrideError = true;
			await Navigator.For<KeuringsObjectKenmerkenConductorViewModel>()
				.WithParam(x => x.KeuringsObject, CurrentKeuringsObject)
				.WithParam(x => x.ParentKo, ParentKO)
				.WithParam(x => x.CurrentStep, step)
				.Navigate(true);
			OverrideError = false;
		}

		public void OpenLocatie()
		{
			OverrideError = true;
			// The location search opens with the object's current location path already filled in
			// as search text.
			Navigator.For<KeuringsObjectLocatieConductorViewModel>()
				.WithParam(x => x.SearchText, CurrentKeuringsObject.Lokatiepad)
				.Navigate(true);
			OverrideError = false;
		}

		/// <summary>
		/// PickPhoto true takes the image from the gallery, false from the camera. The image is
		/// then stamped, copied to the object's photo path, recorded on the object and shown.
		/// </summary>
		public async Task Photo(bool PickPhoto)
		{
			await CrossMedia.Current.Initialize();

			// The camera must be present and permitted even when picking from the gallery.
			// Permission is checked, then requested once. If either fails, the method logs and
			// stops.
			if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported ||
			    (await Permissions.CheckStatusAsync<Permissions.Camera>() != PermissionStatus.Granted && await Permissions.RequestAsync<Permissions.Camera>() != PermissionStatus.Granted))
			{
				Logger.WriteError(new TornevelManualException("no camera!"));
				return;
			}

			var file = (MediaFile)null;

			if (PickPhoto)
			{
				// When picking is not yet supported, each of the four permissions not yet granted
				// is requested, and support is then checked again.
				if (!CrossMedia.Current.IsPickPhotoSupported)
				{
					PermissionStatus cameraStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();
					PermissionStatus mediaStatus = await Permissions.CheckStatusAsync<Permissions.Media>();
					PermissionStatus storageStatus = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
					PermissionStatus storageStatus1 = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();

					if (cameraStatus != PermissionStatus.Granted)
					{
						await Permissions.RequestAsync<Permissions.Camera>();
					}

					if (mediaStatus != PermissionStatus.Granted)
					{
						await Permissions.RequestAsync<Permissions.Media>();
					}

					if (storageStatus != PermissionStatus.Granted)
					{
						await Permissions.RequestAsync<Permissions.StorageRead>();
					}

					if (storageStatus1 != PermissionStatus.Granted)
					{
						await Permissions.RequestAsync<Permissions.StorageWrite>();
					}
				}

				if (CrossMedia.Current.IsPickPhotoSupported)
				{
					file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { CompressionQuality = 30 });
				}
			}
			else
			{
				// A camera shot is stored in a folder named after the object's RelatieId, under a
				// file named after its KeuringsObjectId.
				file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
				{
					CompressionQuality = 30,
					Directory = CurrentKeuringsObject.RelatieId.ToString() ?? "",
					Name = $"{CurrentKeuringsObject.KeuringsObjectId}.jpg"
				});
			}

			// A cancelled capture or pick yields no file or path, and the object and image stay
			// unchanged.
			if (file?.Path == null)
			{
				return;
			}

			try
			{
				// EditImage returns image bytes stamped with "Obj:", the object number and the
				// current time as dd-MM-yyyy HH:mm, and these overwrite the source file. If
				// stamping fails, the unstamped file is still copied below.
				var bytes = Functions.EditImage(file.Path,
					$"Obj:{CurrentKeuringsObject.Nummmer} {DateTime.Now:dd-MM-yyyy HH:mm}");
				_filehelper.WriteBytes(file.Path, bytes);
			}
			catch (Exception)
			{
			}

			// The destination comes from RelatieId and KeuringsObjectId. FotoLokatie then records
			// the relative form "Foto - KeuringsObjecten/<id>.jpg".
			var destPath = await BusinessLogic.ModelFunctions.KeuringsObject.GetKeuringsObjectPath(CurrentKeuringsObject.RelatieId,
				CurrentKeuringsObject.KeuringsObjectId);
			_filehelper.Copy(file.Path, destPath);

			CurrentKeuringsObject.FotoLokatie = "Foto - KeuringsObjecten/" + CurrentKeuringsObject.KeuringsObjectId +
			                                    ".jpg";

			// The image is loaded from the copied file, so the view shows what is now stored for
			// the object.
			var bestaatoud = await BusinessLogic.ModelFunctions.KeuringsObject.GetKeuringsObjectPath(CurrentKeuringsObject.RelatieId,
				CurrentKeuringsObject.KeuringsObjectId);
			Image = ImageSource.FromFile(bestaatoud);
		}

		/// <summary>
		/// Returns true only when the object's category has a sub-object entry and at least one
		/// option of that sub-object category is counted, is not a part, and is not excluded from
		/// planning. A null NietInPlanning counts as not excluded. Categorieid must have a value.
		/// </summary>
		private bool CategoryConfigException(Domain.Entities.KeuringsObject inspectionObject)
		{
			var subObjectConfig = DataService.SubObjectCategories?.FirstOrDefault(x =>
				x.CategorieId == inspectionObject.Categorieid.Value);

			if (subObjectConfig == null)
			{
				return false;
			}

			return Enumerable.Any<StamtabelkenmerkCategorieOpties>(DataService.CategorieOpties,
				x => x.KenmerkId == subObjectConfig.SubObjectCategorieId && !x.NietMeetellen &&
				     !x.SubObjectAlsOnderdeel &&
				     (x.NietInPlanning == null || !x.NietInPlanning.Value));
		}

		/// <summary>
		/// Opens the scanner popup, then subscribes to its scan stream, so each scan it emits is
		/// handled by OnScanResult. Errors are logged.
		/// </summary>
		public async void Scan()
		{
			try
			{
				ScannerViewModel scannerViewModel = new ScannerViewModel();

				await PopupNavigation.NavigateToViewModelAsync(scannerViewModel);
				scannerViewModel.ScanObservable.Subscribe(OnScanResult);
			}
			catch (Exception exception)
			{
				Logger.WriteError(exception);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Only explicit disposal releases anything. A call with disposing false does nothing.
			if (!disposing)
			{
				return;
			}

			Image = null;

			ChangeScanTarget = null;
			OpenMapViewCommand = null;
			OpenLocatieCommand = null;
			OpenKenmerkCommand = null;
			ScanCommand = null;
			PhotoCommand = null;
			OpenMapViewCommand = null;
			ResetDatePickerCommand = null;

			AccuKeuzeLijstItems = null;
			LampKeuzeLijstItems = null;
			PictogramKeuzeLijstItems = null;
			QualityCodeKeuzelijstItems = null;

			// Subscriptions held in _disposable end here, before the base class disposes.
			_disposable.Dispose();

			base.Dispose(true);
		}

		public override Task CloseAsync()
		{
			// The current-object id in StateManager is cleared only when the screen disposes and
			// no result status is pending.
			if (DoDispose)
			{
				if (StatusAfterEditing == null)
				{
					StateManager.CurrentKeuringsObject = default(Guid?);
				}
			}

			OverrideError = false;

			// With a pending status, the underlying list is told not to show its menu when
			// reactivated, and the result screen opens with the status, follow-up flag, view-only
			// mode and this object's id.
			if (StatusAfterEditing != null)
			{
				Navigator.ListStack().OfType<KeuringsObjectenListViewModel>().LastOrDefault()
					?.DoNotShowMenuOnActivate();
				Navigator.For<KeuringsResultaatViewModel>()
					.WithParam(y => y.CurrentStatus, (KeuringsStatus)StatusAfterEditing)
					.WithParam(y => y.FollowUpActionMandatory, FollowUpMandatoryAfterEditing)
					.WithParam(y => y.ViewOnly, ViewOnly)
					.WithParam(y => y.PreviousObjectId, CurrentKeuringsObject.KeuringsObjectId)
					.Navigate(true);
			}

			return base.CloseAsync();
		}

		private void SetEndOfLife(DateTime? value)
		{
			if (CurrentKeuringsObject != null)
			{
				CurrentKeuringsObject.AfschijvingsJaar = value;

				// Raising the change for EindeLevensduurEntry makes the bound end-of-life field
				// reread the new year. Without an object, nothing is written.
				NotifyOfPropertyChange("EindeLevensduurEntry");
			}
		}

		private void OnNfcTagRead(string tagId)
		{
			var result = ConvertRFIDTagIdToObjectNumber(tagId);
			OnScanResult(result);
		}

		/// <summary>
		/// Splits the tag id on '-' and joins the groups in reverse order, so "04-A1-B2" becomes
		/// "B2A104". An id without '-' comes back unchanged.
		/// </summary>
		private string ConvertRFIDTagIdToObjectNumber(string tagId)
		{
			var tagIdResult = "";

			var idSplit = tagId.Split('-');

			for (int i = idSplit.Length - 1; i >= 0; i--)
			{
				tagIdResult += idSplit[i];
			}

			return tagIdResult;
		}

		/// <summary>
		/// Returns true at once when no invalid characters are configured. Otherwise, for each
		/// symbol, it names which of the category, kind, brand or type descriptions contain it. It
		/// replaces ErrorMessage with the result and returns true only when nothing matched.
		/// </summary>
		private bool CheckCharacteristics()
		{
			if (ObjectInvalidCharacters?.Any() != true)
			{
				return true;
			}

			var aErrorMessage = string.Empty;

			foreach (var symbol in ObjectInvalidCharacters)
			{
				if (!string.IsNullOrWhiteSpace(aErrorMessage))
				{
					aErrorMessage += Environment.NewLine;
				}

				if (SelectedCategorie?.Omschrijving?.Contains(symbol) == true)
				{
					aErrorMessage +=
						$"{AppResources.CategoryLabel} {AppResources.Contains.ToLower()} {symbol}";
				}

				if (SelectedSoort?.Omschrijving?.Contains(symbol) == true)
				{
					aErrorMessage +=
						$"{AppResources.KindLabel} {AppResources.Contains.ToLower()} {symbol}";
				}

				if (SelectedMerk?.Omschrijving?.Contains(symbol) == true)
				{
					aErrorMessage +=
						$"{AppResources.BrandLabel} {AppResources.Contains.ToLower()} {symbol}";
				}

				if (SelectedType?.Omschrijving?.Contains(symbol) == true)
				{
					aErrorMessage +=
						$"{AppResources.TypeLabel} {AppResources.Contains.ToLower()} {symbol}";
				}
			}

			ErrorMessage = aErrorMessage;
			return string.IsNullOrWhiteSpace(aErrorMessage);
		}

		private async Task CheckValidation(string property = null)
		{
			var errors = new List<string>();

			if (CurrentKeuringsObject != null)
			{
				// The forced-scan setting is read as a bool, and a missing or unparsable value
				// counts as false. When true, a blank object number adds an error.
				if (bool.TryParse(
					(await mPdaSettingsService.GetAllAsync(pdaSetting =>
						pdaSetting.Setting == "configForceScanNewObjectNumber")).FirstOrDefault()?.Value,
					out bool needsScan) && needsScan &&
				    string.IsNullOrWhiteSpace(CurrentKeuringsObject.Nummmer))
				{
					errors.Add(string.Format(AppResources.XMayNotBeEmpty, "Nummer") ?? "");
				}

				UpdateMessage(errors);
			}

			if (ValidationRules == null || !ValidationRules.Any() || CurrentKeuringsObject == null)
			{
				return;
			}

			// A named property that matches no rule (compared without case) ends the check early.
			// A null or blank property runs every rule.
			if (!string.IsNullOrWhiteSpace(property) &&
			    !ValidationRules.Any(q =>
				    q.Property.ToLower() ==
				    property.ToLower()))
			{
				return;
			}

			errors.AddRange(
				mValidationService.ListValidationErrors(CurrentKeuringsObject, ValidationRules));

			UpdateMessage(errors);
		}

		private void UpdateMessage(List<string> errors)
		{
			// CheckCharacteristics runs first and rewrites ErrorMessage. With clean characters and
			// no errors the message is cleared. Given errors ["A","B"] and clean characters, the
			// message becomes "A", a newline and "B". Given character hits and no errors, the
			// character text stays as the message.
			if (CheckCharacteristics() && !errors.Any())
			{
				ErrorMessage = string.Empty;
			}
			else if (errors.Any())
			{
				if (!string.IsNullOrWhiteSpace(ErrorMessage) && errors.Any())
				{
					ErrorMessage += Environment.NewLine;
				}

				ErrorMessage += string.Join(Environment.NewLine, errors);
			}
		}
		#endregion
	}
}
