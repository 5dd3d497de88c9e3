/*
 * Plain record with an id, an Omschrijving text and a decimal Percentage; it raises no change
 * notification.
 */
namespace EvbeVo.v2.Client.Domain.Entities
{
	public class Btw
	{
		public long BtwId { get; set; }
		public string Omschrijving { get; set; }
		public decimal Percentage { get; set; }

	}
}
