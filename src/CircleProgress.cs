/*
 * Draws a ring-shaped progress indicator: a light gray full circle as the track, then a steel-blue
 * arc that starts at the top and runs clockwise, its length proportional to Value clamped to
 * 0..100. Value is registered with AffectsRender, so every change to it triggers OnRender again.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace DirectoryAutoBackUp
{
    /// <summary>
    /// نمایش پیشرفت به صورت حلقه
    /// <para>حلقه به اندازه Value (از ۰ تا ۱۰۰) پر می‌شود</para>
    /// </summary>
    public class CircleProgress : FrameworkElement
    {
        #region Props
        /// <summary>
        /// The default of 0 shows only the gray track.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double), typeof(CircleProgress),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public double Value
        {
            get { return (double)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }
        #endregion
        #region ctor
        public CircleProgress()
        {
            // Gives a 100 by 100 default size, which callers can override with their own Width and
            // Height.
            this.Width = this.Height = 100;
        }
        #endregion
        #region Render
        protected override void OnRender(DrawingContext drawingContext)
        {
            var pen = new Pen(Brushes.SteelBlue, 8);
            // The pen thickness is taken off so the stroke, which is centered on the circle, stays
            // inside the bounds; a 100 by 100 control gives (100 - 8) / 2 = 46.
            double radius = (Math.Min(this.ActualWidth, this.ActualHeight) - pen.Thickness) / 2;
            var center = new Point(this.ActualWidth / 2, this.ActualHeight / 2);
            drawingContext.DrawEllipse(null, new Pen(Brushes.LightGray, pen.Thickness), center, radius, radius);

            double percent = Math.Clamp(this.Value, 0, 100);
            if (percent >= 100)
            {
                // A full circle is drawn separately because an arc whose end point equals its
                // start point draws nothing.
                drawingContext.DrawEllipse(null, pen, center, radius, radius);
                return;
            }
            // کمان از بالای حلقه در جهت ساعتگرد
            double angle = percent * Math.PI / 50;
            var start = new Point(center.X, center.Y - radius);
            // The angle is percent * π / 50, so 100 maps to 2π; for example, 25 gives π/2 and an
            // end point at (center.X + radius, center.Y), on the right side.
            var end = new Point(center.X + radius * Math.Sin(angle), center.Y - radius * Math.Cos(angle));
            // Above 50 the large-arc flag picks the longer way round; at 75 the end is on the left
            // and the 270-degree path is drawn.
            var arc = new ArcSegment(end, new Size(radius, radius), 0, percent > 50, SweepDirection.Clockwise, true);
            // The figure is left open so no chord is drawn back to the start point.
            drawingContext.DrawGeometry(null, pen, new PathGeometry(new[] { new PathFigure(start, new[] { arc }, false) }));
        }
        #endregion
    }
}
