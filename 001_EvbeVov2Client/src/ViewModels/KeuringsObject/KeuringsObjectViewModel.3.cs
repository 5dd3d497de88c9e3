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
using Client.Shared.ExtensionMethods;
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

			CurrentKeuringsObject.TypeAccuId = Accu.LijstId;
			CurrentKeuringsObject.TypeAccu = Accu.Omschrijving;

			if (mIsTorvirix)
			{
				QualityCode = Accu;
			}
		}

		public void OnLampChanged()
		{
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

			if (mIsTorvirix)
			{
				CurrentKeuringsObject.TypeAccuId = QualityCode.LijstId;
				CurrentKeuringsObject.TypeAccu = QualityCode.Omschrijving;
				Accu = QualityCode;

				return;
			}

			CurrentKeuringsObject.QualityCode = QualityCode.LijstId;
		}

		/// <summary>
		/// Default labels come from resources. Non-blank category labels override them one field at
		/// a time. Failures are swallowed, so the defaults stay.
		/// </summary>
		public async Task SetOptionalLabelsAsync()
		{
			try
			{
				if (CurrentLabelsOptioneleVelden == null)
				{
					CurrentLabelsOptioneleVelden = new StamtabelLabelsOptioneleVelden();
				}

				CurrentLabelsOptioneleVelden.LabelOptioneelVeld1 = AppResources.OptionalFieldOneLabel ?? "";
				CurrentLabelsOptioneleVelden.LabelOptioneelVeld2 = AppResources.OptionalFieldTwoLabel ?? "";
				CurrentLabelsOptioneleVelden.LabelOptioneelVeld3 = AppResources.OptionalFieldThreeLabel ?? "";
				CurrentLabelsOptioneleVelden.LabelOptioneelVeld4 = AppResources.OptionalFieldFourLabel ?? "";
				CurrentLabelsOptioneleVelden.LabelOptioneelVeld5 = AppResources.OptionalFieldFiveLabel ?? "";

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
		/// Opens the characteristic editor for one step. The Fireguard template always uses free
		/// text. Otherwise a selection whose KenmerkId is exactly Guid.Empty also uses free text,
		/// and all other cases use the dedicated selector, which also gets the favourites filter
		/// and the levels.
		/// </summary>
		public async Task OpenKenmerk(KenmerkSelectionStep step)
		{
			var template = (KenmerkCaptionTemplate)(int)await DataService.GetKenmerkConfigurationParam(CurrentKeuringsObject.Nummmer, CurrentKeuringsObject.Categorieid,
				parameter => parameter.KenmerkNaamSjabloon);
			// The object is reloaded from storage with its validation errors, but the in-memory
			// INO, planning and registration flag are kept and the address is rebuilt.
			if (!ShowCategoryCompleted)
			{
				var INotemp=CurrentKeuringsObject.INO;
				var plantemp=CurrentKeuringsObject.PlanningId;
				var aanmeldingstemp=CurrentKeuringsObject.IsAanmelding;
				await DialogService.ShowErrorAsync(AppResources.CategoryAlreadyInUseError,
						AppResources.CategoryUpsertErrorTitle,
						AppResources.Ok);
				CurrentKeuringsObject = (await DataService.Get<Domain.Entities.KeuringsObject>(CurrentKeuringsObject.Nummmer)).WithValidationErrors(await DataService.GetKeuringsObjectCategoryField(), DataService.CurrentLanguageId);


				CurrentKeuringsObject.INO = INotemp;
				CurrentKeuringsObject.PlanningId = plantemp;
				CurrentKeuringsObject.KeuringsObjectDetailInfo = await KeuringsObjectenListViewModel.GetKeuringsObjectAddress(x: CurrentKeuringsObject, DataService);
				CurrentKeuringsObject.IsAanmelding = aanmeldingstemp;

				return;
			}

			IKenmerkViewModel viewModel;

			// A planned object needs a location first. Registrations are refused outright;
			// otherwise the user can go to the location screen or pick a location from a list.
			// Dismissing the list cancels the step.
			if (SelectedLocation == null && CurrentKeuringsObject.PlanningId != null)
			{
				if (CurrentKeuringsObject.IsAanmelding)
				{
					await DialogService.ShowErrorAsync(AppResources.LocationSelectionForApplicationError,
						AppResources.Error);
					return;
				}

				var answerLocation = await DialogService.ShowConfirmAsync(
					AppResources.NoLocationSelectedAskToGoToTheLocationScreenMessage,
					AppResources.Confirm,
					AppResources.Yes,
					AppResources.No, System.Threading.CancellationToken.None);

				if (answerLocation)
				{
					OpenLocatie();
					return;
				}

				DialogService.ShowMessage(AppResources.YouCanOnlyContiueOnTheKenmerkenScreenIfYouSelectAnyLocation,
					AppResources.Confirm);
				SelectedLocation = await DialogService.ShowChoiceAsync(AppResources.SelectLocation,
					CurrentKeuringsObject?.KeuringsLocaties?.Select(k => k.Locatie.Omschrijving).ToArray());
				if (SelectedLocation == null)
				{
					return;
				}
			}

			// OverrideError stays true while an editor is open; only the Fireguard paths reset it
			// here.
			OverrideError = true;
			switch (step)
			{
				case KenmerkSelectionStep.Brand:
					if (template == KenmerkCaptionTemplate.Fireguard)
					{
						await Navigator.For<FreeTextKenmerkConductorViewModel>()
							.WithParamForce(s => s.KenmerkId, SelectedMerk == null
								? (Guid?)null
								: SelectedMerk.KenmerkId)
							.WithParamForce(s => s.KeuringsObjectId, CurrentKeuringsObject.KeuringsObjectId)
							.WithParamForce(m => m.CategoryId, CurrentKeuringsObject.Categorieid)
							.WithParamForce(m => m.ConfigProperty, KenmerkType.Merk)
							.WithParamForce(m => m.KenmerkConductorType, KenmerkConductorType.Brand)
							.WithParamForce(m => m.Page, SelectedLocation)
							.Navigate(true);

						// Brand passes its parameters with WithParamForce, while Kind and Type use
						// WithParam.
						OverrideError = false;
						return;
					}
					else if (SelectedMerk == null || !SelectedMerk.KenmerkId.HasValue
					                              || SelectedMerk.KenmerkId != Guid.Empty)
					{
						viewModel = await Navigator.For<BrandKenmerkConductorViewModel>()
							.WithParamForce(s => s.KenmerkId, SelectedMerk == null
								? (Guid?)null
								: SelectedMerk.KenmerkId)
							.WithParamForce(s => s.KeuringsObjectId, CurrentKeuringsObject.KeuringsObjectId)
							.WithParamForce(m => m.CategoryId, CurrentKeuringsObject.Categorieid)
							.WithParamForce(m => m.ConfigProperty, KenmerkType.Merk)
							.WithParamForce(m => m.KenmerkConductorType, KenmerkConductorType.Brand)
							.WithParamForce(m => m.Page, SelectedLocation)
							.Navigate(true);
					}
					else
					{
						viewModel = await Navigator.For<FreeTextKenmerkConductorViewModel>()
							.WithParamForce(s => s.KenmerkId, SelectedMerk == null
								? (Guid?)null
								: SelectedMerk.KenmerkId)
							.WithParamForce(s => s.KeuringsObjectId, CurrentKeuringsObject.KeuringsObjectId)
							.WithParamForce(m => m.CategoryId, CurrentKeuringsObject.Categorieid)
							.WithParamForce(m => m.ConfigProperty, KenmerkType.Merk)
							.WithParamForce(m => m.KenmerkConductorType, KenmerkConductorType.Brand)
							.WithParamForce(m => m.Page, SelectedLocation)
							.Navigate(true);
					}

					if (viewModel is IKenmerkViewModel merkViewModel)
					{
						merkViewModel.ShowOnlyFavourites += SetMerkSelectieLijst;
						var merkLevels = await _gebruikerselectieService.GetBrandSelectLevels(
							CurrentKeuringsObject.Categorieid ?? Guid.Empty);
						merkViewModel.CategorieOpties.ReplaceRange(merkLevels);
					}

					break;
				case KenmerkSelectionStep.Category:

					await Navigator.For<CategorieKenmerkConductorViewModel>()
						.WithParamForce(m => m.ConfigProperty, KenmerkType.Categorie)
						.WithParamForce(m => m.KeuringsObjectId, CurrentKeuringsObject.KeuringsObjectId)
						.WithParamForce(m => m.CategoryId, CurrentKeuringsObject.Categorieid)
						.Navigate(true);
					break;
				case KenmerkSelectionStep.Kind:

					if (template == KenmerkCaptionTemplate.Fireguard)
					{
						await Navigator.For<FreeTextKenmerkConductorViewModel>()
							.WithParam(s => s.KenmerkId, SelectedSoort == null
								? (Guid?)null
								: SelectedSoort.KenmerkId)
							.WithParam(s => s.KeuringsObjectId, CurrentKeuringsObject.KeuringsObjectId)
							.WithParam(m => m.CategoryId, CurrentKeuringsObject.Categorieid)
							.WithParam(m => m.ConfigProperty, KenmerkType.Soort)
							.WithParam(m => m.KenmerkConductorType, KenmerkConductorType.Kind)
							.WithParam(m => m.Page, SelectedLocation)
							.Navigate(true);

						OverrideError = false;
						return;
					}
					else if (SelectedSoort == null || !SelectedSoort.KenmerkId.HasValue
					                               || SelectedSoort.KenmerkId != Guid.Empty)
					{
						viewModel = await Navigator.For<SoortKenmerkConductorViewModel>()
							.WithParam(s => s.KenmerkId, SelectedSoort == null
								? (Guid?)null
								: SelectedSoort.KenmerkId)
							.WithParam(s => s.KeuringsObjectId, CurrentKeuringsObject.KeuringsObjectId)
							.WithParam(m => m.CategoryId, CurrentKeuringsObject.Categorieid)
							.WithParam(m => m.ConfigProperty, KenmerkType.Soort)
							.WithParam(m => m.KenmerkConductorType, KenmerkConductorType.Kind)
							.WithParam(m => m.Page, SelectedLocation)
							.Navigate(true);
					}
					else
					{
						viewModel = await Navigator.For<FreeTextKenmerkConductorViewModel>()
							.WithParam(s => s.KenmerkId, SelectedSoort == null
								? (Guid?)null
								: SelectedSoort.KenmerkId)
							.WithParam(s => s.KeuringsObjectId, CurrentKeuringsObject.KeuringsObjectId)
							.WithParam(m => m.CategoryId, CurrentKeuringsObject.Categorieid)
							.WithParam(m => m.ConfigProperty, KenmerkType.Soort)
							.WithParam(m => m.KenmerkConductorType, KenmerkConductorType.Kind)
							.WithParam(m => m.Page, SelectedLocation)
							.Navigate(true);
					}

					if (viewModel is IKenmerkViewModel soortViewModel)
					{
						soortViewModel.ShowOnlyFavourites += SetSoortSelectieLijst;
						var kindLevels = await _gebruikerselectieService.GetKindSelectLevels(
							CurrentKeuringsObject.Categorieid ?? Guid.Empty);
						soortViewModel.CategorieOpties.ReplaceRange(kindLevels);
					}

					break;
				case KenmerkSelectionStep.Type:

					if (template == KenmerkCaptionTemplate.Fireguard)
					{
						await Navigator.For<FreeTextKenmerkConductorViewModel>()
							.WithParam(s => s.KenmerkId, SelectedType == null
								? (Guid?)null
								: SelectedType.KenmerkId)
							.WithParam(s => s.KeuringsObjectId, CurrentKeuringsObject.KeuringsObjectId)
							.WithParam(m => m.CategoryId, CurrentKeuringsObject.Categorieid)
							.WithParam(m => m.ConfigProperty, KenmerkType.Type)
							.WithParam(m => m.KenmerkConductorType, KenmerkConductorType.Type)
							.WithParam(m => m.Page, SelectedLocation)
							.Navigate(true);

						OverrideError = false;
						return;
					}
					else if (SelectedType == null || !SelectedType.KenmerkId.HasValue
					                              || SelectedType.KenmerkId != Guid.Empty)
					{
						viewModel = await Navigator.For<TypeKenmerkConductorViewModel>()
							.WithParam(s => s.KenmerkId, SelectedType == null
								? (Guid?)null
								: SelectedType.KenmerkId)
							.WithParam(s => s.KeuringsObjectId, CurrentKeuringsObject.KeuringsObjectId)
							.WithParam(m => m.CategoryId, CurrentKeuringsObject.Categorieid)
							.WithParam(m => m.ConfigProperty, KenmerkType.Type)
							.WithParam(m => m.KenmerkConductorType, KenmerkConductorType.Type)
							.WithParam(m => m.Page, SelectedLocation)
							.Navigate(true);
					}
					else
					{
						viewModel = await Navigator.For<FreeTextKenmerkConductorViewModel>()
							.WithParam(s => s.KenmerkId, SelectedType == null
								? (Guid?)null
								: SelectedType.KenmerkId)
							.WithParam(s => s.KeuringsObjectId, CurrentKeuringsObject.KeuringsObjectId)
							.WithParam(m => m.CategoryId, CurrentKeuringsObject.Categorieid)
							.WithParam(m => m.ConfigProperty, KenmerkType.Type)
							.WithParam(m => m.KenmerkConductorType, KenmerkConductorType.Type)
							.WithParam(m => m.Page, SelectedLocation)
							.Navigate(true);
					}

					if (viewModel is IKenmerkViewModel typeViewModel)
					{
						typeViewModel.ShowOnlyFavourites += SetTypeSelectieLijst;
						var typeLevels = await _gebruikerselectieService.GetTypeSelectLevels(
							CurrentKeuringsObject.Categorieid ?? Guid.Empty);
						typeViewModel.CategorieOpties.ReplaceRange(typeLevels);
					}

					break;
				default:
					throw new TornevelManualException();
			}
		}

		public void OpenLocatie()
		{
			OverrideError = true;
			Navigator.For<KeuringsObjectLocatieConductorViewModel>()
				.WithParam(x => x.SearchText, CurrentKeuringsObject.Lokatiepad)
				.Navigate(true);
			OverrideError = false;
		}

		/// <summary>
		/// Both picking and taking a photo need a camera and the camera permission, so picking
		/// fails on devices without a camera. Permissions are requested only when picking is
		/// unsupported, and picking is then tried once more.
		/// </summary>
		public async Task Photo(bool PickPhoto)
		{
			await CrossMedia.Current.Initialize();

			if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported ||
			    await Permissions.CheckStatusAsync<Permissions.Camera>() != PermissionStatus.Granted)
			{
				Logger.WriteError(new TornevelManualException("no camera!"));
				return;
			}

			var file = (MediaFile)null;

			if (PickPhoto)
			{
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
				file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
				{
					CompressionQuality = 30,
					Directory = CurrentKeuringsObject.RelatieId.ToString() ?? "",
					Name = $"{CurrentKeuringsObject.KeuringsObjectId}.jpg"
				});
			}

			if (file?.Path == null)
			{
				return;
			}

			try
			{
				// Stamps the object number and the current time on the image and writes it back in
				// place. Any failure keeps the unstamped image and the save goes on.
				var bytes = file.Path.EditImage(
					$"Obj:{CurrentKeuringsObject.Nummmer} {DateTime.Now:dd-MM-yyyy HH:mm}");
				_filehelper.WriteBytes(file.Path, bytes);
			}
			catch (Exception)
			{
			}

			var destPath = await BusinessLogic.ModelFunctions.KeuringsObject.GetKeuringsObjectPath(CurrentKeuringsObject.RelatieId,
				CurrentKeuringsObject.KeuringsObjectId);
			_filehelper.Copy(file.Path, destPath);

			// The stored path is relative and named after the object id, while the file is copied
			// to the full object path.
			CurrentKeuringsObject.FotoLokatie = "Foto - KeuringsObjecten/" + CurrentKeuringsObject.KeuringsObjectId +
			                                    ".jpg";

			var bestaatoud = await BusinessLogic.ModelFunctions.KeuringsObject.GetKeuringsObjectPath(CurrentKeuringsObject.RelatieId,
				CurrentKeuringsObject.KeuringsObjectId);
			Image = ImageSource.FromFile(bestaatoud);
		}

		/// <summary>
		/// Saves the current object. The order matters: validation errors are computed first, then
		/// saves are refused for mixed results or ground reports, then Torvirix-required fields, a
		/// missing number and a duplicate number are checked, then empty texts are normalized, then
		/// the row is written, and only then is the status and result screen decided.
		/// </summary>
		public async Task Save()
		{
			if (CurrentKeuringsObject == null)
			{
				return;
			}
			// Rules are loaded lazily here, so a first save before any rule was loaded still
			// validates.
			if (!ValidationRules.Any() && CurrentKeuringsObject != null)
			{
				await RecalculateValidationRules();
			}

			CurrentKeuringsObject.ValidationErrorMessages =
				mValidationService.ListValidationErrors(CurrentKeuringsObject, ValidationRules);
			var subCategorieConfig = DataService.SubObjectCategories?.FirstOrDefault(x =>
				x.CategorieId == CurrentKeuringsObject.Categorieid.Value);

			CategorieOptieStamtabelItems = null;

			// Locations with a blank description are dropped before the save, so they are never
			// persisted or matched by name later.
			CurrentKeuringsObject.KeuringsLocaties.RemoveAll(x => string.IsNullOrWhiteSpace(x.Locatie.Omschrijving));

			var firstGrondMeldingVanCurrent =
				Enumerable.FirstOrDefault<KeuringsObjectGrondMeldingen>(CurrentKeuringsObject.GrondMeldingen);
			if (firstGrondMeldingVanCurrent != null)
			{
				// The save is refused when GrondMeldingen holds more than one distinct item.
				// Referential inequality is what decides this.
				if (Enumerable.Any<KeuringsObjectGrondMeldingen>(CurrentKeuringsObject.GrondMeldingen,
					    batchGrondmelding => batchGrondmelding != firstGrondMeldingVanCurrent))
				{
					DialogService.ShowAlert(AppResources.SaveFailedIkb, AppResources.Error, AppResources.OK);
					return;
				}
			}

			var firstResultaatVanCurrent = CurrentKeuringsObject.Resultaat.FirstOrDefault();
			if (firstResultaatVanCurrent != null)
			{
				// The same single-item rule applies to Resultaat.
				if (CurrentKeuringsObject.Resultaat.Any(batchResultaat => batchResultaat != firstResultaatVanCurrent))
				{
					DialogService.ShowAlert(AppResources.SaveFailedIkb, AppResources.Error, AppResources.OK);
					return;
				}
			}

			if (mIsTorvirix)
			{
				// For Torvirix objects, the battery (Accu) and the quality code are both required.
				// Because OnAccuChanged and OnQualityCodeChanged mirror each other, they usually
				// hold the same value.
				if (Accu?.LijstId == null)
				{
					ErrorMessage = AppResources.TechniekMayNotBeEmpty;

					return;
				}

				if (QualityCode?.LijstId == null)
				{
					ErrorMessage = AppResources.QualitycodeMayNotBeEmpty;

					return;
				}
			}

			if (CurrentKeuringsObject.Nummmer == null)
			{
				DialogService.ShowErrorAsync(AppResources.NumberMayNotBeEmpty);
				return;
			}

			// The duplicate-number check runs only while this screen is the active view model. The
			// predicate excludes the object itself, so keeping its own number is allowed.
			if (Navigator.CurrentViewModel is KeuringsObjectViewModel)
			{
				var alreadyExist = await mKeuringsObjectService.BestaatnummerInDatabase(
					CurrentKeuringsObject.Nummmer,
					foundNummer => foundNummer != CurrentKeuringsObject.KeuringsObjectId);
				if (alreadyExist)
				{
					await DialogService.ShowErrorAsync(AppResources.NumberInUse);
					return;
				}
			}

			// Empty display texts clear their matching id fields, so that a cleared field does not
			// keep a stale lookup id. An empty string becomes null before the save.
			if (string.IsNullOrEmpty(CurrentKeuringsObject.TypeAccu))
			{
				CurrentKeuringsObject.TypeAccuId = null;
			}

			if (string.IsNullOrEmpty(CurrentKeuringsObject.NrBrGurtel))
			{
				CurrentKeuringsObject.NrBrGurtel = null;
			}

			if (string.IsNullOrEmpty(CurrentKeuringsObject.WerknemerVoornaam))
			{
				CurrentKeuringsObject.WerknemerVoornaam = null;
			}

			if (string.IsNullOrEmpty(CurrentKeuringsObject.WeknemerAchternaam))
			{
				CurrentKeuringsObject.WeknemerAchternaam = null;
			}

			if (string.IsNullOrEmpty(CurrentKeuringsObject.TypeCertificaat))
			{
				CurrentKeuringsObject.InAgfaId = null;
			}

			if (string.IsNullOrEmpty(CurrentKeuringsObject.Keuringsnorm))
			{
				CurrentKeuringsObject.KeuringsnormId = null;
			}

			if (string.IsNullOrEmpty(CurrentKeuringsObject.NrBrGurtel))
			{
				CurrentKeuringsObject.NrBrGurtelId = null;
			}

			if (string.IsNullOrEmpty(CurrentKeuringsObject.Gewicht))
			{
				CurrentKeuringsObject.GewichtId = null;
			}

			if (string.IsNullOrEmpty(CurrentKeuringsObject.Druk))
			{
				CurrentKeuringsObject.DrukId = null;
			}

			CurrentKeuringsObject.IsGewijzigd = true;

			// Object tests are cleared unless the category has a sub-object configuration with at
			// least one counted option. See CategoryConfigException.
			if (!CategoryConfigException(CurrentKeuringsObject))
			{
				CurrentKeuringsObject.KeuringsObjectProeven.Clear();
			}

			// All deviations and tests are reassigned to the location whose description matches
			// SelectedLocation, ignoring case. When no location matches, their LocatieId becomes
			// null.
			if (SelectedLocation != null)
			{
				CurrentKeuringsObject.KeuringsAfwijkingen.ForEach(deviation =>
					deviation.LocatieId = CurrentKeuringsObject?.KeuringsLocaties?.FirstOrDefault(loc =>
						loc?.Locatie?.Omschrijving?.Equals(SelectedLocation, StringComparison.OrdinalIgnoreCase) ??
						false)?.LocatieId);

				CurrentKeuringsObject.KeuringsProeven.ForEach(achieve =>
					achieve.LocatieId = CurrentKeuringsObject?.KeuringsLocaties?.FirstOrDefault(loc =>
						loc?.Locatie?.Omschrijving?.Equals(SelectedLocation, StringComparison.OrdinalIgnoreCase) ??
						false)?.LocatieId);
			}

			// Back references are cut before the save, so the object graph does not refer back to
			// its parent.
			CurrentKeuringsObject.KeuringsAfwijkingen.ForEach(x => x.KeuringsObject = null);
			CurrentKeuringsObject.KeuringsProeven.ForEach(x => x.KeuringsObject = null);
			CurrentKeuringsObject.KeuringsLocaties.ForEach(x => x.KeuringsObject = null);
			CurrentKeuringsObject.KeuringsObjectProeven.ForEach(x => x.KeuringsObject = null);

			// A standard typed as free text, with no chosen entry, is stored as a new
			// StamtabelKeuringsnormen record, and its id is linked to the object.
			if (string.IsNullOrEmpty(CurrentKeuringsObject.Keuringsnorm) &&
			    !string.IsNullOrEmpty(CurrentKeuringsObject.KeuringsnormNorm))
			{
				var keuringsnorm = new StamtabelKeuringsnormen
				{
					Id = Guid.NewGuid(),
					RelatieId = CurrentKeuringsObject.Relaties_Id,
					Omschrijving = CurrentKeuringsObject.KeuringsnormNorm
				};

				await DataService.Save(keuringsnorm);
				CurrentKeuringsObject.KeuringsnormId = keuringsnorm.Id;
			}

			// With invalid characters present, the user must confirm before the upsert runs. A
			// "No" skips the save but the method goes on to the status handling below.
			if (ObjectInvalidCharacters?.Count > 0)
			{
				var yesButton = AppResources.Yes;
				var noButton = AppResources.No;
				var answer = await DialogService.ShowConfirmAsync(ErrorMessage, AppResources.Confirm,
					yesButton, noButton);

				if (answer)
				{
					await Upsert(CurrentKeuringsObject.KeuringsAfwijkingen);
				}
			}
			else
			{
				// Otherwise the upsert is deferred 500 ms and run on the main thread. Returning
				// false makes the timer fire only once. Upsert is neither awaited here nor is its
				// result observed, so the code that follows runs before the write happens.
				Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						if (CurrentKeuringsObject.KeuringsAfwijkingen != null &&
						    CurrentKeuringsObject.KeuringsAfwijkingen.Count > 0 && mIsTorvirix)
						{
							CurrentKeuringsObject.KeuringsAfwijkingen.ForEach(oldAfw =>
							{
								// For Torvirix, existing deviations are marked inactive and changed,
								// and their id is reset to 0, so that the upsert saves them as new
								// rows.
								if (oldAfw.KeuringsObjectAfwijkingId > 0 && oldAfw.AfwijkingId != null)
								{
									oldAfw.IsGewijzigd = true;
									oldAfw.IsActief = false;
									oldAfw.KeuringsObjectAfwijkingId = 0;
								}
							});
						}

						Upsert(CurrentKeuringsObject.KeuringsAfwijkingen);
					});

					return false;
				});
			}

			CurrentKeuringsObject.EindeLevensduur = CurrentKeuringsObject.AfschijvingsJaar;
			OverrideError = false;

			// Torvirix ends the save here with no status, so CloseAsync does not open the result
			// screen. Note that the Torvirix-specific status code further down is never reached from
			// this method.
			if (IsTorvirix)
			{
				StatusAfterEditing = null;

				return;
			}

			var parameterWithOverruleConfirmMode = await DataService.GetKenmerkConfigurationParam(
				CurrentKeuringsObject.Nummmer, CurrentKeuringsObject.Categorieid,
				parameter => parameter.OverruleConfirmationModeEnum);

			// When the setting comes from the category option, the stored flag is used; otherwise
			// the user is asked whether to show and confirm the full protocol.
			if ((KenmerkOverruleConfirmMode)parameterWithOverruleConfirmMode ==
			    KenmerkOverruleConfirmMode.CategorieOptie)
			{
				CurrentKeuringsObject.ShowAndConfirmKenmerken = mShowAndConfirmKenmerken;
			}
			else
			{
				var answer = await DialogService.ShowConfirmAsync
				(AppResources.ShowEntireProtocolAndConfirm,
					AppResources.Confirm,
					AppResources.Yes,
					AppResources.No);
				CurrentKeuringsObject.ShowAndConfirmKenmerken = answer;
			}

			// Confirming the protocol clears the status, which forces it to be derived again
			// below.
			if (CurrentKeuringsObject.ShowAndConfirmKenmerken)
			{
				StatusAfterEditing = null;
			}

			if (StatusAfterEditing == null)
			{
				var configTypeResult = await DataService.GetKenmerkConfigurationType(CurrentKeuringsObject.Nummmer,
					CurrentKeuringsObject.Categorieid);
				var showManualComment = await DataService.GetKenmerkConfigurationParam(
					CurrentKeuringsObject.Nummmer, CurrentKeuringsObject.Categorieid,
					parameter => parameter.ToonHandmatigInvulbareKwalificatie);

				// Certificate categories with manual qualification turned on ask for the status on
				// a separate screen. Cancelling that screen closes this screen without going any
				// further.
				if ((configTypeResult == KenmerkConfigType.Certificaat ||
				     configTypeResult == KenmerkConfigType.CertificaatMetLocaties) && showManualComment)
				{
					var result = await Navigator.For<ObjectManualQualificationViewModel>()
						.WithParam(vm => vm.CurrentKeuringsObject, CurrentKeuringsObject)
						.WithParam(vm => vm.SelectedKwalificatie, CurrentKeuringsObject.ManuelKwalificatie)
						.NavigateAndAwaitResultAsync(x => x.Result, true);

					if (result.Result)
					{
						StatusAfterEditing = (KeuringsStatus?)result.Value;
					}
					else
					{
						await CloseAsync();
						return;
					}
				}
				else
				{
					StatusAfterEditing = (KeuringsStatus?)CurrentKeuringsObject.StatusEnum;
				}
			}

			if (IsTorvirix && StatusAfterEditing == null)
			{
				// Finds the earliest DatumGekeurd among the object tests. MinBy throws when no
				// test has a date. The tick value is then used to find the ground report inspected
				// at that same moment.
				long oldestPassedDate = Enumerable.MinBy(
					Enumerable.Where(CurrentKeuringsObject.KeuringsObjectProeven,
						proof => proof.DatumGekeurd.HasValue), proof => proof.DatumGekeurd.Value.Ticks).DatumGekeurd
					.Value.Ticks;

				var results = await _grondmeldingDataService.GetEntitiesByConditionAsync(meld =>
					meld.KeuringsObject.KeuringsObjectId == CurrentKeuringsObject.KeuringsObjectId &&
					meld.DatumGekeurd.Ticks == oldestPassedDate);

				if (Enumerable.Any(results))
				{
					var grondmeldingRapport = Enumerable.FirstOrDefault(Enumerable.Where(results,
						meld =>
							meld.GrondmeldingenRapport != null &&
							meld.GrondmeldingenRapport.KeuringsStatus != null));

					if (grondmeldingRapport != null)
					{
						StatusAfterEditing = grondmeldingRapport.GrondmeldingenRapport.KeuringsStatusEnum;
						FollowUpMandatoryAfterEditing = grondmeldingRapport.VervolgActieGeforceerd ?? false;
					}
				}
			}

			if (IsTorvirix && CurrentKeuringsObject.StatusSubEnum ==
			    KeuringsStatus.KeuringAfgekeurd4OverigereRedenen && StatusAfterEditing != null)
			{
				CurrentKeuringsObject.StatusSubEnum = (KeuringsStatus)StatusAfterEditing!;
			}
			else
			{
				if (await KeuringsObjectLogic.StatusSubIsNecferm(CurrentKeuringsObject, DataService, this) &&
				    StatusAfterEditing != null)
				{
					CurrentKeuringsObject.StatusSubEnum = (KeuringsStatus)StatusAfterEditing!;
				}
			}

			// Falls back to the object's own status, so from here on StatusAfterEditing is never
			// null and CloseAsync always opens the result screen.
			if (StatusAfterEditing == null)
			{
				StatusAfterEditing = (KeuringsStatus)CurrentKeuringsObject.StatusEnum;
			}

			var categoryConfigType =
				(KenmerkConfigType)await DataService.GetKenmerkConfigurationType(CurrentKeuringsObject.Nummmer,
					CurrentKeuringsObject.Categorieid);

			// A normal category rejected for other reasons gets an automatic qualification: the
			// resource text followed by the description of the first deviation that has KEURING
			// set. Other category types have their manual qualification cleared.
			if (StatusAfterEditing == KeuringsStatus.KeuringAfgekeurd4OverigereRedenen &&
			    CurrentKeuringsObject.ManuelKwalificatie == null && categoryConfigType == KenmerkConfigType.Normal)
			{
				CurrentKeuringsObject.ManuelKwalificatie = AppResources.KeuringAfgekeurd4OverigereRedenen +
				                                           (CurrentKeuringsObject.KeuringsAfwijkingen.FirstOrDefault(x =>
					                                           x.KEURING ?? false)?.Omschrijving ?? "");
			}
			else if (categoryConfigType != KenmerkConfigType.Normal)
			{
				CurrentKeuringsObject.ManuelKwalificatie = null;
			}

			CurrentLocation = await _geolocator.GetLocationAsync();
			var purchaseDate = await DataService.GetLabelSaved(CurrentKeuringsObject.KeuringsObjectId);
			// An activity with the location is logged only when a purchase date is set; the
			// location defaults to 0.0 when it is unavailable.
			if (CurrentKeuringsObject.AankoopDatum != null)
			{
				await mActivityService.AddActivity(ActivityType.CreateUpdateNumber,
					CurrentKeuringsObject.KeuringsObjectId.ToString(),
					"Wijzigen object", ActivityType.CreateUpdateNumber, null, CurrentLocation?.Latitude ?? 0.0,
					CurrentLocation?.Longitude ?? 0.0, CurrentLocation?.Altitude ?? 0.0);
			}

			SelectedLocation = null;
			ChosenObject = null;
			// The object is closed before back references are cut and Resultaat and GrondMeldingen
			// are cleared, so CloseAsync still sees the full object.
			await CloseAsync();
			CurrentKeuringsObject.KeuringsAfwijkingen.ToList().ForEach(dev => dev.KeuringsObject = null);
			CurrentKeuringsObject.KeuringsLocaties.ToList().ForEach(loc => loc.KeuringsObject = null);
			CurrentKeuringsObject.KeuringsProeven.ToList().ForEach(prf => prf.KeuringsObject = null);

			CurrentKeuringsObject.Resultaat.Clear();
			CurrentKeuringsObject.GrondMeldingen.Clear();

			return;

			// Validates and writes the object through UpsertModelAsync. The before step merges
			// category-field errors with rule errors; any error makes the whole write fail with a
			// multi-exception. HasChanges is always reset.
			async Task Upsert(List<KeuringsObjectAfwijkingen?> iEnumerable = null)
			{
				try
				{
					DataService.CurrentKeuringsObject.ValidationErrorMessages =
						mValidationService.ListValidationErrors(CurrentKeuringsObject, ValidationRules)
							.Select(x => x).ToList();
					await Result<Domain.Entities.KeuringsObject, (KeuringsObjectThumbnailObject a, bool b, Guid c)?>.UpsertModelAsync(
						model: CurrentKeuringsObject,
						before: async cko =>
						{
							List<string> errors = new List<string>();

							errors.AddRange(cko.ListValidationErrors(await DataService.GetKeuringsObjectCategoryField()));

							DataService.CurrentKeuringsObject.ValidationErrorMessages =
								mValidationService.ListValidationErrors(CurrentKeuringsObject, ValidationRules)
									.Select(x => x).ToList();
							errors.AddRange(DataService.CurrentKeuringsObject.ValidationErrorMessages);

							if (errors.Count == 0)
							{
								return Result.Success();
							}

							var iException = new TornevelMultiException();

							foreach (var error in errors)
							{
								iException.Add(new TornevelValidationException(error));
							}

							return Result.Failure(iException);
						},
						upsert: async (cko) =>
						{
							int? keuringsAfwijkingenId = 0;
							if (iEnumerable?.Count > 0)
							{
								// ForEach with an async lambda does not wait for these saves and
								// deletes, so they can still be running after this step finishes.
								// The id is set to 0 first, so the delete filter matches deviation
								// id 0.
								iEnumerable.ForEach(async value =>
								{
									value.KeuringsObjectAfwijkingId = 0;
									if (value.KeuringsObjectAfwijkingenKwalificaties == null)
										return;

									value.KeuringsObjectAfwijkingenKwalificaties.ToList()
										.ForEach(kwalificaties => kwalificaties.KeuringsObjectAfwijking = null);

									foreach (var qualification in value.KeuringsObjectAfwijkingenKwalificaties)
									{
										await DataService.Save(qualification);
									}

									await DataService.Delete<KeuringsObjectAfwijkingenKwalificatie>(x =>
										x.KeuringsObjectAfwijkingId == value.KeuringsObjectAfwijkingId, true);
								});
							}

							var keuringsObject = await DataService.Get<Domain.Entities.KeuringsObject>(cko.KeuringsObjectId);

							if (cko.KeuringsLocaties != null)
							{
								foreach (var keuringsObjectLocatie in cko.KeuringsLocaties)
								{
									// Locations with an empty id are skipped. Others take the id
									// of the stored location with the same description, or
									// Guid.Empty when none matches.
									if (keuringsObjectLocatie.KeuringsObjectLocatieId == Guid.Empty)
									{
										continue;
									}

									var existingLocatie = Enumerable.FirstOrDefault(keuringsObject.KeuringsLocaties,
										loc =>
											loc.Locatie.Omschrijving == keuringsObjectLocatie.Locatie.Omschrijving);

									if (existingLocatie != null)
									{
										keuringsObjectLocatie.KeuringsObjectLocatieId =
											existingLocatie.KeuringsObjectLocatieId;
									}
									else
									{
										keuringsObjectLocatie.KeuringsObjectLocatieId = Guid.Empty;
									}
								}
							}

							if (Enumerable.Any(cko.KeuringsAfwijkingen))
							{
								var keuringsobj = await DataService.Get<Domain.Entities.KeuringsObject>(cko.KeuringsObjectId);

								if (keuringsobj != null && cko != null)
								{
									foreach (var keuringsAfwijkingen in cko.KeuringsAfwijkingen)
									{
										// A deviation is matched to the stored one by AfwijkingId.
										// A match takes over the stored id. A new one is created
										// active unless IsIkb4Re was set, in which case it is
										// saved as an inspection point instead.
										var afw = Enumerable.FirstOrDefault(keuringsobj.KeuringsAfwijkingen,
											aw => keuringsAfwijkingen.AfwijkingId == aw.AfwijkingId);
										if (afw != null)
										{
											keuringsAfwijkingen.KeuringsObjectAfwijkingId =
												afw.KeuringsObjectAfwijkingId;
											keuringsAfwijkingen.KeuringsObjectAfwijkingenKwalificaties =
												Enumerable.ToList(Enumerable
													.Where(keuringsAfwijkingen.KeuringsObjectAfwijkingenKwalificaties,
														kwalificatie => afw.IsGewijzigd));
											keuringsAfwijkingen.IsIkb4Re = false;
										}
										else
										{
											var newAfwy = new KeuringsObjectAfwijkingen
											{
												KeuringsObjectAfwijkingId = 0,
												AfwijkingId = keuringsAfwijkingen.AfwijkingId,
												DatumGekeurd = keuringsAfwijkingen.DatumGekeurd,
												DatumGekeurdTijd = keuringsAfwijkingen.DatumGekeurdTijd,
												KEURING = keuringsAfwijkingen.KEURING,
												KeuringsObject = keuringsAfwijkingen.KeuringsObject,
												KeuringsObjectAfwijkingenKwalificaties =
													keuringsAfwijkingen.KeuringsObjectAfwijkingenKwalificaties,
												KeuringsObjectAfwijkingtijn =
													keuringsAfwijkingen.KeuringsObjectAfwijkingtijn,
												KeuringsObjectId = keuringsAfwijkingen.KeuringsObjectId,
												LocatieId = keuringsAfwijkingen.LocatieId,
												Omschrijving = keuringsAfwijkingen.Omschrijving,
												Opmerking = keuringsAfwijkingen.Opmerking,
												Proef = keuringsAfwijkingen.Proef,
												Sla = keuringsAfwijkingen.Sla,
												Volgnummer = keuringsAfwijkingen.Volgnummer,
												HasPictures = keuringsAfwijkingen.HasPictures,
												NrOfPictures = keuringsAfwijkingen.NrOfPictures,
												IsIkb4Re = false,
												AutoVerzendenAfwijking =
													keuringsAfwijkingen.AutoVerzendenAfwijking,
												IsActief = keuringsAfwijkingen.IsIkb4Re != true,
												IsSchouwpunt = keuringsAfwijkingen.IsIkb4Re == true
											};

											keuringsObject.KeuringsAfwijkingen.Add(newAfwy);

											await DataService.Save(newAfwy);

											keuringsAfwijkingen.KeuringsObjectAfwijkingId =
												newAfwy.KeuringsObjectAfwijkingId;
											keuringsAfwijkingenId = newAfwy.KeuringsObjectAfwijkingId;
										}
									}
								}
							}

							// An id still at 0 means no new deviation was created, so null is
							// passed to the save instead.
							if (keuringsAfwijkingenId == 0)
							{
								keuringsAfwijkingenId = default(int?);
							}

							keuringsObject.Torvirix = cko.Torvirix;


							if (CurrentKeuringsObject.IsGewijzigd)
							{
								keuringsObject.ApplyValuesFrom(cko);
							}

							// With a status, the save also receives the first qualification of the
							// first deviation passed in and the new deviation id.
							if (StatusAfterEditing != null)
							{
								await DataService.Save(cko, StatusAfterEditing!.Value,
									iEnumerable?.Select(
										    x => x.KeuringsObjectAfwijkingenKwalificaties.FirstOrDefault())
										?.FirstOrDefault(), keuringsAfwijkingenId);
							}
							else
							{
								await DataService.Save(cko);
							}

							await OnNavigatingBackward();
						});
				}
				catch (Exception exception)
				{
					Logger.WriteError(exception);

					// An aggregate made up only of app exceptions shows one dialog for each
					// validation or database error; any other exception shows a generic error.
					if (exception.HasMultipleChildExceptions() && exception.AllChildExceptionsAreTalnofenException())
					{
						foreach (var specificException in (exception as AggregateException).InnerExceptions)
						{
							switch (specificException)
							{
								case TornevelValidationException validation:
									await DialogService.ShowErrorAsync(validation.Error);
									break;
								case TornevelDatabaseException database:
									await DialogService.ShowErrorAsync(database.Error);
									break;
							}
						}
					}
					else if (exception is TornevelValidationException validationException)
					{
						await DialogService.ShowErrorAsync(validationException.Error);
					}
					else if (exception is TornevelDatabaseException tornevelDatabaseException)
					{
						await DialogService.ShowErrorAsync(tornevelDatabaseException.Error);
					}
					else
					{
						await DialogService.ShowErrorAsync(AppResources.UpsertUnexpectedError,
							AppResources.KeuringsObjectFormPageTitle);
					}
				}
				finally
				{
					HasChanges = false;
				}
			}
		}

		/// <summary>
		/// Returns true only when the object's category has a sub-object configuration and at least
		/// one category option for it that is counted, is not a component, and is not excluded from
		/// planning. Categorieid.Value throws when the category is null.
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
		/// async void, so exceptions after the first await reach only this catch. The subscription
		/// is made after the popup navigation finishes.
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

		/// <summary>
		/// Normalizes a scanned value and opens the matching object. An "NEW:" suffix is kept only
		/// when the text after it names an existing StamtabelGebouwen record; otherwise everything
		/// from "NEW:" on is cut off. Example: "123NEW:" becomes "123", because nothing follows the
		/// marker.
		/// </summary>
		private async void OnScanResult(string result)
		{
			var indexOf = result.IndexOf("NEW:",StringComparison.InvariantCultureIgnoreCase);

			if (indexOf > -1)
			{
				// indexOf + 4 skips the four characters of "NEW:"; when the marker ends the string
				// there is no suffix, so null is used instead of an empty Substring.
				var textAfter = indexOf + 4 >= result.Length ? null : result.Substring(indexOf + 4);

				if (textAfter == null ||
				    await DataService.Get<StamtabelGebouwen>(textAfter) == null)
				{
					result = result.Substring(0, indexOf);
				}
			}

			// "X:" markers and all spaces are stripped after the "NEW:" handling, so a kept
			// building suffix loses its spaces too. Example: "X: 12 34" becomes "1234".
			result = result.Replace("X:", "").Replace(" ", "");

			var controleResult =
				await DataService.ObjectBestaatnummerEnVoldoetAanParameters(result, "NRGeldig");

			// Any result other than Geblokkeerd or Onbekend opens the object directly by its
			// number; Geblokkeerd falls through to the serial search below.
			if (controleResult != ObjectBestaatResult.Geblokkeerd &&
			    controleResult != ObjectBestaatResult.Onbekend)
			{
				Navigator.For<KeuringsObjectViewModel>()
					.WithParam(x => x.ObjectToOpen, result)
					.Navigate(true);
			}
			else if (controleResult == ObjectBestaatResult.Onbekend)
			{
				// An unknown value starting with one of these prefixes gets a separate wrong-code
				// message instead of the generic blocked message.
				if (result.StartsWith("1UK") || result.StartsWith("1CE") || result.StartsWith("1RG") ||
				    result.StartsWith("1CA") || result.StartsWith("1MED")
				    || result.StartsWith("1ER") || result.StartsWith("1CG"))
				{
					await DialogService.ShowErrorAsync(AppResources.WarningQrCodeIsDedectedWrongError);
				}
				else
				{
					await DialogService.ShowErrorAsync(AppResources.ObjectIsBlokkedAndCantBeEdited);
				}
			}
			else
			{
				// Search by serial

				var serial = result;
				await TornevelNavigator.ShowBusyIndicatorAsync(AppResources.LoadingKeurigsObject);

				var foundCKO = await Result.TryAsync(() => mKeuringsObjectService.GetObjectsBySerial(serial));

				await TornevelNavigator.HideBusyIndicatorAsync();

				foundCKO.Match(found =>
					{
						// More than one match on the serial opens the list filtered to those
						// numbers; exactly one match opens that object; no match does nothing.
						if (found.Count > 1)
						{
							// Navigate to object list viewmodel
							Navigator.For<KeuringsObjectenListViewModel>()
								.WithParam(x => x.PassedObjects, found.Select(x => x.Nummer).ToList())
								.WithParam(x => x.SearchText, serial)
								.Navigate();

							return;
						}


						var f = found.FirstOrDefault();

						if (f == null)
						{
						}
						else
						{
							Navigator.For<KeuringsObjectViewModel>()
								.WithParam(x => x.ObjectToOpen, f.Nummer)
								.Navigate(true);
						}
					},
					error => { DialogService.ShowErrorAsync(error.Message); });
			}
		}

		/// <summary>
		/// Only a managed dispose clears the commands and lists and disposes the subscriptions.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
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

			_disposable.Dispose();

			base.Dispose(true);
		}

		/// <summary>
		/// Without a status the current object is cleared from the state manager when disposing.
		/// With a status, the result screen opens and the object list is told not to show its menu
		/// when it becomes active again.
		/// </summary>
		public override Task CloseAsync()
		{
			if (DoDispose)
			{
				if (StatusAfterEditing == null)
				{
					StateManager.CurrentKeuringsObject = default(Guid?);
				}
			}

			OverrideError = false;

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

				NotifyOfPropertyChange("EindeLevensduurEntry");
			}
		}

		/// <summary>
		/// An NFC tag goes through the same path as a camera scan once its id is converted.
		/// </summary>
		private void OnNfcTagRead(string tagId)
		{
			var result = ConvertRFIDTagIdToObjectNumber(tagId);
			OnScanResult(result);
		}

		/// <summary>
		/// Reverses the order of the dash-separated groups of a tag id and joins them with nothing
		/// in between. Example: "04-A1-B2" becomes "B2A104". The characters inside each group keep
		/// their order.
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
		/// Builds one line for each offending characteristic and symbol; returns true when there is
		/// nothing to report.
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

		/// <summary>
		/// Number-required errors from the PDA setting are always reported. Rule errors are added
		/// only when the changed property has a rule, or when no property is given.
		/// </summary>
		private async Task CheckValidation(string property = null)
		{
			var errors = new List<string>();

			if (CurrentKeuringsObject != null)
			{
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

		/// <summary>
		/// Clears the message only when there are no invalid characters and no errors; otherwise
		/// errors are added after any message that is already there.
		/// </summary>
		private void UpdateMessage(List<string> errors)
		{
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
