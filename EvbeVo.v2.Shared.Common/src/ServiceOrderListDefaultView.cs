using System;
using System.ComponentModel.DataAnnotations;

namespace EvbeVo.v2.Shared.Common
{
    /// <summary>
    /// Enum met alle service order default views
    /// </summary>
    public enum ServiceOrderListDefaultView
    {
        /// <summary>
        /// These members have no explicit numbers, so they are 0 to 3 in this order. Inserting or
        /// reordering members changes the number of every member after it.
        /// </summary>
        MainView,
        Addresses,
        Planlist,
        SignedOff
    }
}
