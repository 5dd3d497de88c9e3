namespace EvbeVo.v2.Shared.Common.Models
{
    /// <summary>
    /// Markeert een entiteit waarvan de sleutel in EFId staat.
    /// </summary>
    public interface ICustomIdPdaEntity
    {
    }
}
