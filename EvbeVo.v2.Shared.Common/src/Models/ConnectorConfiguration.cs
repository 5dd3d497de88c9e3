/*
 * Groups the four connector commands. The legacy deserializer leaves any command the config lacks
 * as null.
 */
namespace EvbeVo.v2.Shared.Common.Models
{
    public class ConnectorConfiguration
    {
        public ConnectorCommand ServiceOrderToPdf { get; set; }

        public ConnectorCommand LoopLijstToPdf { get; set; }

        public ConnectorCommand PrintLabelServicebon { get; set; }

        public ConnectorCommand CreateServiceOrder { get; set; }
    }
}
