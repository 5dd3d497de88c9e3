using EvbeVo.v2.Client.Domain.Entities;

namespace EvbeVo.v2.Client.Controls.LayoutAnnotation
{
    /// <summary>
    /// One annotation placed on the floor plan, with its icon and the status colour of its object
    /// (a hex string).
    /// </summary>
    public class AnnotationViewModel
    {
        public Annotations Annotation { get; set; }

        public string StatusColor { get; set; }

        public AnnotationIconViewModel AnnotationIconViewModel { get; set; }
    }
}
