/*
 * Wraps one inspection checklist result for data binding, deriving a status glyph and color from
 * its StatusId and pairing it with the list of selectable answers. Choosing an answer writes its
 * text into Item.Antwoord and runs BepaalStatus, which may recompute the status and then refreshes
 * icon and color. Globals.UseThirdLanguage decides which answer text is matched and stored. Every
 * setter returns early on an equal value and raises PropertyChanged only on a real change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.BusinessLogic.ModelFunctions;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using static EvbeVo.v2.Shared.Common.Constantes;


namespace EvbeVo.v2.Client.BusinessLogic.Datamodels;

public class ChecklistItem : INotifyPropertyChanged
{
    KeuringsResultaatCheckList item;
    public KeuringsResultaatCheckList Item
    {
        get => item;
        set
        {
            if (object.Equals(item, value)) return;
            item = value;
            // Icon, IconColor and HuidigAntwoord are computed from Item, so bound views must be
            // told to re-read them whenever Item is replaced.
            OnPropertyChanged("Icon");
            OnPropertyChanged("IconColor");
            OnPropertyChanged("HuidigAntwoord");
            OnPropertyChanged("Item");
        }
    }

    public string Icon
    {
        get
        {
            // A missing status gets the same glyph as Onvolledig and any unknown value.
            if (Item.StatusId == null) return "\xF128";
            switch ((ChecklistItemStatus)Item.StatusId.Value)
            {
                case ChecklistItemStatus.OK:
                    return "\xF00C";
                // NietVanToepassing and Afkeur share one glyph, and IconColor gives both the same
                // red, so they look identical.
                case ChecklistItemStatus.NietVanToepassing:
                    return "\xF00D";
                case ChecklistItemStatus.Afkeur:
                    return "\xF00D";
                case ChecklistItemStatus.Onvolledig:
                    return "\xF128";
                default:
                    return "\xF128";
            }
        }
    }

    public Color IconColor
    {
        get
        {
            // With no status the icon is transparent; Onvolledig and any unknown status fall
            // through to blue.
            if (Item.StatusId == null) return Color.Transparent;
            switch ((ChecklistItemStatus)Item.StatusId.Value)
            {
                case ChecklistItemStatus.OK:
                    return Color.LimeGreen;
                case ChecklistItemStatus.NietVanToepassing:
                    return Color.Red;
                case ChecklistItemStatus.Afkeur:
                    return Color.Red;
                case ChecklistItemStatus.Onvolledig:
                default:
                    return Color.Blue;
            }
        }
    }

    ObservableCollection<KeuringsCheckListAntwoord> antwoorden;
    public ObservableCollection<KeuringsCheckListAntwoord> Antwoorden
    {
        get => antwoorden;
        set
        {
            // Replacing the list changes which answer HuidigAntwoord resolves to, hence its
            // notification.
            if (object.Equals(antwoorden, value)) return;
            antwoorden = value;
            OnPropertyChanged("HuidigAntwoord");
            OnPropertyChanged("Antwoorden");
        }
    }

    public KeuringsCheckListAntwoord HuidigAntwoord
    {
        get
        {
            var iAnt = Item.Antwoord;

            Func<KeuringsCheckListAntwoord, bool> p;
            // With the third language on, an answer matches on its third-language text when it has
            // one and on Omschrijving only when it has none.
            if (!Globals.UseThirdLanguage)
                p = x => x.Omschrijving == iAnt;
            else
                p = x => (x.ThirdLanguageDescription != null && x.ThirdLanguageDescription == iAnt) ||
                         (x.ThirdLanguageDescription == null && x.Omschrijving == iAnt);


            // Fallback chain: a matching answer, else the first answer, else a new empty one.
            // Example: third language on, answer with third text "X" and Omschrijving "Y", stored
            // Antwoord "Y": no match, so the first answer is returned.
            var antw = Antwoorden?.FirstOrDefault(p) ?? Antwoorden?.FirstOrDefault() ??
                       new KeuringsCheckListAntwoord();

            // Reading the property rewrites Item.Antwoord to the resolved answer's text, so a
            // stale or unmatched stored answer gets replaced as a side effect of the get.
            Item.Antwoord = Globals.UseThirdLanguage
                ? antw.ThirdLanguageDescription ?? antw.Omschrijving
                : antw.Omschrijving;

            return antw;
        }
        set
        {
            // The comparison calls the getter, which may itself rewrite Item.Antwoord before the
            // new value is applied.
            if (object.Equals(HuidigAntwoord, value)) return;

            // A null value leaves the stored answer and status untouched but still raises the
            // notification.
            if (value is not null)
            {
                Item.Antwoord = Globals.UseThirdLanguage
                    ? value.ThirdLanguageDescription ?? value.Omschrijving
                    : value.Omschrijving;
                if (Item != null) BepaalStatus();
            }

            OnPropertyChanged("HuidigAntwoord");
        }
    }

    public void BepaalStatus()
    {
        // The status is recomputed only when FormulaInQuestion returns false; icon and color are
        // refreshed either way.
        if (!InspectionResultStatics.FormulaInQuestion(Item))
        {
            InspectionResultStatics.BepaalKeurinsgCheckListItemStatus(Item);
        }

        OnPropertyChanged("Icon");
        OnPropertyChanged("IconColor");
    }

    int index;

    public int Index
    {
        get => index;
        set
        {
            if (index == value) return;
            index = value;
            OnPropertyChanged("Index");
        }
    }

    bool isExtraHandeling;

    public bool IsExtraHandeling
    {
        get => isExtraHandeling;
        set
        {
            if (isExtraHandeling == value) return;
            isExtraHandeling = value;
            OnPropertyChanged("IsExtraHandeling");
        }
    }

    /// <summary>
    /// Starts as an empty list, so callers can add to it without a null check.
    /// </summary>
    List<Guid> relatedChecklistItems = new List<Guid>();

    public List<Guid> RelatedChecklistItems
    {
        get => relatedChecklistItems;
        set
        {
            // Equals here compares list references, so changing items inside the same list raises
            // no notification.
            if (Equals(relatedChecklistItems, value)) return;
            relatedChecklistItems = value;
            OnPropertyChanged("RelatedChecklistItems");
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
