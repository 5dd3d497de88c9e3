namespace EvbeVo.v2.Client.ViewModels.ServiceOrder
{
    /// <summary>
    /// One additional action of an inspected object, with the object's category, kind, brand and
    /// type, before the count groups them.
    /// </summary>
    public class AdditionalActionDetailsObject
    {
        public string Category { get; set; }
        public string Kind { get; set; }
        public string Type { get; set; }
        public string Brand { get; set; }
        public int ExecutionYear { get; set; }
        public string AdditionalActionDescription { get; set; }
    }
}
