/*
 * Draws a dependency arc in WPF as two vertical legs joined by a horizontal bar, with an arrowhead
 * at the X2 leg and a centred label, and can paint the same shapes onto a GDI+ Graphics. Setting
 * X1, X2, Y1, Y2, Text, TextSize or TextInLine on GemoetryArc rebuilds all points and the label
 * offset through UpdateControl, while Thickness and the brushes go straight into the existing
 * shapes. DrawToGraphics reads those shapes back, so it shows the state left by the last
 * UpdateControl. ArcControl places an arc between two WordControls and spreads several arcs over
 * one word.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using DependencyViewer.IO;
using System.Drawing;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Drawing.Color;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace DependencyViewer.Draw
{
    public class GemoetryArc : UserControl, IDrawToGraphics
    {
        private const double ArrowLenght = 10;
        /// <summary>
        /// Radians (-75 degrees); negated when Top2Bottom is false.
        /// </summary>
        private const double ArrowAngle = -75 * Math.PI / 180;

        private double _x1;
        private double _x2;
        private double _y1;
        private double _y2;
        private string _text;
        private double _thickness;
        private double _textSize;
        private Brush _lineStroke;
        private Brush _textForeground;
        private Brush _textBackground;

        /// <summary>
        /// When true and the label fits between the legs, the label sits in a gap cut into the bar;
        /// otherwise the bar is whole and the label goes above or below it.
        /// </summary>
        public bool TextInLine
        {
            get
            {
                return _textInLine;
            }
            set
            {
                _textInLine = value;
                UpdateControl();
            }
        }

        /// <summary>
        /// These hide the base Width and Height and hold the arc's extent as UpdateControl computes
        /// it, so WPF layout still uses the base properties.
        /// </summary>
        public double Width
        {
            get; private set;
        }
        public double Height
        {
            get; private set;
        }

        private readonly Polyline _arrowLine = new Polyline();
        private readonly Polyline _lineStart = new Polyline();
        private readonly Polyline _lineEnd = new Polyline();
        private readonly TextBlock _textBlock = new TextBlock();
        private readonly Canvas _canvasRoot = new Canvas();
        private bool _textInLine = true;

        public double TextSize
        {
            get
            {
                return _textSize;
            }
            set
            {
                _textSize = value;
                UpdateControl();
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
                _arrowLine.StrokeThickness = _thickness;
                _lineStart.StrokeThickness = _thickness;
                _lineEnd.StrokeThickness = _thickness;
            }
        }

        /// <summary>
        /// Also sets the label colour, so assigning LineStroke after TextForeground overwrites the
        /// text colour; the constructor sets them in the other order.
        /// </summary>
        public Brush LineStroke
        {
            get
            {
                return _lineStroke;
            }
            set
            {
                _lineStroke = value;
                _arrowLine.Stroke = _lineStroke;
                _lineStart.Stroke = _lineStroke;
                _lineEnd.Stroke = _lineStroke;
                _textBlock.Foreground = _lineStroke;
            }
        }
        public Brush TextForeground
        {
            get
            {
                return _textForeground;
            }
            set
            {
                _textForeground = value;
                _textBlock.Foreground = _textForeground;
            }
        }
        public Brush TextBackground
        {
            get
            {
                return _textBackground;
            }
            set
            {
                _textBackground = value;
                _textBlock.Background = _textBackground;
            }
        }
        public double X1
        {
            get
            {
                return _x1;
            }
            set
            {
                _x1 = value;
                UpdateControl();
            }
        }
        public double X2
        {
            get
            {
                return _x2;
            }
            set
            {
                _x2 = value;
                UpdateControl();
            }
        }
        public double Y1
        {
            get
            {
                return _y1;
            }
            set
            {
                _y1 = value;
                UpdateControl();
            }
        }
        public double Y2
        {
            get
            {
                return _y2;
            }
            set
            {
                _y2 = value;
                UpdateControl();
            }
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                UpdateControl();
            }
        }

        public bool Left2Right
        {
            get { return X2 >= X1; }
        }
        /// <summary>
        /// True when Y2 is at or above Y1 in screen coordinates, so the arc rises from its start.
        /// </summary>
        public bool Top2Bottom
        {
            get { return Y2 <= Y1; }
        }


        /// <summary>
        /// Shapes are added once and only their points change later; setting TextSize here already
        /// runs UpdateControl with zero coordinates and no text.
        /// </summary>
        public GemoetryArc()
        {
            AddChild(_canvasRoot);
            _canvasRoot.Children.Add(_arrowLine);
            _canvasRoot.Children.Add(_lineStart);
            _canvasRoot.Children.Add(_lineEnd);
            _canvasRoot.Children.Add(_textBlock);

            Thickness = 1;
            TextSize = 12;
            LineStroke = Brushes.Black;
            TextForeground = Brushes.Black;
            TextBackground = Brushes.Transparent;
        }

        /// <summary>
        /// Runs on every geometry setter, so setting X1, X2, Y1 and Y2 in turn rebuilds everything
        /// four times.
        /// </summary>
        private void UpdateControl()
        {
            _arrowLine.Points.Clear();

            Point tail = new Point(X2, Y1);
            Point tailUp = GeometryMath.RotatePoint(tail, (Top2Bottom ? 1 : -1) * ArrowAngle, ArrowLenght);
            // The second arm mirrors tailUp across the vertical line x = X2, so the arrowhead is
            // symmetric whichever way RotatePoint turns.
            Point tailDown = new Point(2 * X2 - tailUp.X, tailUp.Y);

            _arrowLine.Points.Add(tailUp);
            _arrowLine.Points.Add(tail);
            _arrowLine.Points.Add(tailDown);
            
            // Blank text clears the label; otherwise one space pads each side so the background
            // leaves a margin.
            _textBlock.Text = (Text == null || Text.Trim() == "") ? null : (" "+Text.Trim()+" ");
            _textBlock.FontSize = TextSize;
            _textBlock.Measure(new Size(100000,100000));
            double textWidth = _textBlock.DesiredSize.Width;
            // Blank text reserves no vertical room, even if the TextBlock reports a line height.
            double textHeight = (Text == null || Text.Trim() == "") ? 0 : _textBlock.DesiredSize.Height;

            double lineLength = Math.Abs(X2 - X1);
            // Free bar length on each side of a centred label: legs 100 apart with a 40-wide label
            // give 30, and a 140-wide label gives -20, so the label overhangs each leg by 20.
            double textLineWidtdh = (lineLength - textWidth) / 2;
            // A fitting inline label is centred vertically on the bar; otherwise it sits wholly
            // above it for rising arcs and wholly below for falling ones.
            double textOffsetY = textLineWidtdh >= 0 && TextInLine ? textHeight / 2 : (Top2Bottom ? textHeight : 0);
            // X starts at the leftmost leg, so adding textLineWidtdh centres the label in either
            // direction.
            _textBlock.RenderTransform = new TranslateTransform((Left2Right ? X1 : X2) + textLineWidtdh, Y2 - textOffsetY);

            Width = Math.Max(lineLength, textWidth);
            Height = Math.Abs(Y2 - Y1) + (textLineWidtdh >= 0 && TextInLine ? textHeight / 2 : textHeight);



            double lineStartX = X1;
            double lineEndX = X2;
            // With a fitting inline label each bar half stops at the label edge, e.g. X1 0, X2 100
            // and label 40 end the halves at 30 and 70; otherwise both run to the midpoint 50 and
            // meet. The sign keeps this right when X2 < X1.
            if (textLineWidtdh > 0 && TextInLine)
            {
                lineStartX += (Left2Right ? 1 : -1) * textLineWidtdh;
                lineEndX -= (Left2Right ? 1 : -1) * textLineWidtdh;
            }
            else
            {
                lineStartX += (Left2Right ? 1 : -1) * lineLength / 2;
                lineEndX -= (Left2Right ? 1 : -1) * lineLength / 2;
            }

            _lineStart.Points.Clear();
            _lineEnd.Points.Clear();

            // Each polyline is an L, a leg from Y1 to Y2 then along the bar toward the centre.
            _lineStart.Points.Add(new Point(X1, Y1));
            _lineStart.Points.Add(new Point(X1, Y2));

            _lineEnd.Points.Add(new Point(X2, Y1));
            _lineEnd.Points.Add(new Point(X2, Y2));

            _lineStart.Points.Add(new Point(lineStartX, Y2));
            _lineEnd.Points.Add(new Point(lineEndX, Y2));


        }

        public void DrawToGraphics(Graphics graphics)
        {

            // Non-solid brushes have no single colour to convert, so line and text fall back to
            // black.
            Color lineColor = Color.Black;


            if (LineStroke is SolidColorBrush)
            {
                lineColor = DrawWPFToGraphicsHelper.ConvertColor((LineStroke as SolidColorBrush).Color);
            }
            DrawWPFToGraphicsHelper.DrawPolyLine(graphics, lineColor, (float)_thickness, _lineStart);
            DrawWPFToGraphicsHelper.DrawPolyLine(graphics, lineColor, (float)_thickness, _lineEnd);
            DrawWPFToGraphicsHelper.DrawPolyLine(graphics, lineColor, (float)_thickness, _arrowLine);


            Color textColor = Color.Black;
            // The TextBlock foreground holds whichever of LineStroke or TextForeground was
            // assigned last.
            if (_textBlock.Foreground is SolidColorBrush)
            {
                textColor = DrawWPFToGraphicsHelper.ConvertColor((_textBlock.Foreground as SolidColorBrush).Color);
            }
            float textX=0, textY=0;
            if (_textBlock.RenderTransform is TranslateTransform){
                textX = (float)(_textBlock.RenderTransform as TranslateTransform).X;
                textY = (float)(_textBlock.RenderTransform as TranslateTransform).Y;
            }
            
            // The label is drawn at the origin after translating to its render offset, in a fixed
            // 9-point font rather than TextSize, with no background.
            graphics.TranslateTransform(textX, textY);
            using (var font = new Font(_textBlock.FontFamily.Source, 9))
            using (var brush = new SolidBrush(textColor))
                graphics.DrawString(_textBlock.Text, font, brush, 0, 0);
            // ResetTransform returns the Graphics transform to identity, so any transform the
            // caller set beforehand is gone afterwards.
            graphics.ResetTransform();
            
        }
    }
    public class ArcControl : GemoetryArc
    {
        public DependencySentence Sentence { get; private set; }
        public WordControl Child { get; private set; }
        public WordControl Head { get; private set; }
        public bool Highlight = false;
        public Brush DefaultBrush = Brushes.Black;

        public ArcControl(DependencySentence sentence, WordControl child,
            WordControl head,double arcLevelHeight, bool downWord = false)
        {
            Sentence = sentence;
            Child = child;
            Head = head;

            // Runs with only Sentence, Child and Head assigned; the level times arcLevelHeight
            // sets how far the bar sits from the words.
            int arcLevel = sentence.GetArcLevel(this);

            int c1, c2, h1, h2;
            GetArcIndex(out c1, out c2, out h1, out h2);

            // Each word's width is split into count + 1 parts and the leg stands at the index-th
            // mark: 3 related words with this one second give mark 2 of 4, the middle; index 0
            // puts the leg at the left edge.
            X1 = Child.Margin.Left + Child.Width * c2 / (c1 + 1);
            X2 = Head.Margin.Left + Head.Width * h2 / (h1 + 1);


            // Upper arcs rise from the word top and lower arcs descend from its bottom, each level
            // one arcLevelHeight further out.
            if (!downWord)
            {
                Y1 = Child.Margin.Top;
                Y2 = Y1 - arcLevelHeight * arcLevel;
            }
            else
            {
                Y1 = Child.Margin.Top + Child.Height;
                Y2 = Y1 + arcLevelHeight * arcLevel;
            }

            Text = sentence[Child.Word.Id].DepRel;
            ToolTip = Text;
        }

        /// <summary>
        /// For each end, lists positions linked to that word by a head relation either way,
        /// left-side words nearest first, then right-side words from the sentence end inward, and
        /// returns the count and the 1-based place of the other end (0 if absent).
        /// </summary>
        private void GetArcIndex(out int childArcCounts, out int childArcIndex, out int headArcCounts, out int headArcIndex)
        {

            int childId = Child.Word.Id;
            int headId = Head.Word.Id;

            List<int> relationWordsBefore = new List<int>();
            List<int>relationWordsAfter = new List<int>();
            headArcIndex = 0;
            childArcIndex = 0;

            // Position 0 is included. Example: child 3 headed by 1, with words 2 and 5 headed by
            // 3, gives [2, 1] then [5], so count 3 and childArcIndex 2.
            for (int i = childId - 1; i >= 0; i--)
            {
                if (Sentence[i].HeadIndex == childId || Sentence[childId].HeadIndex == i)
                {
                    relationWordsBefore.Add(i);
                }
            }
            for (int i = Sentence.Length - 1; i > childId; i--)
            {
                if (Sentence[i].HeadIndex == childId || Sentence[childId].HeadIndex == i)
                {
                    relationWordsAfter.Add(i);
                }

            }
            relationWordsBefore.AddRange(relationWordsAfter);
            childArcCounts = relationWordsBefore.Count;
            for (int i = 0; i < relationWordsBefore.Count; i++)
            {
                if (headId == relationWordsBefore[i])
                {
                    childArcIndex = i+1;
                    break;
                }
            }
            // The lists are reused for the head word, so they are emptied before its scan.
            relationWordsBefore.Clear();
            relationWordsAfter.Clear();

            for (int i = headId - 1; i >= 0; i--)
            {
                if (Sentence[i].HeadIndex == headId || Sentence[headId].HeadIndex == i)
                {
                    relationWordsBefore.Add(i);
                }
            }
            for (int i = Sentence.Length - 1; i > headId; i--)
            {
                if (Sentence[i].HeadIndex == headId || Sentence[headId].HeadIndex == i)
                {
                    relationWordsAfter.Add(i);
                }

            }
            relationWordsBefore.AddRange(relationWordsAfter);
            headArcCounts = relationWordsBefore.Count;

            for (int i = 0; i < relationWordsBefore.Count; i++)
            {
                if (childId == relationWordsBefore[i])
                {
                    headArcIndex = i+1;
                    break;
                }
            }
        }


    }

}
