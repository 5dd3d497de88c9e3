/*
 * Declares a contract for fetching price agreements for a relation, without the generic data
 * service base. One overload takes a list of GenericCountModel entries and the other a single one,
 * and both return a list.
 */
using EvbeVo.v2.Shared.Common.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services.Interfaces
{
    public interface IPriceAgreementService
    {
        Task<List<GenericCountModel>> GetPriceAgreementsFromApi(List<GenericCountModel> articleNumbersWithAmounts, Guid relationId);
        Task<List<GenericCountModel>> GetPriceAgreementsFromApi(GenericCountModel articleNumbersWithAmount, Guid relationId);
    }
}
