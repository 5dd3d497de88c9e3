/*
 * Backs one inspection checklist item on screen: it wraps a KeuringsResultaatCheckList and derives
 * the title, input mode, placeholder and chosen action from it and from the answer and action
 * collections. Each setter raises change notifications for every derived property that reads its
 * field, so bindings stay current.
 */
using System.Collections.ObjectModel;
using System.Linq;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.ModelFunctions;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.ViewModels.Shared;

namespace EvbeVo.v2.Client.ViewModels.KeuringsResultaat
{
    public class KeuringsResultaatChecklistItemViewModel : CYSANOScreen
    {
        public override string Title
        {
            get { return nameof(KeuringsResultaatChecklistItemViewModel); }
        }

        public string ItemTitle
        {
            // Null when Item is null; otherwise the question text goes through GetMaxString with a
            // limit of 50.
            get { return Item?.Vraag.GetMaxString(50); }
        }

        public bool IsFormula
        {
            get { return Item != null && InspectionResultStatics.FormulaInQuestion(Item); }
        }

        public bool IsEntry
        {
            // The free-entry fallback, shown only when the item is neither a formula nor has
            // answers to pick from.
            get { return !IsFormula && !IsPicker; }
        }

        public bool IsPicker
        {
            // A null or empty answer collection both count as not a picker.
            get { return Antwoorden != null && Antwoorden?.Count > 0; }
        }

        public string Placeholder
        {
            get
            {
                if (Item == null) return "";
                // With Conditie "<", ConditieWaarde 5 and Eenheid "kg" this gives "< 5 kg".
                return $"{Item.Conditie} {Item.ConditieWaarde} {Item.Eenheid}";
            }
        }

        private KeuringsResultaatCheckList _item;
        public KeuringsResultaatCheckList Item
        {
            get { return _item; }
            set
            {
                if (object.Equals(_item, value)) return;
                _item = value;
                // Every property derived from Item is re-announced; IsPicker is not, because it
                // reads only Antwoorden.
                OnPropertyChanged(nameof(ItemTitle));
                OnPropertyChanged(nameof(IsFormula));
                OnPropertyChanged(nameof(IsEntry));
                OnPropertyChanged(nameof(Placeholder));
                OnPropertyChanged(nameof(Actie));
                OnPropertyChanged(nameof(Item));
            }
        }

        public ChecklistActionModel Actie
        {
            // Not stored: the action whose Description equals the item's Actie text is looked up,
            // and DefaultActie is used when nothing matches or Item is null.
            get { return Actions.FirstOrDefault(c => c.Description == Item?.Actie) ?? DefaultActie; }
            set
            {
                if (object.Equals(Actie, value)) return;
                if (Item != null && value != null)
                {
                    // The choice is kept only as its Description on the item, so the getter can
                    // find it again. With a null Item or value nothing is stored, yet the
                    // notification still fires.
                    Item.Actie = value.Description;
                }
                OnPropertyChanged(nameof(Actie));
            }
        }

        private ChecklistActionModel _defaultChecklistActionModel;
        public ChecklistActionModel DefaultActie
        {
            get { return _defaultChecklistActionModel; }
            set
            {
                if (object.Equals(_defaultChecklistActionModel, value)) return;
                _defaultChecklistActionModel = value;
                // Actie is re-announced because the default is its fallback.
                OnPropertyChanged(nameof(Actie));
                OnPropertyChanged(nameof(DefaultActie));
            }
        }

        private ObservableCollection<ChecklistQuestionAnswerModel> _antwoorden;
        public ObservableCollection<ChecklistQuestionAnswerModel> Antwoorden
        {
            get { return _antwoorden; }
            set
            {
                if (object.Equals(_antwoorden, value)) return;
                _antwoorden = value;
                OnPropertyChanged(nameof(IsPicker));
                OnPropertyChanged(nameof(IsEntry));
                OnPropertyChanged(nameof(Antwoorden));
            }
        }

        private ChecklistQuestionAnswerModel _huidigAntwoord;
        public ChecklistQuestionAnswerModel HuidigAntwoord
        {
            get { return _huidigAntwoord; }
            set
            {
                if (object.Equals(_huidigAntwoord, value)) return;
                _huidigAntwoord = value;
                OnPropertyChanged(nameof(HuidigAntwoord));
            }
        }

        private ObservableCollection<ChecklistActionModel> _actions;
        public ObservableCollection<ChecklistActionModel> Actions
        {
            get { return _actions; }
            set
            {
                if (object.Equals(_actions, value)) return;
                _actions = value;
                // Actie depends on this list for its lookup, so it is re-announced too.
                OnPropertyChanged(nameof(Actie));
                OnPropertyChanged(nameof(Actions));
            }
        }
    }
}
