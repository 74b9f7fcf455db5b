/*
 * Lays out a dependency sentence as a tree of word tiles joined by lines on a canvas, and exports
 * that canvas as XPS, PNG or EMF. Assigning Sentence calls the abstract UpdateControl. In
 * TreePanel that method clears the canvas, places each word recursively with DrawWord, creates one
 * LineControl per drawn head-child pair, and raises ControlUpdated. The word and line lists filled
 * there are the shared state that MoveTree, UpdateContextMenu and DrawToGraphics later walk.
 * Context-menu edits change the sentence in place, rebuild the whole layout and then raise
 * SentenceChanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;

namespace DependencyViewer.Draw
{
    using DependencyViewer.IO;

    /// <summary>
    /// Base for sentence panels: a subclass fills CanvasRoot in UpdateControl and repeats the same
    /// content with GDI+ in DrawToGraphics, which the EMF export relies on.
    /// </summary>
    abstract class DependencyPanel : UserControl, IDrawToGraphics
    {
        #region Properties Definitions

        /// <summary>
        /// These hide the inherited FrameworkElement Width and Height; they hold the content extent
        /// computed by UpdateControl and size the PNG and EMF output, not WPF layout.
        /// </summary>
        public double Width { get; protected internal set; }
        public double Height { get; protected internal set; }

        DependencySentence _sentence;
        /// <summary>
        /// Setting the sentence always rebuilds the view at once, even for the same instance; null
        /// leaves an empty canvas with zero Width and Height.
        /// </summary>
        public DependencySentence Sentence
        {
            get
            {
                return _sentence;
            }
            set
            {
                _sentence = value;
                UpdateControl();
            }
        }

        

        /// <summary>
        /// Sole content of the control; word and line controls are placed on it by margin, and the
        /// XPS and PNG exports render it directly.
        /// </summary>
        protected readonly Canvas CanvasRoot = new Canvas();

        /// <summary>
        /// InitializeContextMenu is virtual and called here; C# runs a subclass's field
        /// initializers before this base constructor, so TreePanel's menu field already exists when
        /// its override runs.
        /// </summary>
        protected DependencyPanel()
        {
            AddChild(CanvasRoot);
            InitializeContextMenu();
        }

        bool _showContext;
        /// <summary>
        /// Toggling reassigns or clears the menu on the word controls that exist now; UpdateControl
        /// reapplies it to newly built ones.
        /// </summary>
        public bool ShowContext
        {
            get
            {
                return _showContext;
            }
            set
            {
                _showContext = value;
                UpdateContextMenu();
            }
        }

        protected virtual void InitializeContextMenu()
        {

        }

        protected virtual void UpdateContextMenu()
        {

        }

        #endregion

        #region Events

        public event ControlUpdatedEvent ControlUpdated;

        /// <summary>
        /// The handler is copied to a local so an unsubscribe between the null check and the call
        /// cannot leave a null delegate to invoke.
        /// </summary>
        public void OnControlUpdated(object args)
        {
            var handler = ControlUpdated;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        public event SentenceChangedEvent SentenceChanged;

        public void OnSentenceChanged(object args)
        {
            var handler = SentenceChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }
        #endregion Events

        #region Save Image

        /// <summary>
        /// Writes the canvas's WPF visual into a new XPS package at the local path, replacing any
        /// existing file; the document is closed before the package that holds it.
        /// </summary>
        public void SaveImageToXps(Uri path)
        {
            var container = System.IO.Packaging.Package.Open(path.LocalPath, FileMode.Create);
            var xpsDoc = new System.Windows.Xps.Packaging.XpsDocument(container);

            // Create a writer for the XPS document
            var writer = System.Windows.Xps.Packaging.XpsDocument.CreateXpsDocumentWriter(xpsDoc);

            // Write xps Package
            writer.Write(this.CanvasRoot);

            // close
            xpsDoc.Close();
            container.Close();
        }

        public void SaveImageToPng(Uri path)
        {
            // Pixel size is Width and Height truncated to int; at 96 DPI one device-independent
            // unit maps to one pixel, e.g. a 141.5 by 90 panel gives a 141 by 90 image.
            var renderBitmap = new RenderTargetBitmap((int)Width, (int)Height, 96, 96, PixelFormats.Pbgra32);
            renderBitmap.Render(CanvasRoot);

            using (var savingStream = new FileStream(path.LocalPath, FileMode.Create))
            {
                var pngEncoder = new PngBitmapEncoder();
                pngEncoder.Frames.Add(BitmapFrame.Create(renderBitmap));
                pngEncoder.Save(savingStream);
            }
        }

        /// <summary>
        /// Unlike the other exports this does not render WPF visuals: it records the GDI+ drawing
        /// from DrawToGraphics into an enhanced metafile.
        /// </summary>
        public void SaveImageToEmf(Uri path)
        {
            // Create blank bitmap as the base of graphics
            var bitmap = new Bitmap((int)Width, (int)Height);
            var graphics = Graphics.FromImage(bitmap);
            // The throwaway bitmap's device context only serves as the reference device for
            // creating the metafile; it is released and disposed before drawing starts.
            var hdc = graphics.GetHdc();

            // Create the meta file specified by uri
            var frame = new System.Drawing.RectangleF(0, 0, (float)Width + 2, (float)Height + 2);
            // The frame adds two pixels to each dimension, e.g. a 142 by 91 panel gives a 144 by
            // 93 pixel frame.
            var metaFile = new System.Drawing.Imaging.Metafile(path.LocalPath, hdc, frame, System.Drawing.Imaging.MetafileFrameUnit.Pixel);
            graphics.ReleaseHdc();
            graphics.Dispose();
            bitmap.Dispose();

            // Graphics on the meta file is used as DrawTarget
            graphics = Graphics.FromImage(metaFile);
            // Pixel units keep GDI+ coordinates equal to the WPF margins the word and line
            // controls were placed with.
            graphics.PageUnit = GraphicsUnit.Pixel;

            // Draw the content of the originall control onto the graphics
            DrawToGraphics(graphics);

            // Meta file saved
            graphics.Dispose();
            // Disposing the graphics and then the metafile completes the file on disk.
            metaFile.Dispose();
        }
        #endregion
        public abstract void UpdateControl();

        public abstract void DrawToGraphics(Graphics graphics);
    }

    class TreePanel : DependencyPanel
    {
        /// <summary>
        /// Vertical gap between a word's bottom edge and its children's top edge.
        /// </summary>
        private const double LevelHeight = 40; // gap between two levels
        /// <summary>
        /// Horizontal space reserved after each leaf; a leaf sits 10 units into its slot, e.g. a
        /// 40-wide leaf fills xStart+10 to xStart+50 of a 60-wide slot.
        /// </summary>
        private const double BrotherGap = 20; // gap between two trees

        /// <summary>
        /// Both lists are rebuilt on every UpdateControl and mirror the canvas children; words
        /// appear in depth-first drawing order.
        /// </summary>
        readonly List<WordControl> _wordList = new List<WordControl>();
        readonly List<LineControl> _lineList = new List<LineControl>();

        #region Updating control routine

        public override void UpdateControl()
        {
            // Clear the content
            CanvasRoot.Children.RemoveRange(0, CanvasRoot.Children.Count);
            _wordList.Clear();
            _lineList.Clear();
            Width = 0;
            Height = 0;

            // Sentence not set
            if (Sentence == null)
            {
                OnControlUpdated(null);
                return;
            }

            // Start drawing from the root node(s)
            var rootSize = new System.Windows.Size(1, 0);

            // Get all root node(s)
            var resWords = Sentence.Where(word => word.Head == null).ToList();

            // One tree only
            if (resWords.Count == 1)
            {
                // With a single root the drawing starts at Sentence[0], or at its only child when
                // it has exactly one, leaving that entry out; the head prompt below treats index 0
                // as <root>.
                rootSize = DrawWord(Sentence[0].Childs.Count == 1 ? Sentence[0].Childs[0] : Sentence[0], rootSize.Width, 1); //Note here we use words[0].Childs[0] rather than words[0] to avoids the small position mess caused by punc.
            }
            else
            {
                // More than one root word
                foreach (var word in resWords)
                {
                    var subSize = DrawWord(word, rootSize.Width, 1);
                    rootSize.Width += subSize.Width;
                    if (subSize.Height > rootSize.Height)
                    {
                        rootSize.Height = subSize.Height;
                    }
                }
            }

            // Update panel size
            Width = rootSize.Width + 1;
            Height = rootSize.Height + 1;

            // Create the lines between wrods
            foreach (var child in _wordList)
            {
                if (child.Word.Head != null)
                {
                    // The parent is matched by Id against HeadIndex among drawn controls only, so
                    // a head that was not drawn yields no line.
                    var parent = _wordList.FirstOrDefault(wordControl => wordControl.Word.Id == child.Word.HeadIndex);
                    if (parent != null)
                    {
                        _lineList.Add(new LineControl { ParentControl = parent, ChildControl = child });
                    }
                }
            }

            // Draw the word controls and line controls
            foreach (var word in _wordList)
            {
                // Words go in before lines; with equal z-index later canvas children render on
                // top, so lines and their hit areas lie above the tiles.
                CanvasRoot.Children.Add(word);
            }

            foreach (var line in _lineList)
            {
                CanvasRoot.Children.Add(line);
            }

            // Must follow the rebuild so the freshly created word controls get the menu when
            // ShowContext is on.
            UpdateContextMenu();

            // A Canvas does not size itself to its children, so the computed extent is set
            // explicitly for layout and export.
            CanvasRoot.Width = Width;
            CanvasRoot.Height = Height;

            OnControlUpdated(null);
        }

        /// <summary>
        /// Shifts a subtree: the root and every drawn word whose Head chain reaches it get their
        /// left and top margins moved. During DrawWord the line list is still empty, so only
        /// margins move there; afterwards attached lines are recomputed from the new margins.
        /// </summary>
        void MoveTree(WordControl root, double xMove, double yMove)
        {
            foreach (var wordControl in _wordList)
            {
                if (wordControl == root || wordControl.Word.HasAncestor(root.Word))
                {
                    var margin = wordControl.Margin;
                    wordControl.Margin = new Thickness(margin.Left + xMove, margin.Top + yMove, margin.Right, margin.Bottom);
                    foreach (var lineControl in _lineList)
                    {
                        if (lineControl.ParentControl == wordControl || lineControl.ChildControl == wordControl)
                        {
                            lineControl.UpdataControl();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places word and, recursively, its children with top-left corner at (xStart, yStart) and
        /// returns the subtree's width and height. Children come from Childs in Id order, each at
        /// the next free x and one level lower (LevelHeight plus this word's height).
        /// </summary>
        System.Windows.Size DrawWord(DependencyWord word, double xStart, double yStart)
        {
            var size = new System.Windows.Size();

            var wordControl = new WordControl(word, bShowPosTag: true, bShowDepRel: true);
            _wordList.Add(wordControl);

            // A leaf's slot is its width plus BrotherGap, with the tile 10 units in.
            if (word.Childs.Count == 0)
            {
                // No child
                wordControl.Margin = new Thickness(xStart + 10, yStart, 0, 0);
                size.Width = wordControl.Width + BrotherGap;
                size.Height = wordControl.Height;
                return size;
            }

            double width = 0;
            double maxchildHeight = 0;
            // wordPos ends as the cumulative width after the last child whose Id is below this
            // word's, so the word's center falls between its left and right dependents.
            double wordPos = 0;
            foreach (var child in word.Childs)
            {
                var childSize = DrawWord(child, xStart + width, yStart + LevelHeight + wordControl.Height);

                if (childSize.Height > maxchildHeight)
                {
                    maxchildHeight = childSize.Height;
                }

                width += childSize.Width;

                // Ensure root word in the middle
                if (child.Id < word.Id)
                {
                    wordPos = width;
                }
            }

            // Centers the word at xStart + wordPos. E.g. a 50-wide word with Id 3 and children Id
            // 1 and 5, each 60 wide: wordPos 60, width 120, left edge xStart + 35; neither check
            // below changes anything.
            wordControl.Margin = new Thickness(xStart + wordPos - wordControl.Width / 2, yStart, 0, 0);

            // If the word reaches past the children's right edge, the subtree is widened to cover
            // it.
            if (wordPos + wordControl.Width / 2 > width)
            {
                width = wordPos + wordControl.Width / 2;
            }

            // If it reaches past the left edge, the subtree is widened and shifted right by the
            // overhang. E.g. the same 50-wide word with only higher-Id children has wordPos 0, so
            // it moves 25 right and its left edge lands on xStart.
            if (wordPos - wordControl.Width / 2 < 0)
            {
                width += (wordControl.Width / 2 - wordPos);
                MoveTree(wordControl, wordControl.Width / 2 - wordPos, 0);
            }

            size.Width = width;
            // Height is this word's level plus the deepest child subtree.
            size.Height = maxchildHeight + LevelHeight + wordControl.Height;
            return size;
        }

        #endregion

        #region IDrawToGraphics

        /// <summary>
        /// Repeats the canvas content in GDI+ for the EMF export, words then lines, each control
        /// drawing at its own margin coordinates.
        /// </summary>
        public override void DrawToGraphics(System.Drawing.Graphics graphics)
        {
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            foreach (var word in _wordList)
            {
                word.DrawToGraphics(graphics);
            }

            foreach (var line in _lineList)
            {
                line.DrawToGraphics(graphics);
            }
        }

        #endregion

        #region Context Menu

        /// <summary>
        /// One menu instance is shared by all word controls; handlers find the clicked word through
        /// the menu's placement target.
        /// </summary>
        readonly ContextMenu _wordContextMenu = new ContextMenu();

        /// <summary>
        /// Runs once from the base constructor; the items stay fixed and only their attachment to
        /// words changes in UpdateContextMenu.
        /// </summary>
        protected override void InitializeContextMenu()
        {
            var itemModifyHead = new MenuItem { Header = "Modify Head" };
            itemModifyHead.Click += WordModifyHeadClick;

            var itemModifyPosTag = new MenuItem { Header = "Modify CPOSTAG" };
            itemModifyPosTag.Click += WordModifyCPosClick;

            var itemModifyDepRel = new MenuItem { Header = "Modify DepRel" };
            itemModifyDepRel.Click += WordModifyDepRel;

            var itemRemoveHead = new MenuItem { Header = "Remove Head" };
            itemRemoveHead.Click += WordRemoveHead;
            
            _wordContextMenu.Items.Add(itemModifyHead);
            _wordContextMenu.Items.Add(itemModifyPosTag);
            _wordContextMenu.Items.Add(itemModifyDepRel);
            _wordContextMenu.Items.Add(itemRemoveHead);
        }

        protected override void UpdateContextMenu()
        {
            foreach (var word in _wordList)
            {
                // Null removes the menu, so no word menu appears while ShowContext is off.
                word.ContextMenu = ShowContext ? _wordContextMenu : null;
            }
        }

        /// <summary>
        /// Passes a null head for the clicked word, then rebuilds the layout and raises
        /// SentenceChanged.
        /// </summary>
        private void WordRemoveHead(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuItem;
            if (menu == null)
            {
                return;
            }

            // The menu item's logical parent is the shared ContextMenu, whose placement target is
            // the right-clicked WordControl; anything else ends the handler.
            var owner = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(menu)) as WordControl;
            if (owner == null)
            {
                return;
            }

            // Update Sentence
            Sentence.ModifyHead(owner.Word, null, true);

            // Update Control
            UpdateControl();
            OnSentenceChanged(null);
        }

        /// <summary>
        /// Prompts with the current DepRel prefilled; the title names the word and its head as
        /// Id|Form, and a null head adds nothing to the string.
        /// </summary>
        private void WordModifyDepRel(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuItem;
            if (menu == null)
            {
                return;
            }

            var owner = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(menu)) as WordControl;
            if (owner == null)
            {
                return;
            }

            // Get new DepRel from user
            var dialog = new InputDialog(owner.Word.DepRel)
                             {
                                 Title =
                                     "Input the new DepRel of " + owner.Word
                                     + " and " + owner.Word.Head
                             };
            // ShowDialog returns a nullable bool; only an explicit true applies the edit, so
            // cancelling leaves the sentence and view as they were.
            if (dialog.ShowDialog() == true)
            {
                // Update Sentence
                Sentence.ModifyDepRel(owner.Word, dialog.Text, true);

                // Update Control
                UpdateControl();
                OnSentenceChanged(null);
            }
        }

        /// <summary>
        /// Same flow as the DepRel edit, for CPosTag; the dialog text is passed on without checks.
        /// </summary>
        private void WordModifyCPosClick(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuItem;
            if (menu == null)
            {
                return;
            }

            var owner = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(menu)) as WordControl;
            if (owner == null)
            {
                return;
            }

            // Get new CPostag from user
            var dialog = new InputDialog(owner.Word.CPosTag) { Title = "Input the new CPosTag of " + owner.Word };
            if (dialog.ShowDialog() == true)
            {
                // Update Sentence
                Sentence.ModifyCPosTag(owner.Word, dialog.Text, true);

                // Update Control
                UpdateControl();
                OnSentenceChanged(null);
            }
        }

        /// <summary>
        /// The prompt starts from HeadIndex, which is -1 for a word without head, so accepting that
        /// value unchanged is rejected by the range check.
        /// </summary>
        private void WordModifyHeadClick(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuItem;
            if (menu == null)
            {
                return;
            }

            var owner = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(menu)) as WordControl;
            if (owner == null)
            {
                return;
            }

            // Get new index from user
            var dialog = new InputDialog(owner.Word.HeadIndex.ToString(CultureInfo.InvariantCulture)) { Title = "Input new head index of " + owner.Word };
            if (dialog.ShowDialog() == true)
            {
                // parse new head index
                int newHeadIndex;
                // Accepts only 0 to Sentence.Length - 1; for a length of 6, "0" to "5" pass, while
                // "6", "-1" or non-numbers show the message and change nothing.
                if (!int.TryParse(dialog.Text, out newHeadIndex) || newHeadIndex < 0 || newHeadIndex >= Sentence.Length)
                {
                    MessageBox.Show("Please input a number represents the index of the head word.\n0 for <root>, 1 for first word, and so on.");
                    return;
                }

                // Update Sentence
                Sentence.ModifyHead(owner.Word, Sentence[newHeadIndex], true);

                // Update Control
                UpdateControl();
                OnSentenceChanged(null);
            }
        }

        #endregion
    }
}
