/*
 * Tests the object list's combined status, the inspection screen's checklist-driven status and
 * remarks, and the checklist's formula bounds, using the real view models. Every service they take
 * is a Leeg proxy made by Nep, which answers a query from the rows one case hands it and records
 * each call's name. Nothing reaches a store. Line items are initialised directly from in-memory
 * results, and checklist rows are added to or loaded into the view model's data source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Datamodels;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.BusinessLogic.ModelFunctions;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.ViewModels.KeuringsObject;
using EvbeVo.v2.Client.ViewModels.KeuringsResultaat;
using Xunit;
using static EvbeVo.v2.Shared.Common.Constantes;
using KeuringsObject = EvbeVo.v2.Client.Domain.Entities.KeuringsObject;
using KeuringsResultaat = EvbeVo.v2.Client.Domain.Entities.KeuringsResultaat;

namespace EvbeVo.v2.Tests
{
    /// <summary>
    /// The rules the object list and the inspection screen rest on. The services
    /// the view models take get empty implementations; a list query answers with the rows a case gives.
    /// </summary>
    public class KeuringViewModelTests
    {
        /// <summary>
        /// Each proxy is its own Leeg instance, so its Rijen and Aanroepen belong to that single
        /// service.
        /// </summary>
        public class Leeg : DispatchProxy
        {
            /// <summary>The rows a list query answers with (those of the list's type; none by default); a single-row query answers with the first.</summary>
            public object[] Rijen = Array.Empty<object>();
            /// <summary>The names of the methods called, in order.</summary>
            public List<string> Aanroepen = new List<string>();

            /// <summary>
            /// Answers every interface call from the return type alone and ignores the arguments.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args)
            {
                Aanroepen.Add(method.Name);
                var type = method.ReturnType;
                // A Task<T> call is answered with the first row that is a T. For example,
                // Nep<IInspectionResultChecklistService>(lengte, druk) answers a single-row query
                // with lengte. This check comes before the list check, so a list result only falls
                // through to the next branch when no row is itself that list.
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>) && Rijen.FirstOrDefault(type.GetGenericArguments()[0].IsInstanceOfType) is { } eerste)
                    return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(null, new[] { eerste });
                // For Task<List<U>>, a new List<U> is built from every row that is a U, in the
                // given order. With no matching rows this is an empty list, not null.
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>)
                    && type.GetGenericArguments()[0] is { IsGenericType: true } lijst && lijst.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var rijen = (System.Collections.IList)Activator.CreateInstance(lijst);
                    foreach (var rij in Rijen.Where(lijst.GetGenericArguments()[0].IsInstanceOfType)) rijen.Add(rij);
                    return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(lijst).Invoke(null, new object[] { rijen });
                }
                // Any other value type gets its default, such as false or 0. Reference types,
                // including a plain Task, get null.
                return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            }
        }

        static T Nep<T>(params object[] rijen)
        {
            // DispatchProxy.Create returns a T that is also a Leeg, so the cast through object
            // reaches the rows.
            var nep = DispatchProxy.Create<T, Leeg>();
            ((Leeg)(object)nep).Rijen = rijen;
            return nep;
        }

        [Fact]
        public void ParentObjectShowsTheWorstStateOfItselfAndItsSubObjects()
        {
            // The categorieen list links the parent's category to the sub-category the child
            // object carries. The child also points at the parent through Parentid.
            Guid order = Guid.NewGuid(), categorie = Guid.NewGuid(), subCategorie = Guid.NewGuid();
            var categorieen = new List<SubObjectCategorie> { new SubObjectCategorie { CategorieId = categorie, SubObjectCategorieId = subCategorie } };
            var moeder = new KeuringsObject { KeuringsObjectId = Guid.NewGuid(), Categorieid = categorie };
            var kind = new KeuringsObject { KeuringsObjectId = Guid.NewGuid(), Categorieid = subCategorie, Parentid = moeder.KeuringsObjectId };
            KeuringsResultaat Resultaat(KeuringsObject o, KeuringsStatus status, Guid? serviceOrder) =>
                new KeuringsResultaat { KeuringsObjectId = o.KeuringsObjectId, ServiceOrderId = serviceOrder, StatusId = (short)status, Keuringsdatum = DateTime.Now };
            KeuringsObjectListItem Lijst(params KeuringsResultaat[] resultaten)
            {
                KeuringsObjectListItem Item(KeuringsObject o) =>
                    new KeuringsObjectListItem(o, order, Nep<IInspectionObjectService>(), Nep<IInspectionResultService>(), categorieen, false);
                var item = Item(moeder);
                // Only the parent item is initialised, with every result and the child item. The
                // child's status is read back through SubInspectionObjects.
                item.Initialize(resultaten.ToList(), new List<ReparatieStatus>(), new List<Keuzelijst>(), new List<KeuringsObjectListItem> { Item(kind) });
                return item;
            }

            // A result of another order does not count for this order's state.
            var lijst = Lijst(Resultaat(moeder, KeuringsStatus.Approved, order), Resultaat(kind, KeuringsStatus.Approved, Guid.NewGuid()));
            Assert.True(lijst.IsParent);
            Assert.True(lijst.SubInspectionObjects.Single().IsChild);
            Assert.Equal(KeuringsStatus.NoInspection, lijst.TotalStatus);

            Assert.Equal(KeuringsStatus.Approved, Lijst(Resultaat(moeder, KeuringsStatus.Approved, order), Resultaat(kind, KeuringsStatus.Approved, order)).TotalStatus);

            lijst = Lijst(Resultaat(moeder, KeuringsStatus.Approved, order), Resultaat(kind, KeuringsStatus.NotReadyForUse, order));
            // The worst state wins: the child's NotReadyForUse outweighs the parent's Approved.
            Assert.Equal(KeuringsStatus.NotReadyForUse, lijst.TotalStatus);
            Assert.Equal(KeuringsStatus.NotReadyForUse, lijst.SubInspectionObjects.Single().Status);
        }

        [Fact]
        public async Task InspectionFollowsItsChecklistAndWritesTheActionsIntoTheRemarks()
        {
            // Replaces Caliburn.Micro's static BuildUp with a no-op for this process, so instance
            // build-up during the test does nothing.
            IoC.BuildUp = _ => { };
            var scherm = new KeuringsResultaatViewModel(Nep<IFileHelper>(), Nep<IServiceOrderService>(), Nep<IInspectionResultService>(),
                Nep<IPriceAgreementService>(), Nep<IPdaSettingsService>(), Nep<IInspectionChecklistService>(), Nep<IInspectionResultChecklistService>(),
                Nep<IInspectionObjectService>(), Nep<IChecklistService>(), Nep<IGenericDataService<StamtabelKeuringsResultaatActie>>(),
                Nep<IGenericDataService<StamtabelKeuringsResultaatVervolgAktie>>(), Nep<IGenericDataService<Keuzelijst>>(),
                Nep<IGenericDataService<EvbeVo.v2.Client.Domain.Entities.KeuringsType>>(), Nep<IArticleService>(), Nep<IBomListActionService>(), Nep<ICustomizationsService>(),
                Nep<IGenericDataService<Keuzelijst>>(), Nep<IGenericDataService<KeuringsResultaatBevindingen>>());
            // Before a result is set, a status change only shows the status.
            await scherm.KeuringsResultaatChecklistViewModel.ChecklistStatusChangedDelegate(null);
            // Holds an existing remark line for Slang with the action Geen, so the test can check
            // whether the line is rewritten or added.
            scherm.CurrentKeuringsResultaat = new KeuringsResultaat { Opmerkingen = "Slang Lek bar, Geen\r\n" };
            KeuringsResultaatCheckList Vraag(string vraag, KeuringsStatus status, string actie) =>
                new KeuringsResultaatCheckList { Vraag = vraag, Antwoord = "Lek", Eenheid = "bar", Actie = actie, StatusId = (short)status, Optioneel = false, IsGroeperingsTitel = false };
            var checklist = scherm.KeuringsResultaatChecklistViewModel;
            checklist.ChecklistDataSource.Add(new ChecklistItem { Item = Vraag("Druk", KeuringsStatus.Ok, null) });

            // With only Druk at Ok, the screen's status follows the checklist and becomes Ok.
            await checklist.ChecklistStatusChangedDelegate(null);
            Assert.Equal(KeuringsStatus.Ok, scherm.CurrentStatus);

            checklist.ChecklistDataSource.Add(new ChecklistItem { Item = Vraag("Slang", KeuringsStatus.Defect, "Vervangen") });
            await checklist.ChecklistStatusChangedDelegate(null);

            Assert.Equal(KeuringsStatus.Defect, scherm.CurrentStatus);
            Assert.Equal((short)KeuringsStatus.Defect, scherm.CurrentKeuringsResultaat.StatusId);
            // The Slang line is rewritten as question, answer, unit, then the new action: "Slang
            // Lek bar, Geen" becomes "Slang Lek bar, Vervangen". No second line is added.
            Assert.Equal("Slang Lek bar, Vervangen\r\n", scherm.Opmerkingen);

            // A part of an earlier request whose quantity is no whole number is not added, and the
            // loading indicator is hidden again.
            var dialogen = Nep<IAPKUserDialogs>();
            scherm.UserDialogs = dialogen;
            scherm.Logger = Nep<IAPKLogger>();
            // Any single-row lookup on the data service gets this article row, so the part itself
            // is found.
            scherm.DataService = Nep<IDataService>(new StamtabelArtikelen { ArtikelId = Guid.NewGuid() });
            // The quantity "1,5" is no whole number. The test checks only that the last dialog
            // call is HideLoading, which means the loading indicator ends hidden.
            await ((ReactiveUI.ReactiveCommand<IList<object>, System.Reactive.Unit>)scherm.PreviousAdviesOkCommand).Execute(
                new List<object> { new PartRequestHistoryObject("", "A-1003", "", "1,5", Guid.NewGuid()) });
            Assert.Equal(nameof(IAPKUserDialogs.HideLoading), ((Leeg)(object)dialogen).Aanroepen.Last());
        }

        /// <summary>
        /// A question whose bounds are formulas over another question's answer has them calculated,
        /// and its answer judged against them, once the checklist has loaded.
        /// </summary>
        [Fact]
        public async Task ChecklistCalculatesItsFormulasOnLoad()
        {
            // Lengte's answer 5 is the value the formulas in Druk work from. The asserts expect
            // [AW01] to read it, which gives bounds 5*2-1 = 9 and 5*2+1 = 11.
            var lengte = new KeuringsResultaatCheckList { CheckListVraagId = Guid.NewGuid(), RegelId = 1, Sorteervolgorde = 1, Vraag = "Lengte", Antwoord = "5" };
            var druk = new KeuringsResultaatCheckList { CheckListVraagId = Guid.NewGuid(), RegelId = 2, Sorteervolgorde = 2, Vraag = "Druk", Antwoord = "9",
                FormuleOndergrens = "[AW01]*2-1", FormuleBovengrens = "[AW01]*2+1" };
            var checklist = new KeuringsResultaatChecklistViewModel(Nep<IInspectionResultChecklistService>(lengte, druk), Nep<IInspectionChecklistService>(),
                Nep<IChecklistService>(), Nep<IGenericDataService<StamtabelKeuringsResultaatActie>>());
            // The checklist's load reads the current order and result from the StateManager, so
            // both are set before LoadAsync.
            checklist.StateManager = new StateManager { CurrentServiceOrder = Guid.NewGuid() };
            checklist.StateManager.CurrentKeuringsResultaat = Guid.NewGuid();

            await checklist.LoadAsync();

            // The bounds and status are awaited for up to five seconds after LoadAsync returns. On
            // failure, the message shows whatever bounds text Druk holds.
            Assert.True(SpinWait.SpinUntil(() => druk.StatusId == (short)KeuringsStatus.Ok, 5000), druk.AntwoordGoedgekeurd);
            // The bounds 9 and 11 are shown with two decimals, and Druk's answer 9 lies within
            // them, which gives Ok.
            Assert.Equal("9.00 - 11.00", druk.AntwoordGoedgekeurd);

            // An answer that is no number is not within the bounds.
            druk.Antwoord = "negen";
            // After the answer changes, the calculation is run again directly against the loaded
            // data source. The non-numeric answer "negen" turns Druk's status to Defect.
            InspectionResultStatics.CalculateFormula(druk, checklist.ChecklistDataSource);
            Assert.Equal((short)KeuringsStatus.Defect, druk.StatusId);
        }
    }
}
