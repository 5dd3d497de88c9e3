namespace EvbeVo.v2.Client.Domain.Services.Enumerators
{
    using static EvbeVo.v2.Shared.Common.Constantes;

    /// <summary>
    /// Keuzelijst.GroepId of the choice lists the services look up.
    /// </summary>
    public enum Lists : short
    {
        Type_klanten = (short)KeuzeLijstGroep.TypeKlant,
        ProductCodes = (short)KeuzeLijstGroep.ProductLine
    }
}
