/*
 * A list-row view model that wraps either an appointment (Afspraak) or a service order and exposes
 * display text, colors, a date sort bucket and a row key for a bound list. Each constructor copies
 * the related Relatie, type, status, activity and appointment from its source entity through the
 * property setters. Each setter raises change notifications for the computed properties that read
 * its field, so bound views refresh. UpdateServiceOrder repeats that copying for a newer service
 * order. SortOrder is computed from the appointment date and in turn drives both plan-date colors.
 */
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq.Expressions;
using System.Windows.Input;
using Xamarin.Essentials;

namespace EvbeVo.v2.Client.ViewModels.ServiceOrder
{
    public class ServiceOrderListItemViewModel : Caliburn.Micro.PropertyChangedBase
    {
        private string mKey;
        private Afspraak mAfspraak;
        private StamtabelKeuringsObjectKenmerk mType;
        private AfspraakStatus mAppointmentState;
        private AfspraakActiviteit mAppointmentActivity;
        private Domain.Entities.ServiceOrder mServiceOrder;
        private Relatie mRelatie;
        /// <summary>
        /// Backs AantalEenheden; the count comes in from the constructor caller and is not derived
        /// from the entities.
        /// </summary>
        private int _inspectionObjectCount;
        private IAPKLogger mLogger;
        public IAPKLogger Logger
        {
            get
            {
                return mLogger;
            }
            set
            {
                // Assigning the same logger again raises no notification.
                if (object.Equals((object)this.mLogger, (object)value))
                    return;
                this.mLogger = value;
                this.OnPropertyChanged(nameof(Logger));
            }
        }

        private IAPKUserDialogs mUserDialogs;
        public IAPKUserDialogs UserDialogs
        {
            get
            {
                return mUserDialogs;
            }
            set
            {
                if (object.Equals((object)this.mUserDialogs, (object)value))
                    return;
                this.mUserDialogs = value;
                this.OnPropertyChanged(nameof(UserDialogs));
            }
        }

        public ICommand ShowSecondMechanicInfoCommand { get; }
        private bool mShowSecondMechanicInfoButton;
        public bool ShowSecondMechanicInfoButton
        {
            get
            {
                return this.mShowSecondMechanicInfoButton;
            }
            set
            {
                if (this.mShowSecondMechanicInfoButton == value)
                    return;
                this.mShowSecondMechanicInfoButton = value;
                this.OnPropertyChanged(nameof(ShowSecondMechanicInfoButton));
            }
        }

        public ServiceOrderListItemViewModel(Afspraak appointment, int inspectionObjectCount)
        {
            // A null appointment is rejected before any field is set; a non-null one may still
            // have a null ServiceOrder, which turns this into an appointment-only row.
            this.Afspraak = appointment ?? throw new ArgumentException(nameof(appointment));
            this.ServiceOrder = appointment.ServiceOrder;
            this.Relatie = appointment.Relatie;
            // For an appointment-only row Type stays null, so ServiceOrderType returns null.
            this.Type = appointment.ServiceOrder?.TicketType;
            this.Status = appointment.State;
            this.Activiteit = appointment.Activity;
            this.AantalEenheden = inspectionObjectCount;
            // Runs last so it sees the ServiceOrder assigned above.
            this.CheckForSecondEngineer();
        }

        public ServiceOrderListItemViewModel(Domain.Entities.ServiceOrder serviceOrder, int inspectionObjectCount)
        {
            // Here Afspraak may be null, in which case Status and Activiteit are null and both
            // color columns fall back to 0.
            this.ServiceOrder = serviceOrder ?? throw new ArgumentException(nameof(serviceOrder));
            this.Relatie = serviceOrder.Relatie;
            this.Type = serviceOrder.TicketType;
            this.Status = serviceOrder.Afspraak?.State;
            this.Activiteit = serviceOrder.Afspraak?.Activity;
            this.Afspraak = serviceOrder.Afspraak;
            this.AantalEenheden = inspectionObjectCount;
            

            this.CheckForSecondEngineer();
        }

        /// <summary>
        /// Wraps the base class overload that takes event args, so the setters can notify by name.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        public Domain.Entities.ServiceOrder ServiceOrder
        {
            get
            {
                return mServiceOrder;
            }
            set
            {
                // No equality check, so every assignment notifies, even with the same object.
                mServiceOrder = value;
                OnPropertyChanged(nameof(Bellen));
                OnPropertyChanged(nameof(IsServiceOrderAfspraak));
                OnPropertyChanged(nameof(DescriptionColumn));
                OnPropertyChanged(nameof(Key));
                OnPropertyChanged(nameof(PlanDateTextColor));
                OnPropertyChanged(nameof(ExpectedTime));
                OnPropertyChanged(nameof(ServiceOrder));
                // ServiceOrder listeners get two notifications per set: one direct and one through
                // the Caliburn expression helper.
                NotifyOfPropertyChange(() => ServiceOrder);
            }
        }

        public Relatie Relatie
        {
            get
            {
                return mRelatie;
            }

            set
            {
                mRelatie = value;
                OnPropertyChanged(nameof(RelatieFullName));
                OnPropertyChanged(nameof(Relatie));
                NotifyOfPropertyChange(() => Relatie);
            }
        }

        public string RelatieFullName
        {
            get
            {
                // A row built from an appointment with no Relatie shows an empty name.
                if (mRelatie == null)
                    return "";
                // Naam and Naam2 are joined with one space; with Naam "A" and Naam2 null the
                // result is "A ".
                return mRelatie.Naam + " " + mRelatie.Naam2;
            }
        }

        public Afspraak Afspraak
        {
            get
            {
                return mAfspraak;
            }
            set
            {
                mAfspraak = value;
                OnPropertyChanged(nameof(DescriptionColumn));
                OnPropertyChanged(nameof(Key));
                OnPropertyChanged(nameof(SortOrder));
                OnPropertyChanged(nameof(PlanDateTextColor));
                OnPropertyChanged(nameof(PlanDateBackgroundColor));
                OnPropertyChanged(nameof(Afspraak));
                NotifyOfPropertyChange(() => Afspraak);
            }
        }

        public StamtabelKeuringsObjectKenmerk Type
        {
            get
            {
                return mType;
            }

            set
            {
                this.mType = value;
                OnPropertyChanged(nameof(ServiceOrderType));
                OnPropertyChanged(nameof(Type));
                NotifyOfPropertyChange(() => Type);
            }
        }

        public AfspraakActiviteit Activiteit
        {
            get
            {
                return mAppointmentActivity;
            }

            set
            {
                this.mAppointmentActivity = value;
                OnPropertyChanged(nameof(TypeColorColumn));
                OnPropertyChanged(nameof(DescriptionColumn));
                OnPropertyChanged(nameof(Activiteit));
                NotifyOfPropertyChange(() => Activiteit);
            }
        }

        public AfspraakStatus Status
        {
            get
            {
                return mAppointmentState;
            }

            set
            {
                this.mAppointmentState = value;
                OnPropertyChanged(nameof(StatusColorColumn));
                OnPropertyChanged(nameof(Status));
                NotifyOfPropertyChange(() => Status);
            }
        }



        public string ServiceOrderType
        {
            get
            {
                // The global language flag decides which description of the ticket type is shown.
                if (Globals.UseThirdLanguage)
                    return Type?.ThirdLanguageDescription;
                else
                    return Type?.Omschrijving;
            }
        }

        public int AantalEenheden
        {
            get
            {
                return _inspectionObjectCount;
            }
            set
            {
                if (this._inspectionObjectCount == value)
                    return;
                this._inspectionObjectCount = value;
                this.OnPropertyChanged(nameof(AantalEenheden));
            }
        }

        public string Bellen
        {
            get
            {
                string strMessage;

                // A missing ServiceOrder, a missing Relatie or a null AfspraakMaken counts as
                // "Nee".
                if (this.ServiceOrder?.Relatie?.AfspraakMaken ?? false)
                    strMessage = "Ja";
                else
                    strMessage = "Nee";

                return strMessage;
            }
        }

        public Color StatusColorColumn
        {
            get
            {
                // Status.Color is read as an ARGB value; with no Status it defaults to 0, a fully
                // transparent color.
                return Xamarin.Forms.Color.FromUint((uint)(Status?.Color).GetValueOrDefault());
            }
        }

        public Color TypeColorColumn
        {
            get
            {
                return Xamarin.Forms.Color.FromUint((uint)(Activiteit?.Color).GetValueOrDefault());
            }
        }

        public bool IsServiceOrderAfspraak
        {
            get
            {
                return (this.ServiceOrder != null);
            }
        }

        public string DescriptionColumn
        {
            get
            {
                // A service order with no Relatie still yields the separators, giving ", , ".
                if (this.IsServiceOrderAfspraak)
                    return this.ServiceOrder.Relatie?.Naam + ", " + this.ServiceOrder.Relatie?.Bezoekadres + ", " + this.ServiceOrder.Relatie?.Bezoekplaats;
                else
                    return Activiteit?.Omschrijving + ": " + Afspraak?.Opmerking;
            }
        }

        public string Key
        {
            get
            {
                // Computed on first read and cached, so later ServiceOrder or Afspraak changes
                // raise a Key notification but do not change the value. If both sources are null
                // the result is null and is recomputed on the next read.
                if (mKey == null)
                    mKey = this.ServiceOrder?.ServiceOrderId.ToString().ToUpper() ?? Afspraak?.AfspraakId.ToString()?.ToUpper();

                return mKey;
            }
            set
            {
                if (string.Equals(mKey, value, StringComparison.Ordinal))
                    return;

                mKey = value;
                OnPropertyChanged(nameof(Key));
            }
        }

        public int SortOrder
        {
            get
            {
                // Buckets the appointment date relative to today; with today the 10th: the 9th
                // gives 99, the 10th 0, the 11th 1, the 12th to 15th 5, the 16th onward 10. A null
                // Afspraak or DatumVan makes every lifted comparison false, so it falls through to
                // 0.
                if (Afspraak?.DatumVan?.Date < DateTime.Now.Date)
                    return 99;

                else if (Afspraak?.DatumVan?.Date == DateTime.Now.Date)
                    return 0;

                else if (Afspraak?.DatumVan?.Date == DateTime.Now.Date.AddDays(1))
                    return 1;

                else if (Afspraak?.DatumVan?.Date <= DateTime.Now.Date.AddDays(5))
                    return 5;

                else if (Afspraak?.DatumVan?.Date >= DateTime.Now.Date.AddDays(6))
                    return 10;

                return 0;
            }
        }

        /// <summary>
        /// Only ever sets the flag to true; a row without a second mechanic keeps the default
        /// false, and it is not re-run by UpdateServiceOrder.
        /// </summary>
        private void CheckForSecondEngineer()
        {
            if (ServiceOrder != null)
            {
                if (this.ServiceOrder.TweedeMonteurId != null)
                {
                    ShowSecondMechanicInfoButton = true;
                } 
            }
        }

        public Color PlanDateTextColor
        {
            get
            {
                // Past appointments (bucket 99) and service orders with a completed check get grey
                // text.
                if ((SortOrder == 99) || (this.mServiceOrder?.ControleVoltooid == true))
                    return Color.LightGray;

                return Color.Black;
            }
        }

        public Color PlanDateBackgroundColor
        {
            get
            {
                // Bucket 0 covers both today's appointments and rows without a date, so both get
                // the grey background.
                if (SortOrder == 0)
                    return Color.LightGray;

                return Color.Transparent;
            }
        }

        public string ExpectedTime
        {
            get
            {
                if (this.ServiceOrder?.TotaalNormtijd == null)
                    return "";

                return NormtijdToString(this.ServiceOrder.TotaalNormtijd.Value);
            }
        }

        private string NormtijdToString(decimal time)
        {
            // A total of zero shows nothing, like a missing total in ExpectedTime.
            if (time == 0)
                return "";

            double doubleTime = Convert.ToDouble(time);

            // Above 1440 minutes the day count is included: 1500 gives " 01.01:00". Exactly 1440
            // uses the shorter format and gives " 00:00", because hh shows only the hours within
            // the day. 90 gives " 01:30".
            if (time > 60 * 24)
                return " " + TimeSpan.FromMinutes(doubleTime).ToString("dd\\.hh\\:mm");

            return " " + TimeSpan.FromMinutes(doubleTime).ToString("hh\\:mm");
        }

        /// <summary>
        /// Relatie, AantalEenheden, the cached Key and ShowSecondMechanicInfoButton are not
        /// refreshed here. A null argument throws after ServiceOrder has already been set to null.
        /// </summary>
        public void UpdateServiceOrder(Domain.Entities.ServiceOrder serviceOrder)
        {
            this.ServiceOrder = serviceOrder;
            this.Type = serviceOrder.TicketType;
            this.Status = serviceOrder.Afspraak?.State;
            this.Activiteit = serviceOrder.Afspraak?.Activity;
            this.Afspraak = serviceOrder.Afspraak;
        }
    }
}
