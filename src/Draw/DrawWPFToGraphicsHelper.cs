/*
 * Converts WPF colors and line shapes into GDI+ calls so controls can repeat their on-screen
 * drawing on a System.Drawing surface, as the EMF export does.
 */
namespace DependencyViewer.Draw
{
    #region Using Directives

    #endregion

    public static class DrawWPFToGraphicsHelper
    {
        /// <summary>
        /// Copies alpha, red, green and blue bytes one to one; both types use 8-bit channels, so no
        /// scaling is needed.
        /// </summary>
        public static System.Drawing.Color ConvertColor(System.Windows.Media.Color wpfColor)
        {
            return System.Drawing.Color.FromArgb(wpfColor.A, wpfColor.R, wpfColor.G, wpfColor.B);
        }

        public static void DrawLine(System.Drawing.Graphics graphics, System.Drawing.Color color, float thickness, System.Windows.Shapes.Line line)
        {
            using (var pen = new System.Drawing.Pen(color, thickness))
                graphics.DrawLine(pen, (float)line.X1, (float)line.Y1, (float)line.X2, (float)line.Y2);
        }

        /// <summary>
        /// Each WPF point is narrowed from double to float; consecutive points are joined, and the
        /// pen is disposed once drawing ends.
        /// </summary>
        public static void DrawPolyLine(System.Drawing.Graphics graphics, System.Drawing.Color color, float thickness, System.Windows.Shapes.Polyline polyLine)
        {
            var points = new System.Drawing.PointF[polyLine.Points.Count];
            for (var i = 0; i < polyLine.Points.Count; i++)
            {
                var point = polyLine.Points[i];
                points[i] = new System.Drawing.PointF((float)point.X, (float)point.Y);
            }
            using (var pen = new System.Drawing.Pen(color, thickness))
                graphics.DrawLines(pen, points);
        }
    }
}
