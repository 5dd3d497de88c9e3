/*
 * Fills the parent-object picker for the current KeuringsObject and selects its present parent.
 * With LoadList true it fetches the active top-level KeuringsObjects of the same RelatieId and
 * builds one ParentObjectListItem per object, with a description taken from two
 * StamtabelKeuringsObjectKenmerk lookups. With LoadList false only the single item for the current
 * Parentid is built. A placeholder item with a null ItemId stands for no parent. Errors are
 * logged.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Splat;
using Nito.AsyncEx;
using Xamarin.Forms;
using System.Net.Http;
using Sentry;
using Plugin.Media;
using NodaTime.Extensions;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http.Headers;
using ZXing.Net.Mobile.Forms;

using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Interfaces;
using EvbeVo.v2.Client.Localization;

namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
    public partial class KeuringsObjectViewModel : CYSANOValidatingScreen , EvbeVo.v2.Client.BusinessLogic.Interfaces.IIsSingleton
    {
		private async Task LoadParentObjectList(bool LoadList = false)
		{
			try
			{
				if (ParentObjectList == null)
				{
					// Created lazily so later calls keep updating the same collection instance.
					ParentObjectList = new System.Collections.ObjectModel.ObservableCollection<ParentObjectListItem>();
				}

				if (LoadList)
				{
					UserDialogs.ShowLoading();
					// Only root objects (Parentid null) of the same relation that are Actief are
					// offered as parents.
					var Parents = await DataService.GetList<EvbeVo.v2.Client.Domain.Entities.KeuringsObject>(x => x.Parentid == null && x.RelatieId == CurrentKeuringsObject.RelatieId && x.Actief);

					foreach (var item in Parents)
					{
						var Soort = await DataService.Get<StamtabelKeuringsObjectKenmerk>(item.Typeid);
						var FabricageJaar = await DataService.Get<StamtabelKeuringsObjectKenmerk>(item.Soortid);

						var newItem = new ParentObjectListItem()
						{
							ItemId = item.KeuringsObjectId,
							LokatiePad = item.Lokatiepad,
							Nummer = item.Nummmer,
							Omschrijving = Soort?.Omschrijving + " - " + FabricageJaar?.Omschrijving
						};

						if (Globals.UseThirdLanguage)
						{
							newItem.Omschrijving = Soort?.ThirdLanguageDescription + " - " + FabricageJaar?.Omschrijving;
						}

						// An entry with the same id is removed before adding, so a reload keeps
						// one item per object.
						if (ParentObjectList.Any(c => c.ItemId == item.KeuringsObjectId))
						{
							ParentObjectList.Remove(c => c.ItemId == item.KeuringsObjectId);
						}

						ParentObjectList.Add(newItem);
					}
					UserDialogs.HideLoading();
				}

				var p = new ParentObjectListItem() { Nummer = AppResources.NoParentObject, ItemId = null };
				// Added only while no null-id item exists, so repeated calls insert the
				// placeholder once, always at the top.
				if (ParentObjectList.All(c => c.ItemId != null))
					ParentObjectList.Insert(0, p);

				ParentKO = CurrentKeuringsObject.Parentid;

				if (ParentKO != null && LoadList)
				{
					// Yields null when the parent is not among the loaded active root objects.
					SelectedParentObjectListItem = ParentObjectList.FirstOrDefault(c => c.ItemId == ParentKO);
				}
				else if (ParentKO != null && !LoadList)
				{
					// Without a loaded list, the parent is fetched and a standalone item is built
					// from the same fields for selection.
					var Parent = await DataService.Get<EvbeVo.v2.Client.Domain.Entities.KeuringsObject>(ParentKO);
					var Soort = await DataService.Get<StamtabelKeuringsObjectKenmerk>(Parent.Typeid);
					var FabricageJaar = await DataService.Get<StamtabelKeuringsObjectKenmerk>(Parent.Soortid);

					var newItem = new ParentObjectListItem()
					{
						ItemId = Parent.KeuringsObjectId,
						LokatiePad = Parent.Lokatiepad,
						Nummer = Parent.Nummmer,
						Omschrijving = Soort?.Omschrijving + " - " + FabricageJaar?.Omschrijving
					};

					if (Globals.UseThirdLanguage)
					{
						newItem.Omschrijving = Soort?.ThirdLanguageDescription + " - " + FabricageJaar?.Omschrijving;
					}

					SelectedParentObjectListItem = newItem;
				}
				else if (ParentKO == null)
				{
					SelectedParentObjectListItem = p;
				}

			}
			catch (Exception ex)
			{
				// Hides the loading dialog in case the failure came after ShowLoading.
				UserDialogs.HideLoading();
				Logger.WriteError(ex, "LoadParentObjectList");
			}
		}
    }
}
