/*
 * Lays out each child at its natural size and scales it with a render transform, centred and
 * clipped to the panel. The mode picks the scale at each arrange: fitted to the panel, fixed at 1,
 * or whatever value the zoom steps leave behind. Changing the mode re-runs arrangement.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LeptonUI
{
    /// <summary>
    /// Shows its child centred and scaled: FitPage fits the panel, ActualSize is 1:1, and the zoom
    /// steps scale up and down from the scale shown.
    /// </summary>
    public class ZoomBoxPanel : Panel
    {
        public enum eZoomMode
        {
            ActualSize,
            FitPage,
            CustomSize
        }

        /// <summary>
        /// Each zoom step multiplies or divides by 1.25: from 1.0, one increase gives 1.25 and one
        /// decrease gives 0.8.
        /// </summary>
        private const double ZoomStep = 1.25;
        private eZoomMode zoomMode = eZoomMode.FitPage;
        /// <summary>
        /// Shared by all children and kept between arranges, so a custom zoom starts from the last
        /// fitted or actual scale.
        /// </summary>
        private double scale = 1.0;

        public ZoomBoxPanel()
        {
            ClipToBounds = true;
        }

        public eZoomMode ZoomMode
        {
            get { return zoomMode; }
            set
            {
                zoomMode = value;
                InvalidateArrange();
            }
        }

        public bool IsZoomMode_FitPage
        {
            get { return zoomMode == eZoomMode.FitPage; }
        }

        public void IncreaseZoom()
        {
            scale *= ZoomStep;
            ZoomMode = eZoomMode.CustomSize;
        }

        public void DecreaseZoom()
        {
            scale /= ZoomStep;
            ZoomMode = eZoomMode.CustomSize;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var desired = new Size();
            foreach (UIElement child in InternalChildren)
            {
                // Measured without limit, so DesiredSize is the child's own size.
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                desired.Width = Math.Max(desired.Width, child.DesiredSize.Width);
                desired.Height = Math.Max(desired.Height, child.DesiredSize.Height);
            }

            // Takes all the space offered; only in an unbounded direction, as inside a scroll
            // viewer, does it ask for the largest child size instead.
            return new Size(
                double.IsInfinity(availableSize.Width) ? desired.Width : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? desired.Height : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                var size = child.DesiredSize;
                // A child of zero width or height keeps the previous scale rather than getting an
                // infinite one.
                if (zoomMode == eZoomMode.FitPage && size.Width > 0 && size.Height > 0)
                {
                    scale = Math.Min(finalSize.Width / size.Width, finalSize.Height / size.Height);
                }
                else if (zoomMode == eZoomMode.ActualSize)
                {
                    scale = 1.0;
                }

                child.RenderTransform = new ScaleTransform(scale, scale);
                // The child is arranged at its unscaled size, offset so the scaled box is centred:
                // a 200x100 child in a 400x300 panel fits at scale 2 and lands at (0, 50).
                child.Arrange(new Rect(
                    (finalSize.Width - size.Width * scale) / 2,
                    (finalSize.Height - size.Height * scale) / 2,
                    size.Width,
                    size.Height));
            }

            return finalSize;
        }
    }
}
