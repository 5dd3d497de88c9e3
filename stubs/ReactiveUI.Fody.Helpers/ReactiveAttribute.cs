// Stand-in for ReactiveUI.Fody (not served by any registry here): the attribute that marks a
// property of a ReactiveObject for change notification. The weaver in stubs/ReactiveUI.Fody gives
// each marked auto-property's setter that notification at build time.
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
