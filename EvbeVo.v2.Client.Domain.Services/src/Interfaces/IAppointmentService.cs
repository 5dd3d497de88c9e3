/*
 * Appointment (Afspraak) data service. It adds a call returning all instances and one building a
 * repeating series from a template, a count, a weekday string, an every-other-week flag and a date
 * range.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services.Interfaces
{
    using EvbeVo.v2.Client.Domain.Entities;
    #region Generic services
    public interface IAppointmentService : IGenericDataService<Afspraak>
    {
        #region Task<void>
        Task<List<Afspraak>> GetAllInstances();
        
        Task CreateRepeatingAppointment(Afspraak afsprk, int aantalKeren, string dagenVanDeWeek,bool OmdeWeek, DateTime EindDatum, DateTime StartDatum);
        #endregion
    }
    #endregion
}
