/*
 * Loads the battery, lamp, pictogram and quality-code selection lists for the inspection object
 * view model and picks the entries that match the ids stored on the current object. Separate
 * helpers copy the number and location from the current object onto another object and close any
 * open popups.
 */
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using System.Threading.Tasks;
using System.Linq.Expressions;
using System.Linq;
using static EvbeVo.v2.Shared.Common.Constantes;

namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
    public partial class KeuringsObjectViewModel : CYSANOValidatingScreen, IIsSingleton
    {

        /// <summary>
        /// Initieert de keuzelijsten
        /// </summary>
        private async Task InitListCollections()
        {
            try
            {
                // Each list holds one group only, drops entries whose NietActief is true (null
                // counts as active), and is sorted by Sortering.
                AccuKeuzeLijstItems = await DataService.GetOrderedObservableCollection<Keuzelijst, string>(x => x.GroepId == (int)KeuzeLijstGroep.TypeAccu && (x.NietActief == null || x.NietActief == false), x => x.Sortering);
                LampKeuzeLijstItems = await DataService.GetOrderedObservableCollection<Keuzelijst, string>(x => x.GroepId == (int)KeuzeLijstGroep.TypeLamp && (x.NietActief == null || x.NietActief == false), x => x.Sortering);
                PictogramKeuzeLijstItems = await DataService.GetOrderedObservableCollection<Keuzelijst, string>(x => x.GroepId==(int)KeuzeLijstGroep.Pictogram && (x.NietActief == null || x.NietActief == false), x => x.Sortering);

                // When mIsAnsul is set, the quality-code list reuses the battery list, so the
                // selected quality code is looked up by TypeAccuId instead of QualityCode.
                if (mIsAnsul)
                {
                    QualityCodeKeuzelijstItems = AccuKeuzeLijstItems;
                    QualityCode = QualityCodeKeuzelijstItems.SingleOrDefault(x => x.LijstId == CurrentKeuringsObject.TypeAccuId);
                }
                else
                {
                    QualityCodeKeuzelijstItems = await DataService.GetOrderedObservableCollection<Keuzelijst, string>(x => x.GroepId == (int)KeuzeLijstGroep.QualityCode && (x.NietActief == null || x.NietActief == false), x => x.Sortering);
                    QualityCode = QualityCodeKeuzelijstItems.SingleOrDefault(x => x.LijstId == CurrentKeuringsObject.QualityCode);
                }
                // SingleOrDefault returns null when no entry has the stored id and throws when
                // several do; that exception ends up in the catch below.
                Accu = AccuKeuzeLijstItems.SingleOrDefault(x => x.LijstId == CurrentKeuringsObject.TypeAccuId);
                Lamp = LampKeuzeLijstItems.SingleOrDefault(x => x.LijstId == CurrentKeuringsObject.TypeLampId);
                Picto = PictogramKeuzeLijstItems.SingleOrDefault(x => x.LijstId == CurrentKeuringsObject.PictogramId);

            }
            catch (System.Exception ex)
            {
                // The error is logged and swallowed, so lists assigned before the failure keep
                // their new values and the rest keep their previous ones.
                Logger.WriteError(ex,"InitData");
            }
        }

        /// <summary>
        /// ooit gemaakt om keuringsobjecten van tekst te stanneren/vroegere nr vervangen door nieuwe nr
        /// werd gebruikt bij KeuringObject en kwam van keuringdetailviewmodel
        /// </summary>
        private void ChangeObjectDescription(Domain.Entities.KeuringsObject q)
        {
            // Replaces every occurrence of the initial number inside q's number, e.g. "A12-3" with
            // initial "A12" and current "B7" becomes "B7-3".
            q.Nummmer = q.Nummmer.Replace(InitialKeuringsObject.Nummmer, CurrentKeuringsObject.Nummmer);
        }

        private void SaveLocation(Domain.Entities.KeuringsObject q)
        {
            // The id and the path are copied together so the target object's location stays
            // consistent.
            q.LokatieId = CurrentKeuringsObject.LokatieId;
            q.Lokatiepad = CurrentKeuringsObject.Lokatiepad;
        }

        private async void ClosePopUp()
        {
            // The check skips PopAllAsync when no popup is open; false turns off the animation.
            if (PopupNavigation.PopupStack.Count > 0)
               await PopupNavigation.PopAllAsync(false);
        }
    }
}
