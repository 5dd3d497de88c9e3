/*
 * Article data service over StamtabelArtikelen that links articles to service orders. It adds
 * articles to a sub-order shopping cart, turns an article into replaced-part records or parts
 * requests, and reads, creates, updates and deletes both kinds of record. Most methods take a
 * required service order id and engineer id alongside an optional warehouse id and inspection
 * result id. Amount defaults to 1 and discount to 0.
 */
using EvbeVo.v2.Client.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services.Interfaces
{
	public interface IArticleService : IGenericDataService<StamtabelArtikelen>
	{
		Task AddArticleToSubOrderShoppingCart(StamtabelArtikelen article, Guid serviceOrderId, Guid? warehouseId, Guid engineerId, Decimal amount = 1, Decimal discount = 0, Decimal? price = null, Guid? relationId = null);

		/// <summary>
		/// Unlike GetReplacedPartSubItems, this also accepts an optional price and follow-up action
		/// id.
		/// </summary>
		Task<List<KeuringsResultaatVervangenOnderdeel>> GetArticleAsReplacedParts(StamtabelArtikelen articleToAdd, Guid? warehouseId, Guid serviceOrderId, Guid? inspectionResultId, Guid engineerId, Decimal amount = 1, Decimal discount = 0, decimal? price = null, int? vervolgActieId = null);

		Task<List<KeuringsResultaatVervangenOnderdeel>> GetReplacedPartSubItems(StamtabelArtikelen articleToAdd, Guid? warehouseId, Guid serviceOrderId, Guid? inspectionResultId, Guid engineerId, Decimal amount = 1, Decimal discount = 0);

		Task<List<PartsRequest>> AddArticleToPartsRequest(StamtabelArtikelen articleToAdd, Guid engineerId,
			Guid? warehouseId, Guid serviceOrderId, Guid? inspectionResultId, Guid? relationId, Guid? inspectionObjectId,
			decimal amount = 1, decimal discount = 0); 

		Task<List<KeuringsResultaatVervangenOnderdeel>> GetReplacedPartsByInspectionIdOrServiceOrderId(Guid? inspectionResultId, Guid? serviceOrderId);

		/// <summary>
		/// Returns both kinds of record in one tuple: Item1 holds the replaced parts and Item2 the
		/// parts requests.
		/// </summary>
		Task<Tuple<List<KeuringsResultaatVervangenOnderdeel>, List<PartsRequest>>> GetPartsRequestForShoppingCartByInspectionIdOrServiceOrderId(Guid? inspectionResultId, Guid? serviceOrderId);

		Task<StamtabelArtikelPerSoortCategorie> GetCharacteristicsForArticleNumber(string articleNumber);

		Task CreatePartsRequest(PartsRequest newItem);

		Task CreateReplacedPart(KeuringsResultaatVervangenOnderdeel newItem);

		Task DeletePartsRequest(PartsRequest item);

		Task DeleteReplacedPart(KeuringsResultaatVervangenOnderdeel item);

		Task UpdatePartsRequest(PartsRequest item);

		Task UpdateReplacedPart(KeuringsResultaatVervangenOnderdeel item);

	}
}
