/*
 * Lets the user pinch-zoom the single child view, scaling it from its top-left corner and shifting
 * it so the pinch point stays roughly in place. Scale never drops below 1, and translation is
 * clamped so the enlarged content always covers the container. State carries across gestures:
 * Started captures the scale, Running accumulates it, and Completed stores the final offsets as
 * the base for the next pinch.
 */
using System;
using EvbeVo.v2.Client.Extensions.Helper;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.Helpers
{
    public class PinchToZoomContainer : ContentView
    {
        private double xOffset;
        private double yOffset;
        private double currentScale = 1;
        private double startScale = 1;

        public PinchToZoomContainer()
        {
            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinchGesture);
        }

        private void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                // Anchoring at 0,0 makes scaling grow right and down, which is what the
                // translation maths below assumes.
                startScale = Content.Scale;
                Content.AnchorX = 0;
                Content.AnchorY = 0;
            }

            if (e.Status == GestureStatus.Running)
            {
                // The event's Scale is the change since the previous update, so 1.1 at a start
                // scale of 2 adds 0.2.
                currentScale += (e.Scale - 1) * startScale;
                currentScale = Math.Max(1, currentScale);

                // ScaleOrigin is a 0–1 fraction of the container; these lines turn it into a
                // fraction of the scaled content.
                double contentLeft = (Content.X + xOffset) / Width;
                double widthRatio = Width / (Content.Width * startScale);
                double originX = (e.ScaleOrigin.X - contentLeft) * widthRatio;

                double contentTop = (Content.Y + yOffset) / Height;
                double heightRatio = Height / (Content.Height * startScale);
                double originY = (e.ScaleOrigin.Y - contentTop) * heightRatio;

                double targetX = xOffset - originX * Content.Width * (currentScale - startScale);
                double targetY = yOffset - originY * Content.Height * (currentScale - startScale);

                // With Content.Width 300 and currentScale 2, TranslationX is held between -300 and
                // 0, so no empty edge shows.
                Content.TranslationX = Math.Clamp(targetX, -Content.Width * (currentScale - 1), 0);
                Content.TranslationY = Math.Clamp(targetY, -Content.Height * (currentScale - 1), 0);
                Content.Scale = currentScale;
            }

            if (e.Status == GestureStatus.Completed)
            {
                xOffset = Content.TranslationX;
                yOffset = Content.TranslationY;
            }
        }
    }
}
