/*
 * Holds app-wide session state: nullable IDs for the current and previous object, the result, the
 * relation and the orders, plus a start time, menu and screen flags, and a change event for the
 * menu flag.
 */
using System;
using System.Runtime.CompilerServices;

namespace EvbeVo.v2.Client.BusinessLogic.Interfaces
{
    public interface IStateManager
    {
        DateTimeOffset ApplicationStartDateTime { get; set; }
        Guid? CurrentKeuringsObject { get; set; }
        Guid? CurrentKeuringsResultaat { get; set; }
        Guid? CurrentRelatie { get; set; }
        Guid? PreviousKeuringsObject { get; set; }
        Guid? CurrentServiceOrder { get; set; }
        Guid? CurrentSubServiceOrder { get; set; }
        string DayCode { get; }
        bool IsMenuEnabled { get; set; }
        bool IsSmallScreen { get; set; }
        /// <summary>
        /// ConditionalWeakTable compares keys by reference, so a string key finds its entry only
        /// through the same string instance, and entries do not keep their keys alive.
        /// </summary>
        ConditionalWeakTable<string, object> VolatileStateData { get; set; }

        event EventHandler MenuEnabledChanged;

        void OnIsMenuEnabledChanged();
        void RemoveSession(Guid Key);
    }
}
