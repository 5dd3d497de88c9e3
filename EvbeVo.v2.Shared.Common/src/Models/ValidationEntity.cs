/*
 * Forwards every PropertyChanged raised on the entity to ValidationAction as
 * Execute(propertyName), doing nothing when no command is set. JsonIgnore keeps the command out of
 * the JSON.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.Windows.Input;

namespace EvbeVo.v2.Shared.Common.Models
{
    public class ValidationEntity : PdaEntity
    {
        [JsonIgnore]
        public ICommand ValidationAction;


        public ValidationEntity()
        {
            PropertyChanged += PropertyChangedEvent;
        }

        private void PropertyChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            ValidationAction?.Execute(e.PropertyName);
        }
    }
}
