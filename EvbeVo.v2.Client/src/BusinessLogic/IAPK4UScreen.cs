/*
 * Combines disposal, pre- and post-activation, activation, async closing and logging into one
 * screen contract, and adds session, state-manager, sync and title members.
 */
using System;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using Caliburn.Micro;
using Splat;

namespace EvbeVo.v2.Client.BusinessLogic
{
    public interface IAPK4UScreen : IDisposable, IPreActivate, IPostActivate, IActivate, IClosable, IEnableLogger
    {
        Guid? CurrentServiceOrderSession { get; set; }
        IStateManager StateManager { get; set; }
        bool AllowSyncForce { get; }
        DateTimeOffset? LastSyncDate { get; }
        string Title { get; }
    }
}
