/*
 * Draws one dependency edge between a head's word control and a dependent's on its own canvas,
 * with a wide transparent copy of the line so hovering near it shows the dependent's DepRel as a
 * tooltip. Endpoints are computed from the two controls' margins when either end is assigned and
 * whenever TreePanel's MoveTree calls UpdataControl. DrawToGraphics repeats the visible line with
 * GDI+.
 */
namespace DependencyViewer.Draw
{
    #region Using Directives

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;

    #endregion

    class LineControl : UserControl, IDrawToGraphics
    {
        double _thickness;
        Brush _lineStroke;

        readonly Canvas _canvasRoot = new Canvas();
        readonly Line _line = new Line();
        /// <summary>
        /// A transparent stroke, unlike a null one, is still hit-tested in WPF, so this 10-wide
        /// twin widens the hover area of the 1-wide visible line.
        /// </summary>
        readonly Line _hitTestLine = new Line();

        WordControl _parentControl;
        public WordControl ParentControl
        {
            get
            {
                return _parentControl;
            }
            set
            {
                _parentControl = value;
                UpdataControl();
            }
        }

        WordControl _childControl;
        public WordControl ChildControl
        {
            get
            {
                return _childControl;
            }
            set
            {
                _childControl = value;
                UpdataControl();
            }
        }

        public double Thickness
        {
            get
            {
                return _thickness;
            }
            set
            {
                _thickness = value;
                _line.StrokeThickness = _thickness;
            }
        }

        public Brush LineStroke
        {
            get
            {
                return _lineStroke;
            }
            set
            {
                _lineStroke = value;
                _line.Stroke = _lineStroke;
            }
        }

        public LineControl()
        {
            AddChild(_canvasRoot);
            _canvasRoot.Children.Add(_line);
            _canvasRoot.Children.Add(_hitTestLine);
            Thickness = 1;
            LineStroke = Brushes.Black;

            _hitTestLine.StrokeThickness = 10;
            _hitTestLine.Stroke = Brushes.Transparent;
        }

        /// <summary>
        /// Does nothing until both ends are set, so the first call from an object initializer
        /// returns early. The line runs from the bottom center of the control with the smaller Top
        /// to the top center of the other; on equal Top the child counts as upper. E.g. parent Top
        /// 1 and height 45, child Top 86: Y1 46, Y2 86.
        /// </summary>
        public void UpdataControl()
        {
            if (ParentControl == null || ChildControl == null)
            {
                return;
            }

            var lowControl = ParentControl.Margin.Top < ChildControl.Margin.Top ? ParentControl : ChildControl;
            var highControl = lowControl == ParentControl ? ChildControl : ParentControl;

            _line.X1 = lowControl.Margin.Left + lowControl.Width / 2;
            _line.Y1 = lowControl.Margin.Top + lowControl.Height;

            _line.X2 = highControl.Margin.Left + highControl.Width / 2;
            _line.Y2 = highControl.Margin.Top;

            // Dep Rel
            ToolTip = ChildControl.Word.DepRel;

            _hitTestLine.X1 = _line.X1;
            _hitTestLine.Y1 = _line.Y1;
            _hitTestLine.X2 = _line.X2;
            _hitTestLine.Y2 = _line.Y2;
        }

        public void DrawToGraphics(System.Drawing.Graphics graphics)
        {
            var color = System.Drawing.Color.Black;
            // Only a solid brush carries a single color; any other brush is exported as black.
            if (LineStroke is SolidColorBrush)
            {
                color = DrawWPFToGraphicsHelper.ConvertColor((LineStroke as SolidColorBrush).Color);
            }
            DrawWPFToGraphicsHelper.DrawLine(graphics, color, (float)_thickness, _line);
        }
    }
}
