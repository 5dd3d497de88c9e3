using System.ComponentModel;
using EvbeVo.v2.Client.Domain.Entities;
using SkiaSharp;

namespace EvbeVo.v2.Client.Controls.LayoutAnnotation
{
    /// <summary>
    /// One icon of the annotation palette, and the icon drawn for a placed annotation.
    /// </summary>
    public class AnnotationIconViewModel : INotifyPropertyChanged
    {
        private bool mIsSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public AnnotationIcons AnnotationIcon { get; set; }

        /// <summary>
        /// The icon's area around the annotation point, in image units; set by CalculateBounds.
        /// </summary>
        public SKRect Bounds { get; private set; }

        public bool IsSelected
        {
            get => mIsSelected;
            set
            {
                if (mIsSelected == value)
                    return;
                mIsSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        /// <summary>
        /// The icon is drawn centred on the annotation point with its own width and height.
        /// </summary>
        public void CalculateBounds()
        {
            var width = AnnotationIcon?.Width ?? 0;
            var height = AnnotationIcon?.Height ?? 0;
            Bounds = SKRect.Create(-width / 2f, -height / 2f, width, height);
        }
    }
}
