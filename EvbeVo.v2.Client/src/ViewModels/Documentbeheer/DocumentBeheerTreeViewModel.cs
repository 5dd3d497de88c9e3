/*
 * Builds a tree of document folders and documents for the current relation, optionally narrowed to
 * one project, and downloads and opens a document when one is selected. On initialization it logs
 * in through the sync service, keeps the auth token, and adds it as a header to its own
 * HttpClient. It then queries document types and documents online and groups the documents under
 * folder nodes, creating folders only for the configured syncable types. Selecting a node that has
 * a Source fetches the file from the app's files API, decodes it, writes it locally and opens it.
 * Until initialization has stored a token, selection downloads nothing.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Shared.Common;
using Acr.UserDialogs;
using Newtonsoft.Json;
using DynamicData;
using System.Reactive.Concurrency;
using EvbeVo.v2.Client.Domain.Services;
using System.Collections.Generic;
using EvbeVo.v2.Client.Extensions.Annotations;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfTreeView.XForms;

namespace EvbeVo.v2.Client.ViewModels.Documentbeheer
{
	public class DocumentBeheerTreeViewModel : CYSANOScreen
	{
		private readonly IPdaSettingsService mPdaSettingService;
		private readonly IGenericDataService<Relatie> mRelationService;
		/// <summary>
		/// Makes Dispose run its work once; ThrowIfDisposed reads it too.
		/// </summary>
		private bool mDisposed;
		public override string Title { get; } = AppResources.DocumentBeheerTreeViewModel__Docbeheer;
		private DocumentBeheerTreeItemViewModel mSelectedItem;
		public DocumentBeheerTreeItemViewModel SelectedItem
		{
			get => mSelectedItem;
			set
			{
				// Setting the same item again does not start a second download.
				if (Equals(mSelectedItem, value))
				{
					return;
				}
				mSelectedItem = value;
				// OnSelectedItemChanged is async void, so the setter returns while the download is
				// still running.
				OnSelectedItemChanged();
				OnPropertyChanged(nameof(SelectedItem));
			}
		}

		/// <summary>
		/// Set only in OnInitializeAsync; while null, selecting an item does nothing.
		/// </summary>
		private string mToken;
		private readonly ISyncService mSyncService;
		private readonly IFileHelper mFileHelper;

		private ObservableCollection<DocumentBeheerTreeItemViewModel> mDataSource = new ObservableCollection<DocumentBeheerTreeItemViewModel>();
		public ObservableCollection<DocumentBeheerTreeItemViewModel> DataSource
		{
			get => mDataSource;
			set
			{
				if (Equals(mDataSource, value))
				{
					return;
				}
				mDataSource = value;
				OnPropertyChanged(nameof(DataSource));
			}
		}

		public bool IsProject => ProjectId != Guid.Empty;
		private Guid mProjectId;
		public Guid ProjectId
		{
			get => mProjectId;
			set
			{
				if (mProjectId == value)
					return;
				mProjectId = value;
				// IsProject is derived from ProjectId, so bindings to it are notified as well.
				OnPropertyChanged(nameof(IsProject));
				OnPropertyChanged(nameof(ProjectId));
			}
		}

		private readonly IDevice mDevice;
		private readonly HttpClient client;
		/// <summary>
		/// Fallback list of document kinds that get a folder, used only when the
		/// configSyncableDocumentTypes setting is absent.
		/// </summary>
		public Guid[] SoortFilter= new Guid[]{Constantes.DOCBEHEER_SOORT_OFFERTE, 
			Constantes.DOCBEHEER_SOORT_WERKINSTRUCTIE, 
			Constantes.DOCBEHEER_SOORT_HANDLEIDING, 
			Constantes.DOCBEHEER_SOORT_NENNORMEN, 
			Constantes.DOCBEHEER_SOORT_SERVICEVOORSCHRIFTEN};
		
		public DocumentBeheerTreeViewModel(ISyncService syncService, IFileHelper fileHelper, IDevice device, IPdaSettingsService pdaSettingsService, IGenericDataService<Relatie> relationService)
		{
			mSyncService = syncService;
			mFileHelper = fileHelper;
			mDevice = device;
			// The other three services are stored without a null check.
			mPdaSettingService = pdaSettingsService ?? throw new ArgumentException(nameof(pdaSettingsService));
			mRelationService = relationService ?? throw new ArgumentException(nameof(relationService));
			client = new HttpClient(new EncodingExtensionHandler());
		}

		protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
		{
			try
			{
				await mSyncService.LoginAsync();
				mToken = mSyncService.Client.CurrentUser.MobileServiceAuthenticationToken;
				// Every request of this client, including the file downloads, carries the token in
				// this header.
				client.DefaultRequestHeaders.Add("X-ZUMO-AUTH", mToken);
				var types = await DataService.GetIEnumerableOnline<DocumentBeheerSoort>(c => true);
				var rel = await mRelationService.GetByIdAsync(StateManager.CurrentRelatie);
				// If the current relation is not found, reading rel.HoofdRelatieId throws and the
				// catch below leaves the tree empty.
				var debtor = await mRelationService.GetByIdAsync(rel.HoofdRelatieId);
				// Matches documents of the current relation, its head relation and, when present,
				// the head relation's mother relation; in project mode the document's ProjectId
				// must also equal ProjectId.
				Expression<Func<DocumentBeheer, bool>> cut;
				if (IsProject == false)
				{
					if (debtor?.MoederRelatie != null)
					{
						cut = c => c.RelatieId == StateManager.CurrentRelatie ||
						           c.RelatieId == rel.HoofdRelatieId ||
						           c.RelatieId == debtor.MoederRelatie;
					}
					else
					{
						cut = c => c.RelatieId == StateManager.CurrentRelatie ||
						           c.RelatieId == rel.HoofdRelatieId;
					}
				}
				else
				{
					if (debtor?.MoederRelatie != null)
					{
						cut = c => (c.RelatieId == StateManager.CurrentRelatie ||
						           c.RelatieId == rel.HoofdRelatieId ||
						           c.RelatieId == debtor.MoederRelatie) &&
						          c.ProjectId == ProjectId;
					}
					else
					{
						cut = c => (c.RelatieId == StateManager.CurrentRelatie ||
						           c.RelatieId == rel.HoofdRelatieId) &&
						          c.ProjectId == ProjectId;
					}
				}

				var documenten = await DataService.GetIEnumerableOnline(cut);
				// Documents whose type is not in types get a null Soort and Group. Documents
				// without a creation date sort last.
				var documents = documenten.Select(c => new DocumentBeheerTreeItemViewModel()
				{
					Source = c,
					Soort = types.FirstOrDefault(d => d.DocbeheerSoortId == c.SoortDocument),
					Date = c.DatumAangemaakt ?? DateTime.MinValue,
					Group = types.FirstOrDefault(d => d.DocbeheerSoortId == c.SoortDocument)?.Omschrijving,
					Icon = GetIcon(c.Format),
					Key = c.DocumentId.ToString(),
					Name = $"{c.Onderwerp} {c.Kenmerk}",
					IsDocument = true
				}).OrderByDescending(x => x.Date).ToArray();
				
				var syncableDocumentTypesSetting = await mPdaSettingService.GetSetting("configSyncableDocumentTypes");
				// The setting holds a JSON list of Guid/string pairs; a missing setting or value
				// deserializes "[]" to an empty list.
				var syncableDocumentTypes = JsonConvert.DeserializeObject<List<KeyValuePair<Guid, string>>>(syncableDocumentTypesSetting?.Value ?? "[]");
				// A document with no SoortDocument is compared as Guid.Empty. If the setting
				// exists but has no value, the list is empty and no folder passes.
				bool HasDocumentBeForm(DocumentBeheerTreeItemViewModel c)
				{
					return syncableDocumentTypesSetting != null
						? syncableDocumentTypes.Any(documentType => documentType.Key == (c.Source.SoortDocument ?? Guid.Empty))
						: SoortFilter.Contains(c.Source.SoortDocument ?? Guid.Empty);
				}

				// One folder per distinct group name among the matching documents, ordered by the
				// type's sortering; a null name becomes "-".
				var categoryItems = documents
					.OrderBy(c => c.Soort?.sortering)
					.Where(HasDocumentBeForm)
					.Select(c => c.Group)
					.Distinct()
					.Select(c => new DocumentBeheerTreeItemViewModel()
					{
						Date = DateTime.Now,
						Group = c ?? "-",
						Icon = "fas-folder",
						Key = c ?? "-",
						Name = c ?? "-"
					});
				DataSource.AddRange(categoryItems);
						
				// Every document whose group name equals a folder's Group is attached to that
				// folder, whatever its own type.
				foreach (var GroupOfItems in documents.GroupBy(c => c.Group)
					.Where(c => DataSource.Any(q => q.Group == c.Key)))
				{
					var item = DataSource.First(c => c.Group == GroupOfItems.Key);
					// Only the first document's kind decides whether the whole group gets the
					// quotation filter.
					var kind = GroupOfItems.FirstOrDefault()?.Source.SoortDocument;
					// Speciaal scenario voor documenten van het type offertes
					// bij zo'n geval tonen we enkel de documenten die gewijzigd werden
					// binnen 90 dagen voor het laatst gewijzigde document
					if (kind == Constantes.DOCBEHEER_SOORT_OFFERTE)
					{
						// Example: if the newest modification is on day 200, a document changed on
						// day 115 (85 days earlier) is kept and one from day 100 is dropped.
						// Documents with no modification date count as DateTime.MinValue and fall
						// out.
						var itemsSorted = GroupOfItems.OrderByDescending(c => c.Source.DocLaatstGewijzigd).ToArray();
						var lastDate = itemsSorted.FirstOrDefault()?.Source.DocLaatstGewijzigd;
						// Nulls sort last in descending order, so a null newest date means no
						// document has a date; then all of them are shown.
						if (!lastDate.HasValue)
						{
							item.SubItems.AddRange(GroupOfItems);
						}
						else
						{
							item.SubItems.AddRange(itemsSorted.Where(c =>
								(lastDate.Value - (c.Source.DocLaatstGewijzigd ?? DateTime.MinValue))
								.TotalDays < 90));
						}
					}
					else
					{
						item.SubItems.AddRange(GroupOfItems);
					}
				}
			}
			catch (Exception e)
			{
				// Any failure is only logged; folders added before the failure stay in the tree.
				Logger.WriteError(e);
			}
			finally
			{
				// The base initialization runs even when loading failed.
				await base.OnInitializeAsync(cancellationToken);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (mDisposed)
			{
				return;
			}

			// Marking first makes a repeated Dispose a no-op.
			mDisposed = true;
			if (disposing)
			{
				client.Dispose();
			}
			base.Dispose(disposing);
		}

		protected virtual void ThrowIfDisposed()
		{
            if (mDisposed)
            {
	            throw new ObjectDisposedException(GetType().FullName);
            }
		}
		
		[UsedImplicitly]
		private async void OnSelectedItemChanged()
		{
			// Folder nodes have no Source, so selecting them never downloads.
			if (SelectedItem?.Source == null || mToken == null)
			{
				return;
			}

			var p = UserDialogs.Progress(AppResources.DocumentBeheerTreeViewModel_Loading___);
			// The same relative folder is sent to the server as FilePath and reused for the local
			// copy.
			var fileFolderPath = targetDirDocBeheer(SelectedItem.Source.RelatieId, SelectedItem.Source.SoortDocument == Constantes.DOCBEHEER_SOORT_KEURINGSRAPPORT);
			// Example: DocumentGuid plus Format ".pdf" gives "<guid>.pdf".
			var fileName = $"{SelectedItem.Source.DocumentGuid}{SelectedItem.Source.Format}";

			SynchronizationContext sContext = SynchronizationContext.Current;
			// Replaces the captured context with the UI thread's so the progress updates are
			// posted there.
			OnUIThread(() => { sContext = SynchronizationContext.Current; });
			// The percentage is a tick counter that rises by one every 50 ms, unrelated to real
			// progress; it reaches 100 after five seconds.
			var processDispoasable = 
				Observable.Interval(TimeSpan.FromMilliseconds(50)).ObserveOn(sContext).Subscribe(c =>
				{
					p.PercentComplete = Convert.ToInt32(c);
				});

			try
			{
				UriBuilder builder = new UriBuilder(mSyncService.Client.MobileAppUri);
				// Because "/api/files" is rooted, Path.Combine returns it unchanged and any base
				// path of the app URI is dropped.
				builder.Path = Path.Combine(builder.Path, "/api/files");

				NameValueCollection queryValues = new NameValueCollection();
				queryValues.Add("FileName", fileName);
				queryValues.Add("FilePath", fileFolderPath);
				builder.Query = ToQueryString(queryValues);

				var result = await client.GetAsync(builder.Uri);

				if (result.IsSuccessStatusCode)
				{
					try
					{
						var s = await result.Content.ReadAsStringAsync();
						// The body is a JSON string, so its quotes are stripped before base64
						// decoding; invalid base64 throws and is logged by the inner catch.
						s = s.Replace("\"", string.Empty);
						byte[] b64Res = Convert.FromBase64String(s);

						var finalFilePath = await mFileHelper.GetLocalFilePath($"{fileFolderPath}/{fileName}");
						mFileHelper.WriteBytes(finalFilePath, b64Res);
						mDevice.OpenFile(finalFilePath);
					}
					catch (Exception e)
					{
						Logger.WriteError(e);
					}
				}
				else
				{
					var re = await result.Content.ReadAsStringAsync();
					var customAnonType = new
					{
						ExceptionMessage = "",
						ExceptionType = "",
						Message = "",
						StackTrace = ""
					};
					// Only ExceptionMessage is shown; an empty or non-JSON body yields no message
					// or lands in the outer catch.
					var customAnonTypeObj = JsonConvert.DeserializeAnonymousType(re, customAnonType);
					UserDialogs.Toast(customAnonTypeObj?.ExceptionMessage);
				}
			}
			catch (Exception e)
			{
				Logger.WriteError(e);
			}
			finally
			{
				// The dialog and the interval always stop, whatever happened above.
				p.Hide();
				p?.Dispose();
				processDispoasable?.Dispose();
			}
		}

		/// <summary>
		/// Example: a relation id with a report gives "Documentbeheer/(&lt;id&gt;)/PDF -
		/// KeuringsResultaat"; no relation gives "Documentbeheer/DocsGeenRelatie", since the first
		/// part already ends in a separator.
		/// </summary>
		public string targetDirDocBeheer(Guid? relatieId, bool pIsKeuringsResultaat)
		{
			string folderPath;
			if (relatieId.HasValue)
			{
				if (pIsKeuringsResultaat)
				{
					folderPath= Path.Combine($"Documentbeheer/({relatieId})", "PDF - KeuringsResultaat");
				}
				else
				{
					folderPath= Path.Combine($"Documentbeheer/({relatieId})", "Docs");
				}
			}
			else
			{
				folderPath = Path.Combine("Documentbeheer/", "DocsGeenRelatie");
			}
			return folderPath;
		}

		private static string ToQueryString(NameValueCollection nvc)
		{
			// Each key and each of its values is escaped, e.g. FileName "a b.pdf" becomes
			// "FileName=a%20b.pdf".
			var array = (from key in nvc.AllKeys
				from value in nvc.GetValues(key)
				select $"{Uri.EscapeDataString(key)}={Uri.EscapeDataString(value)}")
				.ToArray();
			return "?" + string.Join("&", array);
		}
		
		public string GetIcon(string FileExtension)
		{
			// The match is exact and case-sensitive, so ".PDF" gets the generic icon.
			switch (FileExtension)
			{
				case ".pdf":
					return "fas-file-pdf";
				case ".rtf":
				case ".doc":
				case ".docx":
					return "fas-file-word";
				default:
					return "fas-file";
			}
		}
	}
}
