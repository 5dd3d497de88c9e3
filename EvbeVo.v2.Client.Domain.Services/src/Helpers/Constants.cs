namespace EvbeVo.v2.Client.Domain.Services.Helpers
{
    /// <summary>
    /// Fixed values the services write into synced rows.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// KeuringsObject.ReparatieStatusId. An inspection whose follow-up is repair, revision,
        /// replacement or maintenance sets 2; any other outcome sets 1 (KeuringsResultaatViewModel).
        /// </summary>
        public enum RepairState
        {
            ToBeInspected = 1,
            ActionNeeded = 2
        }
    }
}
