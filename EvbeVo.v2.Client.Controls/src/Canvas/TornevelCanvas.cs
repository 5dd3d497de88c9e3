/*
 * Holds the canvas state as bindable properties that bindings set, and turns touches into
 * commands. OnTouch converts a view point into image units and hit-tests the annotation icons
 * first. Only when no icon is hit does it fall back to the annotate command. Execute guards both
 * command calls the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using EvbeVo.v2.Client.Controls.LayoutAnnotation;
using SkiaSharp;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Controls.Canvas
{
    /// <summary>
    /// The floor-plan canvas: the plan image (LayoutImage) at Zoom with the Annotations on it. A
    /// touch on an annotation's icon runs OnAnnotationSelectedCommand with the annotation id; a
    /// touch elsewhere, in AnnotationMode, runs OnAnnotateCommand with the image coordinate.
    /// Drawing is the platform renderer's part.
    /// </summary>
    public class TornevelCanvas : ContentView
    {
        /// <summary>
        /// Off by default, so a touch that misses every icon does nothing until annotating is
        /// switched on.
        /// </summary>
        public static readonly BindableProperty AnnotationModeProperty = BindableProperty.Create(nameof(AnnotationMode), typeof(bool),
            typeof(TornevelCanvas), false);

        public static readonly BindableProperty LayoutImageProperty = BindableProperty.Create(nameof(LayoutImage), typeof(SKBitmap),
            typeof(TornevelCanvas), null);

        public static readonly BindableProperty IsSingleAnnotationModeProperty = BindableProperty.Create(nameof(IsSingleAnnotationMode), typeof(bool),
            typeof(TornevelCanvas), true);

        public static readonly BindableProperty AnnotationsProperty = BindableProperty.Create(nameof(Annotations), typeof(IEnumerable<AnnotationViewModel>),
            typeof(TornevelCanvas), null);

        public static readonly BindableProperty OnAnnotateCommandProperty = BindableProperty.Create(nameof(OnAnnotateCommand), typeof(ICommand),
            typeof(TornevelCanvas), null);

        public static readonly BindableProperty OnAnnotationSelectedCommandProperty = BindableProperty.Create(nameof(OnAnnotationSelectedCommand), typeof(ICommand),
            typeof(TornevelCanvas), null);

        /// <summary>
        /// At the default of 1, view units and image units are the same.
        /// </summary>
        public static readonly BindableProperty ZoomProperty = BindableProperty.Create(nameof(Zoom), typeof(float),
            typeof(TornevelCanvas), 1.0f);

        public bool AnnotationMode
        {
            get { return (bool)GetValue(AnnotationModeProperty); }
            set { SetValue(AnnotationModeProperty, value); }
        }

        public SKBitmap LayoutImage
        {
            get { return (SKBitmap)GetValue(LayoutImageProperty); }
            set { SetValue(LayoutImageProperty, value); }
        }

        public bool IsSingleAnnotationMode
        {
            get { return (bool)GetValue(IsSingleAnnotationModeProperty); }
            set { SetValue(IsSingleAnnotationModeProperty, value); }
        }

        public IEnumerable<AnnotationViewModel> Annotations
        {
            get { return (IEnumerable<AnnotationViewModel>)GetValue(AnnotationsProperty); }
            set { SetValue(AnnotationsProperty, value); }
        }

        public ICommand OnAnnotateCommand
        {
            get { return (ICommand)GetValue(OnAnnotateCommandProperty); }
            set { SetValue(OnAnnotateCommandProperty, value); }
        }

        public ICommand OnAnnotationSelectedCommand
        {
            get { return (ICommand)GetValue(OnAnnotationSelectedCommandProperty); }
            set { SetValue(OnAnnotationSelectedCommandProperty, value); }
        }

        public float Zoom
        {
            get { return (float)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        /// <summary>
        /// A touch at a point of the view, from the platform's touch handler. The point is divided
        /// by Zoom to get the image coordinate.
        /// </summary>
        public void OnTouch(Point location)
        {
            // A zero or negative zoom falls back to 1 rather than dividing by zero: with Zoom 0, a
            // touch at (50, 40) stays (50, 40).
            var zoom = Zoom > 0 ? Zoom : 1.0f;
            // With Zoom 2, a touch at (300, 150) lands on image point (150, 75).
            var x = (float)(location.X / zoom);
            var y = (float)(location.Y / zoom);

            // Icon bounds are centred on (0, 0), so the touch is first moved into the annotation's
            // own frame. Example: an annotation at (100, 80) with a 20 by 20 icon has bounds
            // -10..10 on both axes; a touch at image (105, 75) becomes (5, -5), which is inside.
            // Entries without an annotation or icon are skipped. A null list gives no hit. Where
            // icons overlap, the last matching one in the sequence wins.
            var hit = Annotations?.LastOrDefault(a => a.Annotation != null && a.AnnotationIconViewModel != null
                && a.AnnotationIconViewModel.Bounds.Contains(x - a.Annotation.X, y - a.Annotation.Y));
            if (hit != null)
            {
                // A hit wins even in AnnotationMode, so touching an existing icon never places a
                // new annotation there.
                Execute(OnAnnotationSelectedCommand, hit.Annotation.AnnotationId);
                return;
            }

            // Math.Round sends halves to the even neighbour by default: an x of 12.5 becomes 12
            // and 13.5 becomes 14.
            if (AnnotationMode)
                Execute(OnAnnotateCommand, new Coordinate { X = (int)Math.Round(x), Y = (int)Math.Round(y) });
        }

        private static void Execute(ICommand command, object parameter)
        {
            // A null command or a false CanExecute drops the touch without error.
            if (command?.CanExecute(parameter) == true)
                command.Execute(parameter);
        }
    }
}
