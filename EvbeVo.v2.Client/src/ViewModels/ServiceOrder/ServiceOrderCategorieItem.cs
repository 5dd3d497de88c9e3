namespace EvbeVo.v2.Client.ViewModels.ServiceOrder
{
    /// <summary>
    /// One planned object category of a service order with its inspection frequency, as shown on
    /// the order screen.
    /// </summary>
    public class ServiceOrderCategorieItem
    {
        public string CategorieNaam { get; set; }

        public string Frequentie { get; set; }
    }
}
