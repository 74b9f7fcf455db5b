/*
 * Shows one word as a button tile: the form, then optionally "Id | CPosTag" and the DepRel, each
 * in its own text row. The tile is measured once when constructed, and its natural size is stored
 * in Width and Height. TreePanel uses that size for placement and LineControl for endpoints.
 * DrawToGraphics repeats the same rows with GDI+ at the tile's margin for the EMF export.
 */
namespace DependencyViewer.Draw
{
    #region Using Directives

    using DependencyViewer.IO;

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;


    #endregion

    public class WordControl : Button, IComparable<WordControl>, IDrawToGraphics
    {
        public DependencySentence Sentence { get; private set; }
        public DependencyWord Word { get; private set; }
        public bool ShowDepRel { get; private set; }
        public bool ShowPosTag { get; private set; }

        /// <summary>
        /// These hide the inherited layout properties; they hold the measured size and do not
        /// constrain the button's WPF layout.
        /// </summary>
        public double Width { get; private set; }
        public double Height { get; private set; }

        /// <summary>
        /// Content is built once here; the word and flags have private setters, so a changed word
        /// needs a new control, as TreePanel creates on each rebuild.
        /// </summary>
        public WordControl(DependencyWord word, DependencySentence sentence = null, bool bShowPosTag = true, bool bShowDepRel = false)
        {
            ShowPosTag = bShowPosTag;
            ShowDepRel = bShowDepRel;
            Sentence = sentence;
            Word = word;

            // These minimums enter the measure, so a stored size is at least 40 by 25.
            MinHeight = 25;
            MinWidth = 40;

            Focusable = false;
            Background = Brushes.Transparent;

            UpdateControl();
        }

        void UpdateControl()
        {
            var stackPanel = new StackPanel { Orientation = Orientation.Vertical };
            stackPanel.Children.Add(new TextBlock { Text = Word.Form, TextAlignment = TextAlignment.Center });
            if (ShowPosTag)
            {
                stackPanel.Children.Add(new TextBlock { Text = Word.Id + " | " + Word.CPosTag, TextAlignment = TextAlignment.Center, Foreground = Brushes.Gray, FontSize = 10 });
            }
            if (ShowDepRel)
            {
                stackPanel.Children.Add(new TextBlock { Text = Word.DepRel, TextAlignment = TextAlignment.Center, Foreground = Brushes.DarkBlue, FontSize = 10 });
            }

            Content = stackPanel;
            // Measuring against a very large bound gives the content's natural size before the
            // control is on any canvas, which the tree layout needs up front.
            Measure(new Size(100000, 100000));

            Width = DesiredSize.Width;
            Height = DesiredSize.Height;
        }

        /// <summary>
        /// Orders tiles by word Id; a null argument throws.
        /// </summary>
        public int CompareTo(WordControl other)
        {
            return Word.Id.CompareTo(other.Word.Id);
        }

        /// <summary>
        /// Draws in the tile's own coordinates by translating to its margin; ResetTransform at the
        /// end sets the transform back to identity, discarding any transform the caller had set.
        /// </summary>
        public void DrawToGraphics(System.Drawing.Graphics graphics)
        {
            // The margin starts from (0,0) of graphics
            graphics.TranslateTransform((float)Margin.Left, (float)Margin.Top);

            // Draw border
            graphics.DrawRectangle(System.Drawing.Pens.Black, 0, 0, (float)Width, (float)Height);
            
            // Draw texts
            // Row heights as fractions of Height, as the rows are shown: with both tag rows 0.375 +
            // 0.3125 + 0.3125 = 1, with one 6/11 + 5/11 = 1, and with none the form alone.
            var formHeight = (ShowDepRel && ShowPosTag ? 0.375f : ShowDepRel || ShowPosTag ? 6f / 11 : 1f) * (float)Height;
            var posHeight = ShowPosTag ? (ShowDepRel ? 0.3125f : 5f / 11) * (float)Height : 0f;
            // Computed even when DepRel is hidden, but only used for its row.
            var depHeight = (ShowPosTag ? 0.3125f : 5f / 11) * (float)Height;

            var sf = new System.Drawing.StringFormat();
            sf.Alignment = System.Drawing.StringAlignment.Center;
            sf.LineAlignment = System.Drawing.StringAlignment.Center;
            // Font sizes are in points, taken with the WPF font family name; fonts and the string
            // format are disposed after drawing.
            var formFont = new System.Drawing.Font(FontFamily.Source, 9);
            var tagFont = new System.Drawing.Font(FontFamily.Source, 7.5f);

            graphics.DrawString(Word.Form, formFont, System.Drawing.Brushes.Black, new System.Drawing.RectangleF(0, 0, (float)Width, formHeight), sf);
            if (ShowPosTag)
            {
                graphics.DrawString(Word.Id + " | " + Word.CPosTag, tagFont, System.Drawing.Brushes.Gray, new System.Drawing.RectangleF(0, formHeight, (float)Width, posHeight), sf);
            }
            if (ShowDepRel)
            {
                graphics.DrawString(Word.DepRel, tagFont, System.Drawing.Brushes.DarkBlue, new System.Drawing.RectangleF(0, formHeight + posHeight, (float)Width, depHeight), sf);
            }
            formFont.Dispose();
            tagFont.Dispose();
            sf.Dispose();

            graphics.ResetTransform();
        }
    }
}
