using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("EvbeVo.Client.Extensions.UnitTest")]

#if ANDROIDAPP
[assembly: Xamarin.Forms.Internals.Preserve(AllMembers = true)]
#endif
