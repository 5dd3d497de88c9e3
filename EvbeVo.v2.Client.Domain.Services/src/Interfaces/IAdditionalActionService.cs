/*
 * Declares operations for additional actions: listing them by inspection object id, and deleting
 * one given inspection results, service orders and the action id, with success reported as a bool.
 */
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Shared.Common.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services.Interfaces
{
	public interface IAdditionalActionService
	{
		Task<List<AdditionalAction>> GetList(Guid inspectionObjectId);

		Task<bool> DeleteLastAdditionalActionFromObject(List<KeuringsResultaat> inspectionResults, List<ServiceOrder> serviceOrders, Guid additionalActionId);
	}
}
