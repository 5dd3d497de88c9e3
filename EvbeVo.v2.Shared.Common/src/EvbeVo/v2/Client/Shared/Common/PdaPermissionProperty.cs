namespace EvbeVo.v2.Client.Shared.Common
{
    /// <summary>
    /// Herbruikbaar model voor het tonen en wijzigen van PDA-rechten.
    /// </summary>
    public class PdaPermissionProperty
    {
        /// <summary>
        /// ID van de PDAOptie.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Naam van de PDAOptie.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Toestemmingswaarde van de PDAOptie.
        /// </summary>
        public bool Value { get; set; }
    }
}
