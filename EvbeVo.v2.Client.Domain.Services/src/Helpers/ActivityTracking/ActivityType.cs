/*
 * Flag values that combine an operation bit (1 to 8) with an object bit (512 and up), for example
 * Create|Afspraak = 8193.
 */
using System;

namespace EvbeVo.v2.Client.Domain.Services.Helpers.ActivityTracking
{
	[Flags]
	public enum ActivityType
	{
		None = 0,
		Create = 1,
		Update = 2,
		Delete = 4,
		Use = 8,
		Relatie = 512,
		ServiceOrder = 1024,
		KeuringsObject = 2048,
		KeuringsResultaat = 4096,
		Afspraak = 8192,
		Contactpersoon = 16384,
		KeuringsObjectKenmerk = 32768,
		Task = 65536,
	}
}
