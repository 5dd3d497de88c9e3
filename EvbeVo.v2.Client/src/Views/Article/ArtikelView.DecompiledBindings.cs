/*
 * Connects the ArtikelView popup to an ArtikelViewModel by loading its markup and then giving each
 * bound value its own set of static accessors. Each getter walks from the view model, sometimes on
 * to its CurrentArtikel, and returns a pair: the value and a flag that is false when a null link
 * cut the path short. Each setter writes back only when every link on the path is present, and
 * otherwise does nothing. The matching Source methods return the view model itself, and the
 * Artikel methods return CurrentArtikel, marking the objects each path passes through. Several
 * accessor groups read and write the same view model property, so a change made through one is
 * seen through all of them.
 */
using System.Collections.Generic;
using Java.Lang;
using Xamarin.Forms;
namespace EvbeVo.v2.Client.Views.Article {
    using Splat;
    using System.Windows.Input;
    using System.Collections.ObjectModel;
    using Syncfusion.SfBusyIndicator.XForms;
    using Syncfusion.SfDataForm.XForms;
    
    
    public partial class ArtikelView : Rg.Plugins.Popup.Pages.PopupPage {
        
        /// <summary>
        /// Loads the markup at run time and then fills the busy indicator field. The lookup has to
        /// come after loading, because the named element exists in the page's name scope only once
        /// the markup has been applied.
        /// </summary>
        private void __InitComponentRuntime() {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ArtikelView));
            busyindicatorServiceOrderCounts = Xamarin.Forms.NameScopeExtensions.FindByName<SfBusyIndicator>(this, "busyindicatorServiceOrderCounts");
        }
        /// <summary>
        /// Reads Nummer through CurrentArtikel. If the view model or its current article is null,
        /// the result is default, which is (null, false). A caller can therefore tell a missing
        /// article apart from an article whose number really is null, which gives (null, true).
        /// </summary>
        private static (string, bool) GetNummer(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a != null ? ((a.CurrentArtikel != null) ? (a.CurrentArtikel.Nummer, true) : default) : default;
        }
        
        /// <summary>
        /// Writes the number back to the current article. When the view model or CurrentArtikel is
        /// null, the value is dropped without an error, so text entered before an article is set
        /// goes nowhere.
        /// </summary>
        private static void SetNummer(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a, string b) {
            if (a != null) {
                if (a.CurrentArtikel != null) {
                    a.CurrentArtikel.Nummer = b;
                }
            }
        }
        
        /// <summary>
        /// Returns its argument unchanged, marking the view model as the first object on the Nummer
        /// path.
        /// </summary>
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetNummerSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        /// <summary>
        /// Returns the second object on the Nummer path. Unlike GetNummer it checks nothing, so it
        /// expects a non-null view model and throws NullReferenceException when given null.
        /// </summary>
        private static EvbeVo.v2.Client.ViewModels.Article.Artikel GetNummerArtikel(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a.CurrentArtikel;
        }
        
        /// <summary>
        /// Follows the same null-guarded path as GetNummer for the manufacturer article number,
        /// giving (null, false) when the view model or article is absent.
        /// </summary>
        private static (string, bool) GetArtikelnummerFabrikant(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a != null ? ((a.CurrentArtikel != null) ? (a.CurrentArtikel.ArtikelnummerFabrikant, true) : default) : default;
        }
        
        /// <summary>
        /// Stores the manufacturer number only when both the view model and CurrentArtikel exist;
        /// otherwise the write is skipped.
        /// </summary>
        private static void SetArtikelnummerFabrikant(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a, string b) {
            if (a != null) {
                if (a.CurrentArtikel != null) {
                    a.CurrentArtikel.ArtikelnummerFabrikant = b;
                }
            }
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetArtikelnummerFabrikantSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        /// <summary>
        /// Has no null check, so like the other Artikel accessors it needs a non-null view model.
        /// </summary>
        private static EvbeVo.v2.Client.ViewModels.Article.Artikel GetArtikelnummerFabrikantArtikel(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a.CurrentArtikel;
        }
        
        /// <summary>
        /// Reads the description text of the current article, with the same (null, false) result
        /// for a broken path.
        /// </summary>
        private static (string, bool) GetOmschrijving(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a != null ? ((a.CurrentArtikel != null) ? (a.CurrentArtikel.Omschrijving, true) : default) : default;
        }
        
        /// <summary>
        /// Writes the description back under the same two null guards as the other article setters.
        /// </summary>
        private static void SetOmschrijving(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a, string b) {
            if (a != null) {
                if (a.CurrentArtikel != null) {
                    a.CurrentArtikel.Omschrijving = b;
                }
            }
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetOmschrijvingSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.Artikel GetOmschrijvingArtikel(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a.CurrentArtikel;
        }
        
        /// <summary>
        /// Reads a flag held directly on the view model, so one null check is enough. A null view
        /// model yields (false, false), which differs from a real false, (false, true), only in the
        /// second element.
        /// </summary>
        private static (bool, bool) GetShowPriceLabel(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            return (c != null) ? (c.ShowPriceLabel, true) : default;
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetShowPriceLabelSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        /// <summary>
        /// Verkoopprijs is nullable, so the first element can be null even on success. For example,
        /// an article with no price gives (null, true), while a missing article gives (null,
        /// false).
        /// </summary>
        private static (decimal?, bool) GetVerkoopprijs(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a != null ? ((a.CurrentArtikel != null) ? (a.CurrentArtikel.Verkoopprijs, true) : default) : default;
        }
        
        /// <summary>
        /// Passing null clears the stored price on the current article. The write is skipped
        /// entirely when there is no view model or article.
        /// </summary>
        private static void SetVerkoopprijs(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a, decimal? b) {
            if (a != null) {
                if (a.CurrentArtikel != null) {
                    a.CurrentArtikel.Verkoopprijs = b;
                }
            }
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetVerkoopprijsSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.Artikel GetVerkoopprijsArtikel(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a.CurrentArtikel;
        }
        
        /// <summary>
        /// Reads ShowPrice from the view model; there is no setter, so this value only flows from
        /// the view model to the view.
        /// </summary>
        private static (bool, bool) GetShowPrice(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            return (c != null) ? (c.ShowPrice, true) : default;
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetShowPriceSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        /// <summary>
        /// Reads the same Verkoopprijs property as GetVerkoopprijs, so the editable and the
        /// displayed price always show one value.
        /// </summary>
        private static (decimal?, bool) GetEditableVerkoopprijs(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a != null ? ((a.CurrentArtikel != null) ? (a.CurrentArtikel.Verkoopprijs, true) : default) : default;
        }
        
        /// <summary>
        /// Writes the same property as SetVerkoopprijs, so an edit entered here is what
        /// GetVerkoopprijs returns next.
        /// </summary>
        private static void SetEditableVerkoopprijs(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a, decimal? b) {
            if (a != null) {
                if (a.CurrentArtikel != null) {
                    a.CurrentArtikel.Verkoopprijs = b;
                }
            }
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetEditableVerkoopprijsSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.Artikel GetEditableVerkoopprijsArtikel(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a.CurrentArtikel;
        }
        
        /// <summary>
        /// Both a getter and a setter exist for AllowPriceEdit, so this flag can be changed from
        /// the view as well as from the view model.
        /// </summary>
        private static (bool, bool) GetAllowPriceEdit(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            return (c != null) ? (c.AllowPriceEdit, true) : default;
        }
        
        /// <summary>
        /// Writes AllowPriceEdit only when the view model is present; a null view model makes the
        /// call a no-op.
        /// </summary>
        private static void SetAllowPriceEdit(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a, bool b) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            if (c != null) {
                c.AllowPriceEdit = b;
            }
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetAllowPriceEditSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        /// <summary>
        /// Reads DoNotShowPriceAgreement; a null view model gives (false, false).
        /// </summary>
        private static (bool, bool) GetDoNotShowPriceAgreement(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            return (c != null) ? (c.DoNotShowPriceAgreement, true) : default;
        }
        
        /// <summary>
        /// Lets the view write DoNotShowPriceAgreement back, guarded only by the view model null
        /// check.
        /// </summary>
        private static void SetDoNotShowPriceAgreement(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a, bool b) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            if (c != null) {
                c.DoNotShowPriceAgreement = b;
            }
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetDoNotShowPriceAgreementSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        /// <summary>
        /// Returns the command object as stored on the view model. There is no setter, so the
        /// command can only be replaced from the view model side.
        /// </summary>
        private static (ICommand, bool) GetPriceAgreementCommand(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            return (c != null) ? (c.PriceAgreementCommand, true) : default;
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetPriceAgreementCommandSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        /// <summary>
        /// Reads ShowPriceAgreement directly from the view model, with no article step on the path.
        /// </summary>
        private static (bool, bool) GetShowPriceAgreement(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            return (c != null) ? (c.ShowPriceAgreement, true) : default;
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetShowPriceAgreementSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        /// <summary>
        /// Reads the price agreement text held on the view model itself rather than on the current
        /// article.
        /// </summary>
        private static (string, bool) GetPriceAgreement(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            return (c != null) ? (c.PriceAgreement, true) : default;
        }
        
        /// <summary>
        /// Stores the agreement text on the view model when it exists; otherwise the value is
        /// dropped.
        /// </summary>
        private static void SetPriceAgreement(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a, string b) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            if (c != null) {
                c.PriceAgreement = b;
            }
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetPriceAgreementSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        /// <summary>
        /// Reads the same ShowPriceAgreement flag as GetShowPriceAgreement, so both bound elements
        /// become visible or hidden together. It is read only, because no setter exists for this
        /// pair.
        /// </summary>
        private static (bool, bool) GetShowPriceAgreementText(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            return (c != null) ? (c.ShowPriceAgreement, true) : default;
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetShowPriceAgreementTextSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        /// <summary>
        /// Reads the loading flag that tracks the price agreement request; (false, false) means
        /// there was no view model to ask.
        /// </summary>
        private static (bool, bool) GetIsLoadingPriceAgreement(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            return (c != null) ? (c.IsLoadingPriceAgreement, true) : default;
        }
        
        /// <summary>
        /// Setting the loading flag from the view writes straight into the view model, which all
        /// readers of IsLoadingPriceAgreement then see.
        /// </summary>
        private static void SetIsLoadingPriceAgreement(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a, bool b) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            if (c != null) {
                c.IsLoadingPriceAgreement = b;
            }
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetIsLoadingPriceAgreementSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        /// <summary>
        /// Reads ShowDiscount; the same property also backs the ShowDiscountInput accessors further
        /// down.
        /// </summary>
        private static (bool, bool) GetShowDiscount(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            return (c != null) ? (c.ShowDiscount, true) : default;
        }
        
        /// <summary>
        /// Writes ShowDiscount, which also changes what GetShowDiscountInput returns.
        /// </summary>
        private static void SetShowDiscount(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a, bool b) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            if (c != null) {
                c.ShowDiscount = b;
            }
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetShowDiscountSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        /// <summary>
        /// Aantal is a non-nullable decimal, so the default result is (0, false). An article whose
        /// quantity really is 0 gives (0, true), and only the flag separates the two cases.
        /// </summary>
        private static (decimal, bool) GetAantal(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a != null ? ((a.CurrentArtikel != null) ? (a.CurrentArtikel.Aantal, true) : default) : default;
        }
        
        /// <summary>
        /// Writes the quantity only when both links exist; with no current article the entered
        /// amount is not kept anywhere.
        /// </summary>
        private static void SetAantal(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a, decimal b) {
            if (a != null) {
                if (a.CurrentArtikel != null) {
                    a.CurrentArtikel.Aantal = b;
                }
            }
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetAantalSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.Artikel GetAantalArtikel(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a.CurrentArtikel;
        }
        
        /// <summary>
        /// Korting is nullable, like the price, so (null, true) means the article has no discount
        /// set, and (null, false) means there is no article.
        /// </summary>
        private static (decimal?, bool) GetKorting(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a != null ? ((a.CurrentArtikel != null) ? (a.CurrentArtikel.Korting, true) : default) : default;
        }
        
        /// <summary>
        /// A null value clears the discount on the current article, under the usual two null
        /// guards.
        /// </summary>
        private static void SetKorting(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a, decimal? b) {
            if (a != null) {
                if (a.CurrentArtikel != null) {
                    a.CurrentArtikel.Korting = b;
                }
            }
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetKortingSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.Artikel GetKortingArtikel(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a.CurrentArtikel;
        }
        
        /// <summary>
        /// Reads ShowDiscount, the same property as GetShowDiscount, so the discount input and the
        /// discount label share one visibility flag.
        /// </summary>
        private static (bool, bool) GetShowDiscountInput(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            return (c != null) ? (c.ShowDiscount, true) : default;
        }
        
        /// <summary>
        /// Writes ShowDiscount as well. Toggling the input's flag therefore also changes what
        /// GetShowDiscount reports.
        /// </summary>
        private static void SetShowDiscountInput(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a, bool b) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            if (c != null) {
                c.ShowDiscount = b;
            }
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetShowDiscountInputSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        /// <summary>
        /// Reads ShowVervolgActieInCart directly from the view model; it is shared with the picker
        /// accessors below.
        /// </summary>
        private static (bool, bool) GetShowVervolgActieInCart(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            return (c != null) ? (c.ShowVervolgActieInCart, true) : default;
        }
        
        /// <summary>
        /// Writes the flag that both this group and the ShowVervolgActiePicker group read.
        /// </summary>
        private static void SetShowVervolgActieInCart(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a, bool b) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            if (c != null) {
                c.ShowVervolgActieInCart = b;
            }
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetShowVervolgActieInCartSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        /// <summary>
        /// The selected item is a KeyValuePair struct, so a null view model yields a default pair
        /// with a null key and a null value, together with false.
        /// </summary>
        private static (KeyValuePair<int?, string>, bool) GetSelectedVervolgActie(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            return (c != null) ? (c.SelectedVervolgActie, true) : default;
        }
        
        /// <summary>
        /// Replaces the whole selected pair on the view model when it exists.
        /// </summary>
        private static void SetSelectedVervolgActie(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a, KeyValuePair<int?, string> b) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            if (c != null) {
                c.SelectedVervolgActie = b;
            }
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetSelectedVervolgActieSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        /// <summary>
        /// Returns the collection reference held by the view model, so items added to it later are
        /// visible through the same object.
        /// </summary>
        private static (ObservableCollection<object>, bool) GetVervolgAktieList(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            return (c != null) ? (c.VervolgAktieList, true) : default;
        }
        
        /// <summary>
        /// Replaces the view model's list with the given collection instead of changing its
        /// contents; a null view model makes this a no-op.
        /// </summary>
        private static void SetVervolgAktieList(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a, ObservableCollection<object> b) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            if (c != null) {
                c.VervolgAktieList = b;
            }
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetVervolgAktieListSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        /// <summary>
        /// Reads ShowVervolgActieInCart, the same flag as GetShowVervolgActieInCart, so the picker
        /// and the in-cart element appear together.
        /// </summary>
        private static (bool, bool) GetShowVervolgActiePicker(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            return (c != null) ? (c.ShowVervolgActieInCart, true) : default;
        }
        
        /// <summary>
        /// Writes the shared ShowVervolgActieInCart flag, affecting both accessor groups.
        /// </summary>
        private static void SetShowVervolgActiePicker(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a, bool b) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            if (c != null) {
                c.ShowVervolgActieInCart = b;
            }
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetShowVervolgActiePickerSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        /// <summary>
        /// Returns the delete command typed as Command. A null view model gives (null, false).
        /// </summary>
        private static (Xamarin.Forms.Command, bool) GetDeleteCommand(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            return (c != null) ? (c.DeleteCommand, true) : default;
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetDeleteCommandSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        /// <summary>
        /// Reads IsNew. The Delete, Cancel and Add groups all read this same property.
        /// </summary>
        private static (bool, bool) GetIsNewForDelete(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            return (c != null) ? (c.IsNew, true) : default;
        }
        
        /// <summary>
        /// Writes IsNew, which also changes what GetIsNewForCancel and GetIsNewForAdd return.
        /// </summary>
        private static void SetIsNewForDelete(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a, bool b) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            if (c != null) {
                c.IsNew = b;
            }
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetIsNewForDeleteSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        /// <summary>
        /// Returns the cancel command from the view model; there is no setter for it.
        /// </summary>
        private static (Xamarin.Forms.Command, bool) GetCancelCommand(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            return (c != null) ? (c.CancelCommand, true) : default;
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetCancelCommandSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        /// <summary>
        /// Reads the same IsNew flag as the delete and add accessors.
        /// </summary>
        private static (bool, bool) GetIsNewForCancel(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            return (c != null) ? (c.IsNew, true) : default;
        }
        
        /// <summary>
        /// Writing IsNew here changes it for every element bound through the other IsNew accessors
        /// as well.
        /// </summary>
        private static void SetIsNewForCancel(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a, bool b) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            if (c != null) {
                c.IsNew = b;
            }
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetIsNewForCancelSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        /// <summary>
        /// Returns the add command from the view model. Like the other commands, it is read only
        /// from the view's side.
        /// </summary>
        private static (Xamarin.Forms.Command, bool) GetAddCommand(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            return (c != null) ? (c.AddCommand, true) : default;
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetAddCommandSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
        
        /// <summary>
        /// Reads IsNew, the third accessor group built on that property.
        /// </summary>
        private static (bool, bool) GetIsNewForAdd(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            return (c != null) ? (c.IsNew, true) : default;
        }
        
        /// <summary>
        /// Sets IsNew on the view model when it exists; all three IsNew getters then return the new
        /// value.
        /// </summary>
        private static void SetIsNewForAdd(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a, bool b) {
            EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel c = a;
            if (c != null) {
                c.IsNew = b;
            }
        }
        
        private static EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel GetIsNewForAddSource(EvbeVo.v2.Client.ViewModels.Article.ArtikelViewModel a) {
            return a;
        }
    }
}
