/*
 * Renders a dependency sentence as WPF controls on a canvas, with one word control per token in a
 * row and an arc control from each word to its head above them. An optional contrast sentence is
 * compared word by word. Arcs that disagree with it are recoloured, and the contrast's differing
 * arcs are drawn as extra arcs. UpdateControl rebuilds every child control from scratch, and every
 * edit made through the context menus changes the sentence, calls UpdateControl, then raises
 * OnSentenceChanged. Mouse-over handlers recolour related arcs and words but leave arcs pinned by
 * Highlight alone.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DependencyViewer.IO;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using MessageBox = System.Windows.MessageBox;

namespace DependencyViewer.Draw
{
    /// <summary>
    /// WPF control that displays a sentence.
    /// </summary>
    internal class SentencePanel : DependencyPanel
    {
        /// <summary>
        /// Horizontal space in pixels left between neighbouring word controls.
        /// </summary>
        private const double WordControlGap = 15;
        /// <summary>
        /// Vertical space reserved per arc nesting level, both above the words and for the contrast
        /// arcs.
        /// </summary>
        private const double ArcLevelHeight = 20;
        /// <summary>
        /// Raw value as set. Callers should read it through ContrastSentence, which filters out a
        /// sentence whose text does not match.
        /// </summary>
        private DependencySentence _contrastSentence;
        private static readonly Brush ArcHighlightBrush = Brushes.Red;
        private static readonly Brush ArcErrorBrush = Brushes.DarkMagenta;
        private static readonly Brush ArcCorrectBrush = Brushes.DarkOliveGreen;
        private static readonly Brush ArcMouseOverCorrectBrush = Brushes.Green;
        private static readonly Brush ArcMouseOverBrush = Brushes.Salmon;
        private static readonly Brush ArcMouseOverHeadBrush = Brushes.DarkSalmon;
        private static readonly Brush ArcMouseOverChildBrush = Brushes.DarkCyan;
        private static readonly Brush WordNormalBrush = Brushes.Transparent;
        private static readonly Brush WordMouseOverHeadBrush = Brushes.LightSalmon;
        private static readonly Brush WordMouseOverChildBrush = Brushes.LightCyan;
        private static readonly Brush WordMouseOverCorrectBrush = Brushes.DarkOliveGreen;

        /// <summary>
        /// Rebuilt by every UpdateControl call. _wordList is indexed by word Id (root at 0), and
        /// arc construction relies on that to find a head's control.
        /// </summary>
        private readonly List<ArcControl> _arcList = new List<ArcControl>();
        private readonly List<WordControl> _wordList = new List<WordControl>();
        private readonly List<ArcControl> _contrastArcList = new List<ArcControl>();
        /// <summary>
        /// One menu instance is shared by all arcs and one by all words. Handlers recover the
        /// clicked control from the menu's placement target.
        /// </summary>
        private readonly ContextMenu _arcContextMenu = new ContextMenu();
        private readonly ContextMenu _wordContextMenu = new ContextMenu();

        public DependencySentence ContrastSentence
        {
            // A contrast sentence is only used while its ToString text equals the displayed
            // sentence's. Otherwise it reads as null, so stale comparison data is ignored after
            // Sentence changes.
            get { return _contrastSentence == null || _contrastSentence.ToString() != Sentence.ToString() ? null : _contrastSentence; }
            set
            {
                _contrastSentence = value;
                // Rebuilds immediately so the error colouring and contrast arcs reflect the new
                // value.
                UpdateControl();
            }
        }

        /// <summary>
        /// Discards every control and builds new ones. Word positions, arcs, error colours, event
        /// handlers and context menus all come from the current Sentence and ContrastSentence, and
        /// the canvas size is set from the computed layout.
        /// </summary>
        public override void UpdateControl()
        {
            CanvasRoot.Children.RemoveRange(0, CanvasRoot.Children.Count);
            _arcList.Clear();
            _wordList.Clear();
            _contrastArcList.Clear();
            Width = 0;
            Height = 0;
            // With no sentence the canvas stays empty at size 0×0, but listeners are still
            // notified.
            if (Sentence == null)
            {
                OnControlUpdated(null);
                return;
            }
            var maxArcLevel = Sentence.GetMaxArcLevel();
            // Reserves the arc area above the words. A max arc level of 2 gives (2+1)*20 = 60
            // pixels, so word tops start at y=60.
            Height += (maxArcLevel + 1) * ArcLevelHeight;
            double wordMaxHeight = 0;
            foreach (var word in Sentence)
            {
                // Each word is placed at the running Width, so words sit left to right separated
                // by WordControlGap, all at the same top.
                var wordControl = new WordControl(word, Sentence, true) { Margin = new Thickness(Width, Height, 0, 0) };
                Width += wordControl.Width + WordControlGap;
                if (wordControl.Height > wordMaxHeight)
                    wordMaxHeight = wordControl.Height;
                _wordList.Add(wordControl);
            }
            // Removes the trailing gap but keeps one pixel. For two words of widths 40 and 60,
            // Width goes 0→55→130, then ends at 116.
            Width -= WordControlGap - 1;
            Height += wordMaxHeight;
            // Builds a difference sentence. Each word keeps the contrast Id and DepRel but gets a
            // head only where the contrast head index or DepRel differs, so contrast arcs appear
            // just for disagreeing words.
            var contrastSentence = ContrastSentence == null ? null : new DependencySentence();
            if (contrastSentence != null)
            {
                for (var i = 0; i < ContrastSentence.Length; i++)
                {
                    var word = Sentence[i];
                    var word2 = ContrastSentence[i];
                    var wordClone = new DependencyWord
                    {
                        Id = word2.Id,
                        DepRel = word2.DepRel,
                        Head = null
                    };
                    if (word2.HeadIndex != word.HeadIndex || word2.DepRel != word.DepRel)
                        wordClone.Head = word2.Head;
                    contrastSentence.AddWord(wordClone);
                }
                // Adds room for the contrast arcs' nesting levels beyond the words, sized the same
                // way as the main arc area.
                Height += (contrastSentence.GetMaxArcLevel() + 1) * ArcLevelHeight;
            }
            foreach (var childWC in _wordList)
            {
                var head = childWC.Word.Head;
                var headIndex = childWC.Word.HeadIndex;
                ArcControl arcControl = null;
                if (head != null)
                {
                    // Head Id doubles as the index into _wordList, since the root word occupies
                    // slot 0.
                    var headWC = _wordList[head.Id];
                    arcControl = new ArcControl(Sentence, childWC, headWC, ArcLevelHeight);
                    _arcList.Add(arcControl);
                }
                if (contrastSentence != null)
                {
                    var wordIndex = childWC.Word.Id;
                    var contrastWordIndex = ContrastSentence[childWC.Word.Id].HeadIndex;
                    // A word counts as wrong when its relation label or its head index differs
                    // from the contrast sentence.
                    if (Sentence[wordIndex].DepRel != contrastSentence[wordIndex].DepRel || headIndex != contrastWordIndex)
                    {
                        if (arcControl != null)
                        {
                            // DefaultBrush is changed too, so ArcMouseLeave and un-highlighting
                            // restore the error colour rather than the normal one.
                            arcControl.DefaultBrush = ArcErrorBrush;
                            arcControl.LineStroke = arcControl.DefaultBrush;
                        }
                    }
                    var contrastHead = contrastSentence[childWC.Word.Id].Head;
                    if (contrastHead != null)
                    {
                        var contrastHeadWC = _wordList[contrastHead.Id];
                        // Contrast arcs are built against the difference sentence and always start
                        // in ArcCorrectBrush. They get no mouse handlers of their own and are
                        // recoloured only through the word and arc handlers.
                        var contrastArc = new ArcControl(contrastSentence, childWC, contrastHeadWC, ArcLevelHeight, true)
                        {
                            LineStroke = ArcCorrectBrush
                        };
                        _contrastArcList.Add(contrastArc);
                    }
                }
            }
            // Children are added as words, then arcs, then contrast arcs, so later ones render
            // above earlier ones on the canvas. Handlers are attached to the new controls on each
            // rebuild.
            foreach (var wordControl in _wordList)
            {
                CanvasRoot.Children.Add(wordControl);
                wordControl.MouseEnter += WordMouseEnter;
                wordControl.MouseLeave += WordMouseLeave;
            }
            foreach (var arcControl in _arcList)
            {
                CanvasRoot.Children.Add(arcControl);
                arcControl.MouseEnter += ArcMouseEnter;
                arcControl.MouseLeave += ArcMouseLeave;
            }
            foreach (var arcControl in _contrastArcList)
            {
                CanvasRoot.Children.Add(arcControl);
            }
            // Must run after the lists are filled, because it assigns menus to the controls just
            // created.
            UpdateContextMenu();
            CanvasRoot.Width = Width;
            CanvasRoot.Height = Height;
            OnControlUpdated(null);
        }


        /// <summary>
        /// Paints the same layout onto a GDI+ surface. Words are drawn last, so their boxes and
        /// text cover arc lines where they overlap.
        /// </summary>
        public override void DrawToGraphics(Graphics graphics)
        {
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            foreach (var arcControl in _arcList)
                arcControl.DrawToGraphics(graphics);
            foreach (var arcControl in _contrastArcList)
                arcControl.DrawToGraphics(graphics);
            foreach (var wordControl in _wordList)
                wordControl.DrawToGraphics(graphics);
        }

        private void ArcMouseEnter(object sender, MouseEventArgs e)
        {
            var arcControl = sender as ArcControl;
            if (arcControl == null) return;
            // A highlighted arc keeps its highlight colour during hover. Only the two end words'
            // backgrounds change.
            if (!arcControl.Highlight)
                arcControl.LineStroke = ArcMouseOverBrush;
            arcControl.Head.Background = WordMouseOverHeadBrush;
            arcControl.Child.Background = WordMouseOverChildBrush;
            // Shows the contrast arc for the same child word alongside the hovered arc, and tints
            // the contrast head word.
            foreach (var contrastArc in _contrastArcList)
            {
                if (contrastArc.Child != arcControl.Child) continue;
                contrastArc.LineStroke = ArcMouseOverCorrectBrush;
                contrastArc.Head.Background = WordMouseOverCorrectBrush;
            }
        }

        private void ArcMouseLeave(object sender, MouseEventArgs e)
        {
            var arcControl = sender as ArcControl;
            if (arcControl == null) return;
            // Restores DefaultBrush, which is the error colour for arcs that disagree with the
            // contrast sentence.
            if (!arcControl.Highlight)
                arcControl.LineStroke = arcControl.DefaultBrush;
            arcControl.Head.Background = WordNormalBrush;
            arcControl.Child.Background = WordNormalBrush;

            foreach (var contrastArc in _contrastArcList)
            {
                if (contrastArc.Child != arcControl.Child) continue;
                contrastArc.LineStroke = ArcCorrectBrush;
                contrastArc.Head.Background = WordNormalBrush;
            }
        }

        /// <summary>
        /// Colours arcs by role. An arc where this word is the child (pointing to its head) gets
        /// the head colour, and an arc where it is the head gets the child colour.
        /// </summary>
        private void WordMouseEnter(object sender, MouseEventArgs e)
        {
            var wordControl = sender as WordControl;
            if (wordControl == null) return;

            foreach (var arcControl in _arcList)
            {
                if (arcControl.Child == wordControl && !arcControl.Highlight)
                    arcControl.LineStroke = ArcMouseOverHeadBrush;
                // If one arc has this word as both child and head, this later assignment wins.
                if (arcControl.Head == wordControl && !arcControl.Highlight)
                    arcControl.LineStroke = ArcMouseOverChildBrush;
            }

            foreach (var arcControl in _contrastArcList)
            {
                if (arcControl.Child != wordControl) continue;
                arcControl.LineStroke = ArcMouseOverCorrectBrush;
            }
        }

        /// <summary>
        /// Returns every non-highlighted arc touching the word to its DefaultBrush, and resets the
        /// word's own background.
        /// </summary>
        private void WordMouseLeave(object sender, MouseEventArgs e)
        {
            var wordControl = sender as WordControl;
            if (wordControl == null) return;
            wordControl.Background = WordNormalBrush;
            foreach (var arcControl in _arcList)
            {
                if (arcControl.Child == wordControl && !arcControl.Highlight)
                    arcControl.LineStroke = arcControl.DefaultBrush;
                if (arcControl.Head == wordControl && !arcControl.Highlight)
                    arcControl.LineStroke = arcControl.DefaultBrush;
            }
            foreach (var arcControl in _contrastArcList)
            {
                if (arcControl.Child != wordControl) continue;
                arcControl.LineStroke = ArcCorrectBrush;
            }
        }

        #region ContextMenu
        /// <summary>
        /// Item order matters. Highlight must stay first in the arc menu, because
        /// ArcContextMenuOpened reads Items[0] to set its check mark.
        /// </summary>
        protected override void InitializeContextMenu()
        {
            var arcHighlight = new MenuItem { Header = "Highlight" }; arcHighlight.Click += ArcHighlightClick;
            var arcRemove = new MenuItem { Header = "Remove" }; arcRemove.Click += ArcRemoveClick;
            var arcModifyDepRel = new MenuItem { Header = "Modify DepRel" }; arcModifyDepRel.Click += ArcModifyDepRel;
            var arcModifyHead = new MenuItem { Header = "Modify Head" }; arcModifyHead.Click += ArcModifyHead;
            _arcContextMenu.Items.Add(arcHighlight);
            _arcContextMenu.Items.Add(arcRemove);
            _arcContextMenu.Items.Add(arcModifyDepRel);
            _arcContextMenu.Items.Add(arcModifyHead);
            // Syncs the Highlight check mark with the arc the menu is about to open for.
            _arcContextMenu.Opened += ArcContextMenuOpened;
            var wordModifyHead = new MenuItem { Header = "Modify Head" }; wordModifyHead.Click += WordModifyHeadClick;
            var wordModifyCPos = new MenuItem { Header = "Modify CPOSTAG" }; wordModifyCPos.Click += WordModifyCPosClick;
            var wordModifyDepRel = new MenuItem { Header = "Modify DepRel" }; wordModifyDepRel.Click += WordModifyDepRel;
            var wordRemoveHead = new MenuItem { Header = "Remove Head" }; wordRemoveHead.Click += WordRemoveHead;
            _wordContextMenu.Items.Add(wordModifyHead);
            _wordContextMenu.Items.Add(wordModifyCPos);
            _wordContextMenu.Items.Add(wordModifyDepRel);
            _wordContextMenu.Items.Add(wordRemoveHead);
        }

        /// <summary>
        /// Attaches or detaches the shared menus on every current control according to ShowContext.
        /// </summary>
        protected override void UpdateContextMenu()
        {
            foreach (var arcControl in _arcList)
            {
                arcControl.ContextMenu = ShowContext ? _arcContextMenu : null;
            }
            foreach (var wordControl in _wordList)
            {
                wordControl.ContextMenu = ShowContext ? _wordContextMenu : null;
            }
        }

        private void WordRemoveHead(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null) return;
            // The item's logical parent is the shared ContextMenu, and its placement target is the
            // word control that was right-clicked.
            var wordControl = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(menuItem)) as WordControl;
            if (wordControl == null) return;
            // Passing null as the head removes the word's arc. The canvas is rebuilt before
            // listeners hear of the change.
            Sentence.ModifyHead(wordControl.Word, null, true);
            UpdateControl();
            OnSentenceChanged(null);
        }

        private void WordModifyDepRel(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null) return;
            var wordControl = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(menuItem)) as WordControl;
            if (wordControl == null) return;
            var inputDialog = new InputDialog(wordControl.Word.DepRel) { Title = "Input the new DepRel of " + wordControl.Word + " and " + wordControl.Word.Head };
            if (inputDialog.ShowDialog() == true)
            {
                // Control references are no longer shown after UpdateControl, because it replaces
                // every word and arc control.
                Sentence.ModifyDepRel(wordControl.Word, inputDialog.Text, true);
                UpdateControl();
                OnSentenceChanged(null);
            }
        }

        private void WordModifyCPosClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null) return;
            var wordControl = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(menuItem)) as WordControl;
            if (wordControl == null) return;
            var inputDialog = new InputDialog(wordControl.Word.CPosTag) { Title = "Input the new CPosTag of " + wordControl.Word };
            if (inputDialog.ShowDialog() == true)
            {
                Sentence.ModifyCPosTag(wordControl.Word, inputDialog.Text, true);
                UpdateControl();
                OnSentenceChanged(null);
            }
        }

        /// <summary>
        /// Changes a word's head from a typed index. The dialog is pre-filled with the current head
        /// index, written in invariant culture so the text parses back with int.TryParse.
        /// </summary>
        private void WordModifyHeadClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null) return;
            var wordControl = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(menuItem)) as WordControl;
            if (wordControl == null) return;
            var inputDialog = new InputDialog(wordControl.Word.HeadIndex.ToString(CultureInfo.InvariantCulture)) { Title = "Input new head index of " + wordControl.Word };
            // ShowDialog returns a nullable bool, so both false and null (cancelled) end the edit
            // here.
            if (inputDialog.ShowDialog() != true) return;
            int index;
            // Valid indexes run from 0 (root) to Length-1, because Length counts the root. A
            // sentence of five real words accepts 0 through 5.
            if (!int.TryParse(inputDialog.Text, out index) || index < 0 || index >= Sentence.Length)
            {
                MessageBox.Show("Please input a number represents the index of the head word.\n0 for <root>, 1 for first word, and so on.");
                return;
            }
            Sentence.ModifyHead(wordControl.Word, Sentence[index], true);
            UpdateControl();
            OnSentenceChanged(null);
        }

        /// <summary>
        /// Sets the Highlight item's check mark from the arc the menu was opened on.
        /// </summary>
        private void ArcContextMenuOpened(object sender, RoutedEventArgs e)
        {
            if (sender == null) return;
            var menu = sender as ContextMenu;
            if (menu == null) return;
            var owner = ContextMenuService.GetPlacementTarget(menu) as ArcControl;
            if (owner == null) return;
            var menuItem = _arcContextMenu.Items[0] as MenuItem;
            if (menuItem == null) return;
            menuItem.IsChecked = owner.Highlight;
        }

        /// <summary>
        /// Same head edit as WordModifyHeadClick, applied to the arc's child word.
        /// </summary>
        private void ArcModifyHead(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null) return;
            var arcControl = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(menuItem)) as ArcControl;
            if (arcControl == null) return;
            var inputDialog = new InputDialog(arcControl.Child.Word.HeadIndex.ToString(CultureInfo.InvariantCulture)) { Title = "Input new head index of " + arcControl.Child.Word };
            if (inputDialog.ShowDialog() != true) return;
            int index;
            if (!int.TryParse(inputDialog.Text, out index) || index < 0 || index >= Sentence.Length)
            {
                MessageBox.Show("Please input a number represents the index of the head word.\n0 for <root>, 1 for first word, and so on.");
                return;
            }
            Sentence.ModifyHead(arcControl.Child.Word, Sentence[index], true);
            UpdateControl();
            OnSentenceChanged(null);
        }

        private void ArcModifyDepRel(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null) return;
            var arcControl = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(menuItem)) as ArcControl;
            if (arcControl == null) return;
            // The dialog starts with the arc's current label text.
            var inputDialog = new InputDialog(arcControl.Text) { Title = "Input the new DepRel of " + arcControl.Child.Word + " and " + arcControl.Head.Word };
            if (inputDialog.ShowDialog() == true)
            {
                Sentence.ModifyDepRel(arcControl.Child.Word, inputDialog.Text, true);
                UpdateControl();
                OnSentenceChanged(null);
            }
        }

        private void ArcRemoveClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null) return;
            var arcControl = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(menuItem)) as ArcControl;
            if (arcControl == null) return;
            // Removing an arc clears the child's head. The arc then disappears when the canvas is
            // rebuilt.
            Sentence.ModifyHead(arcControl.Child.Word, null, true);
            UpdateControl();
            OnSentenceChanged(null);
        }

        /// <summary>
        /// Toggles a pin on one arc without changing the sentence. A pinned arc stays red and is
        /// skipped by every hover handler until it is toggled off.
        /// </summary>
        private void ArcHighlightClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null) return;
            var arcControl = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(menuItem)) as ArcControl;
            if (arcControl == null) return;
            arcControl.Highlight = !arcControl.Highlight;
            arcControl.LineStroke = arcControl.Highlight ? ArcHighlightBrush : arcControl.DefaultBrush;
        }
        #endregion
    }
}
