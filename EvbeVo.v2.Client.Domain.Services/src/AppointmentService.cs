/*
 * Manages appointments (Afspraak) on top of a generic data service, with a second generic service
 * for the per-date records (AfspraakDatum) of repeating appointments. Creating an appointment
 * flags it for mobile creation and then hands it to the base create. Reading loads every
 * appointment with its related data inside the mobile client's collision lock, then adds a derived
 * copy for each stored date. Generating a repeat series computes the dates in memory first and
 * only then saves them one by one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Interfaces.MobileService;
using EvbeVo.v2.Shared.Common.Models;
using Microsoft.EntityFrameworkCore;

namespace EvbeVo.v2.Client.Domain.Services
{
    public class AppointmentService : GenericDataService<Afspraak>, IAppointmentService
    {
        /// <summary>
        /// Saves the AfspraakDatum records produced by CreateRepeatingAppointment.
        /// </summary>
        private readonly IGenericDataService<AfspraakDatum> mAfspraakDatumService;
        /// <summary>
        /// Held here for its CollisionLock, which guards the database read in GetAllInstances.
        /// </summary>
        private readonly IPdaMobileServiceClient mMobileServiceClient;

        public AppointmentService(
            IPdaMobileServiceClient mobileServiceClient,
            IActivityTracker activityTracker,
            IGenericDataService<AfspraakDatum> afspraakDatumService)
            : base(mobileServiceClient, activityTracker)
        {
            mAfspraakDatumService =
                afspraakDatumService ??
                throw new ArgumentNullException(nameof(afspraakDatumService));

            mMobileServiceClient = mobileServiceClient ?? throw new ArgumentNullException(nameof(mobileServiceClient));
        }

        public override Task CreateAsync(Afspraak entity)
        {
            // The flag is set on the caller's object before delegating, so the base create stores
            // it with the entity.
            entity.CreateOnMobile = true;

            return base.CreateAsync(entity);
        }

        /// <summary>
        /// Returns all appointments, expanded with an instance for each related AfspraakDatum record,
        /// so repeating appointments show up on each of their dates.
        /// </summary>
        public async Task<List<Afspraak>> GetAllInstances()
        {
            // The context is created and disposed inside the locked delegate, so the query and the
            // context's lifetime both end before the lock is released.
            List<Afspraak> loadedAppointments = await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (PdaContext context = new PdaContext(false))
                {
                    // The Includes load the navigation objects that
                    // CreateInstanceForAppointmentDate later hands to each derived instance.
                    return await context.Afspraak
                        .Include(a => a.Activity)
                        .Include(a => a.State)
                        .Include(a => a.ServiceOrder)
                        .Include(a => a.ServiceOrder.TicketType)
                        .Include(a => a.ServiceOrder.Relatie)
                        .Include(a => a.Relatie)
                        .Include(a => a.AppointmentDates)
                        .ToListAsync();
                }
            });

            List<Afspraak> expandedList = new List<Afspraak>();

            // Each original appointment comes first, followed by one instance per date. For
            // example, two appointments where the first has three dates give five items: A, A1,
            // A2, A3, B.
            foreach (var appointment in loadedAppointments)
            {
                expandedList.Add(appointment);

                // Appointments whose AppointmentDates collection is null contribute only
                // themselves.
                if (appointment.AppointmentDates != null)
                {
                    foreach (AfspraakDatum date in appointment.AppointmentDates)
                    {
                        expandedList.Add(CreateInstanceForAppointmentDate(appointment, date));
                    }
                }
            }

            return expandedList;
        }

        /// <summary>
        /// This method creates an instance of Afspraak based on an original appointment and one of the related AfspraakDatum records
        /// </summary>
        /// <param name="originalAppointment">The original Afspraak</param>
        /// <param name="appointmentDate">One of the related AfspraakDatum records</param>
        private Afspraak CreateInstanceForAppointmentDate(Afspraak originalAppointment, AfspraakDatum appointmentDate)
        {
            // Times come from the date record and everything else from the original. Relatie,
            // ServiceOrder, Activity and State are the same object references, not copies.
            // AppointmentDates and CreateOnMobile are not carried over, and
            // AppointmentDateInstance marks the result as derived.
            return new Afspraak
            {
                AfspraakId = appointmentDate.AfspraakId,
                RelatieId = originalAppointment.RelatieId,
                Relatie = originalAppointment.Relatie,
                ActiviteitId = originalAppointment.ActiviteitId,
                MedewerkerId = originalAppointment.MedewerkerId,
                VoertuigId = originalAppointment.VoertuigId,
                StatusId = originalAppointment.StatusId,
                ServiceOrderId = originalAppointment.ServiceOrderId,
                DatumVan = appointmentDate.DatumVan,
                DatumTot = appointmentDate.DatumTot,
                GeheleDag = originalAppointment.GeheleDag,
                Opmerking = originalAppointment.Opmerking,
                AfdelingId = originalAppointment.AfdelingId,
                CreateOnDesktop = originalAppointment.CreateOnDesktop,
                ServiceOrder = originalAppointment.ServiceOrder,
                Activity = originalAppointment.Activity,
                State = originalAppointment.State,
                AppointmentDateInstance = true
            };
        }

        public async Task CreateRepeatingAppointment(Afspraak appointment, int aantalKeren, string dagenVanDeWeek,
            bool OmdeWeek, DateTime EindDatum, DateTime StartDatum)
        {
            // Without an appointment or both start and end times, nothing is created and no error
            // is raised.
            if (appointment == null || !appointment.DatumVan.HasValue || !appointment.DatumTot.HasValue)
                return;

            DateTime StartDateTime = appointment.DatumVan.Value;
            DateTime EindDateTime = appointment.DatumTot.Value;

            List<AfspraakDatum> afspraakDatums = new List<AfspraakDatum>();

            if (OmdeWeek == true)
            {
                AfspraakDatum afspraakdatum;

                // Every-other-week mode: the first generated date is 14 days after DatumVan, and
                // the original date itself is never stored as an AfspraakDatum. With DatumVan on
                // day 1 and EindDatum on day 29, records fall on day 15 and day 29; day 43 breaks
                // the loop.
                while (StartDateTime.Date <= EindDatum.Date)
                {
                    StartDateTime = StartDateTime.AddDays(14);
                    EindDateTime = EindDateTime.AddDays(14);

                    // This check stops a date past EindDatum from being added after the 14-day
                    // step. Comparing only the Date parts means the time of day never excludes a
                    // date on the end day.
                    if (StartDateTime.Date > EindDatum.Date)
                        break;

                    // The same Guid fills both the string Id and the typed AfspraakDatumId.
                    Guid afspraakDatumId = Guid.NewGuid();
                    afspraakdatum = new AfspraakDatum
                    {
                        Id = afspraakDatumId.ToString(),
                        AfspraakDatumId = afspraakDatumId,
                        DatumVan = StartDateTime,
                        DatumTot = EindDateTime,
                        AfspraakId = appointment.AfspraakId
                    };

                    afspraakDatums.Add(afspraakdatum);
                }
            }
            else
            {
                // gekozen dagen
                for (int i = 1; i <= aantalKeren; i++)
                {
                    // Chosen-days mode scans one calendar day at a time, i days after DatumVan.
                    // aantalKeren is therefore the number of days examined, not the number of
                    // occurrences; for example, 14 scans two weeks ahead.
                    StartDateTime = appointment.DatumVan.Value.AddDays(i);

                    if (StartDateTime.Date > EindDatum.Date)
                        break;

                    for (int j = 0; j < dagenVanDeWeek.Length; j++)
                    {
                        if (dagenVanDeWeek.Substring(j, 1) != "1") continue;
                        // A '1' at position j selects weekday (j+1)%7, where Sunday is 0. Position
                        // 0 is Monday and position 6 is Sunday, so "1010000" picks Mondays and
                        // Wednesdays.
                        if ((j + 1) % 7 != (int)StartDateTime.DayOfWeek) continue;

                        AfspraakDatum afspraakdatum;

                        Guid afspraakDatumId = Guid.NewGuid();
                        afspraakdatum = new AfspraakDatum
                        {
                            Id = afspraakDatumId.ToString(),
                            AfspraakDatumId = afspraakDatumId,
                            DatumVan = appointment.DatumVan.Value.AddDays(i),
                            DatumTot = appointment.DatumTot.Value.AddDays(i),
                            AfspraakId = appointment.AfspraakId
                        };

                        afspraakDatums.Add(afspraakdatum);
                    }
                }
            }

            // Maak afspraakdatums aan
            foreach (AfspraakDatum afspraakDatum in afspraakDatums)
            {
                // Records are saved one at a time. If a save throws, the earlier records remain
                // stored and the later ones are never created.
                await mAfspraakDatumService.CreateAsync(afspraakDatum);
            }
        }
    }
}
