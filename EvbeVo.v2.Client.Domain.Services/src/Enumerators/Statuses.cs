namespace EvbeVo.v2.Client.Domain.Services.Enumerators
{
    using static EvbeVo.v2.Shared.Common.Constantes;

    /// <summary>
    /// KeuringsResultaat.StatusId of a result still being worked on and of a finished one.
    /// </summary>
    public enum Statuses
    {
        Current = (int)KeuringsStatus.Begonnen,
        Done = (int)KeuringsStatus.Voltooid
    }
}
