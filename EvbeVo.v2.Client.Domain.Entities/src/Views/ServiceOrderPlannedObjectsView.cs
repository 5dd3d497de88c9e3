/*
 * A plain row of settable values without change notification; of its two ids, only CategorieId may
 * be null.
 */
namespace EvbeVo.v2.Client.Domain.Entities.Views
{
public class ServiceOrderPlannedObjectsView
{
public System.Guid ServiceOrderId { get; set; }
public System.Guid? CategorieId { get; set; }
public string Soort { get; set; }
public string SoortDerdeTaal { get; set; }
public int AantalUitgevoerd { get; set; }
}
}
