/*
 * Scales the photo with its anchor at the top-left corner and moves it with TranslationX/Y so that
 * the point under the fingers stays in place. startScale is taken when a pinch begins. xOffset and
 * yOffset hold the translation left by the last completed pinch, so each new pinch builds on the
 * one before.
 */
using System;
using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Holds a photo; with allowZoom a pinch scales it around the pinch point (1 to 4 times).
    /// centerImage keeps the photo at its own size in the middle instead of filling the container.
    /// Setting img to null releases the photo.
    /// </summary>
    public class PinchToZoomContainer : ContentView
    {
        private CachedImageFF image;
        private double startScale;
        private double xOffset;
        private double yOffset;

        public PinchToZoomContainer(CachedImageFF img, bool allowZoom, bool centerImage)
        {
            IsClippedToBounds = true;
            if (img != null)
            {
                img.HorizontalOptions = centerImage ? LayoutOptions.Center : LayoutOptions.FillAndExpand;
                img.VerticalOptions = centerImage ? LayoutOptions.Center : LayoutOptions.FillAndExpand;
            }
            // Assigning through the img setter also makes the photo the container's Content.
            this.img = img;
            if (allowZoom)
            {
                var pinch = new PinchGestureRecognizer();
                pinch.PinchUpdated += OnPinchUpdated;
                GestureRecognizers.Add(pinch);
            }
        }

        public CachedImageFF img
        {
            get { return image; }
            set
            {
                image = value;
                Content = value;
            }
        }

        private void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (image == null)
                return;
            switch (e.Status)
            {
                case GestureStatus.Started:
                    startScale = image.Scale;
                    // A top-left anchor lets the translation arithmetic below work in plain
                    // offsets from the container's corner.
                    image.AnchorX = 0;
                    image.AnchorY = 0;
                    break;
                case GestureStatus.Running:
                    // e.Scale is the change since the last update, so the step is weighted by
                    // startScale and the result is clamped. For example, startScale 2, current
                    // scale 2 and e.Scale 1.1 give 2 + 0.1 × 2 = 2.2. Any result below 1 stays at
                    // 1.
                    double scale = Math.Max(1, Math.Min(4, image.Scale + (e.Scale - 1) * startScale));
                    double renderedX = image.X + xOffset;
                    double renderedY = image.Y + yOffset;
                    // ScaleOrigin is relative to the container, so it is turned into pixels and
                    // the photo's drawn position is subtracted. The result is the pinch point's
                    // fraction across the photo as it was at startScale.
                    double originX = (e.ScaleOrigin.X * Width - renderedX) / (image.Width * startScale);
                    double originY = (e.ScaleOrigin.Y * Height - renderedY) / (image.Height * startScale);
                    double targetX = xOffset - originX * image.Width * (scale - startScale);
                    double targetY = yOffset - originY * image.Height * (scale - startScale);
                    // Translation is kept between zero and minus the overflow, so the scaled photo
                    // never leaves a gap at any edge. At scale 1 both limits are 0.
                    image.TranslationX = Math.Min(0, Math.Max(targetX, -image.Width * (scale - 1)));
                    image.TranslationY = Math.Min(0, Math.Max(targetY, -image.Height * (scale - 1)));
                    image.Scale = scale;
                    break;
                case GestureStatus.Completed:
                    // Only a completed pinch stores its translation. A cancelled pinch leaves the
                    // offsets from the pinch before it.
                    xOffset = image.TranslationX;
                    yOffset = image.TranslationY;
                    break;
            }
        }
    }
}
