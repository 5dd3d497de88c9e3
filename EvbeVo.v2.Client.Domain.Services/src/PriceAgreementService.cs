/*
 * Asks the mobile service API for prices based on a relation's price agreements by posting article
 * numbers with amounts, and returns the API's list of count models.
 */
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Interfaces.MobileService;
using EvbeVo.v2.Shared.Common.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace EvbeVo.v2.Client.Domain.Services
{
    public class PriceAgreementService : IPriceAgreementService
    {
        private readonly IPdaMobileServiceClient mMobileServiceClient;
        public PriceAgreementService(IPdaMobileServiceClient mobileServiceClient)
        {
            mMobileServiceClient = mobileServiceClient;
        }

        public Task<List<GenericCountModel>> GetPriceAgreementsFromApi(
            List<GenericCountModel> articleNumbersWithAmounts, Guid relationId)
        {
            // The relation id goes in the query string and the list is the POST body, and the
            // client's task is returned directly rather than awaited here.
            return mMobileServiceClient.PostApiAsync<List<GenericCountModel>>($"Prijsafspraak/GetPricesBasedOnAgreement?relationId={relationId}", articleNumbersWithAmounts);
        }

        public Task<List<GenericCountModel>> GetPriceAgreementsFromApi(GenericCountModel articleNumbersWithAmount, Guid relationId)
        {
            // Wraps the single item in a one-element list, so both overloads share one request
            // path.
            return GetPriceAgreementsFromApi(new List<GenericCountModel> { articleNumbersWithAmount }, relationId);
        }
    }
}
