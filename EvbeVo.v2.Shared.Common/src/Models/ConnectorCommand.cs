/*
 * Holds a schedule id and an XML template. GetCommand fills the template's {0}, {1} placeholders
 * with the given parameters via string.Format.
 */
namespace EvbeVo.v2.Shared.Common.Models
{
    public class ConnectorCommand
    {
        public short? ScheduleId { get; set; }
        public string ConnectorXml { get; set; }

        public string GetCommand(params string[] parameters)
        {
            var result = string.Format(ConnectorXml, parameters);
            return result;
        }
    }
}
