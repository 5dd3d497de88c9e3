/*
 * Kinds of object an activity can relate to. This is not a flags enum, and its first six values
 * equal those of the same names in ActivityType.
 */
namespace EvbeVo.v2.Client.Domain.Services.Helpers.ActivityTracking
{
	public enum RelatedObjectType
	{
		None = 0,
		Relatie = 512,
		ServiceOrder = 1024,
		KeuringsObject = 2048,
		KeuringsResultaat = 4096,
		Afspraak = 8192,
		Contactpersoon = 16384,
		KenmerkCategorie = 32768,
		KenmerkSoort = 65536,
		KenmerkMerk = 131072,
		KenmerkType = 262144,
	}
}
