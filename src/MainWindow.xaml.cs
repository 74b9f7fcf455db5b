/*
 * Hosts the main viewer window, which loads a dependency file into Sentences and shows one
 * sentence at a time in either a horizontal sentence panel or a tree panel, chosen by
 * _showTypeTree. Every navigation, load or view toggle changes _index or _showTypeTree and then
 * calls UpdateView, which pushes the current sentence into the visible panel and refreshes the
 * menu counters. An optional contrast file is read into ContrastSentences only when it lines up
 * sentence by sentence with the main file. Edits in either panel raise SentenceChanged, which
 * redraws the other panel and the undo counter, and loads raise FileLoaded so that open search
 * windows can refresh.
 */
namespace DependencyViewer
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using DependencyViewer.Draw;
    using DependencyViewer.IO;
    using Microsoft.Win32;
    using System.Windows;
    using System.Windows.Controls;
    using System.Diagnostics;
    using DependencyViewer.Statistic;
    using System.Globalization;
    using System.Threading;
    using DependencyViewer.Search;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Full path of the loaded main file; set to empty when reading fails.
        /// </summary>
        public String DependencyFileName;
        /// <summary>
        /// Path of the contrast file; empty whenever ContrastSentences has been cleared because it
        /// did not match the main file or could not be read.
        /// </summary>
        public String ContrastDependencyFileName;

        /// <summary>
        /// Sentences of the main file in file order; _index points into this list.
        /// </summary>
        public readonly List<DependencySentence> Sentences = new List<DependencySentence>();

        /// <summary>
        /// Either empty or holding exactly as many sentences as Sentences, each with the same word
        /// count as its partner, so the same _index can be used for both lists.
        /// </summary>
        public readonly List<DependencySentence> ContrastSentences = new List<DependencySentence>();

        /// <summary>
        /// False shows the horizontal sentence panel, true shows the tree panel.
        /// </summary>
        private Boolean _showTypeTree;
        /// <summary>
        /// Zero-based position of the shown sentence; it stays 0 for an empty list, so code that
        /// reads Sentences[_index] checks the range first.
        /// </summary>
        private Int32 _index;

        /// <summary>
        ///  file load event
        /// </summary>
        private FileLoadedEvent _fileLoadedHandler;

        /// <summary>
        /// Custom accessors keep handler changes atomic without a lock, so subscribers can be added
        /// from other windows while the event is being raised.
        /// </summary>
        public event FileLoadedEvent FileLoaded
        {
            add
            {
                FileLoadedEvent oldHandler;
                FileLoadedEvent assumedHandler;
                FileLoadedEvent newHandler;

                // Read the current handler once; the loop retries if another thread replaced it
                // before the exchange.
                oldHandler = this._fileLoadedHandler;
                do
                {
                    assumedHandler = oldHandler;
                    newHandler = (FileLoadedEvent)Delegate.Combine(assumedHandler, value);

                    // CompareExchange stores newHandler only if the field still equals
                    // assumedHandler; otherwise it returns the newer value, and the combine is
                    // repeated on top of it.
                    oldHandler = Interlocked.CompareExchange(
                                    ref this._fileLoadedHandler,
                                    newHandler,
                                    assumedHandler);
                } while (oldHandler != assumedHandler);
            }
            remove
            {
                FileLoadedEvent oldHandler;
                FileLoadedEvent assumedHandler;
                FileLoadedEvent newHandler;

                oldHandler = this._fileLoadedHandler;
                do
                {
                    assumedHandler = oldHandler;
                    // Same compare-and-retry loop as add, removing value instead of appending it.
                    newHandler = (FileLoadedEvent)Delegate.Remove(assumedHandler, value);

                    oldHandler = Interlocked.CompareExchange(
                                    ref this._fileLoadedHandler,
                                    newHandler,
                                    assumedHandler);
                } while (oldHandler != assumedHandler);
            }
        }

        /// <summary>
        /// Raised after every load attempt, successful or not, so listeners always see the current
        /// Sentences and ContrastSentences.
        /// </summary>
        public void OnFileLoaded(object args)
        {
            // Copy to a local first so that a concurrent removal that sets the field to null
            // cannot cause a null invocation between the check and the call.
            FileLoadedEvent handler = this._fileLoadedHandler;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        public MainWindow()
        {
            this.InitializeComponent();

            // Each scroll canvas gets its own drawing panel; the two panels show the same sentence
            // object in different layouts.
            _sentencePanel.DependencyPanel = new SentencePanel();
            _treePanel.DependencyPanel = new TreePanel();

            _sentencePanel.DependencyPanel.ShowContext = true;
            _treePanel.DependencyPanel.ShowContext = true;

            // Cross-wiring: an edit made in one panel redraws the other, so both views stay in
            // step after a change in either.
            _sentencePanel.DependencyPanel.SentenceChanged += this.SentenceChangedBySentencePanel;
            _treePanel.DependencyPanel.SentenceChanged += this.SentenceChangedByTreePanel;
            // Both panels also update the undo/redo position counter in the menu after every
            // change.
            _sentencePanel.DependencyPanel.SentenceChanged += this.UpdateActionList;
            _treePanel.DependencyPanel.SentenceChanged += this.UpdateActionList;
            this.KeyUp += this.MainWindowKeyUp;

            // Runs before any file is loaded, so with an empty list both panels get a null
            // sentence and the counters read "0/0".
            this.UpdateView();
            Closing+=this.MainWindowClosing;
        }

        /// <summary>
        /// Search windows are opened with Show and no Owner, so they would stay open after this
        /// window closes; closing them here lets the application end with the main window.
        /// </summary>
        private void MainWindowClosing(object sender, CancelEventArgs e)
        {
            foreach (Window w in Application.Current.Windows)
            {
                if (w != this)
                {
                    w.Close();
                }
            }
        }

        /// <summary>
        /// Shows the current sentence's action position against its action count, for example "2/5"
        /// after two of five recorded edits; outside the list it shows "0/0".
        /// </summary>
        private void UpdateActionList(Object sender, Object args)
        {
            if (_index < 0 || _index >= Sentences.Count)
            {
                _actionInforMenuItem.Header = "0/0";
            }
            else
            {
                _actionInforMenuItem.Header = Sentences[_index].ActionIndex + "/" + Sentences[_index].ActionCount;
            }
        }

        private void SentenceChangedByTreePanel(Object sender, Object args)
        {
            _sentencePanel.DependencyPanel.UpdateControl();
        }

        private void SentenceChangedBySentencePanel(Object sender, Object args)
        {
            _treePanel.DependencyPanel.UpdateControl();
        }

        /// <summary>
        /// PageUp and PageDown step through sentences; the handlers ignore their arguments, so
        /// passing null is enough.
        /// </summary>
        private void MainWindowKeyUp(Object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.PageUp)
            {
                Previous(null, null);
                return;
            }
            if (e.Key == System.Windows.Input.Key.PageDown)
            {
                Next(null, null);
            }
        }

        #region Menu Event
        /// <summary>
        /// save the current dependency view to image file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveImage(Object sender, RoutedEventArgs e)
        {
            // A zero-sized panel means no sentence is drawn, so there is nothing to export.
            if (CurrentCanvas.DependencyPanel.Width <= 0 || CurrentCanvas.DependencyPanel.Height <= 0)
            {
                MessageBox.Show("There is nothing on the canvas!");
                return;
            }
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.Filter = @"PNG format|*.png|XPS documents|*.xps|Enhanced metaFile|*.emf|All formats|*.png;*.xps;*.emf||";
            saveDialog.DefaultExt = @"";
            saveDialog.Title = @"Save the dependency view to image";
            saveDialog.FileName = "dependency";
            // Cancelling the dialog leaves without saving.
            if ((bool)!saveDialog.ShowDialog())
            {
                return;
            }
            String s = saveDialog.FileName;
            Uri uri = new Uri(s);
            // The format is chosen only from the text after the last dot, ignoring case, so
            // "dependency.PNG" gives "png"; a name without a dot gives an empty extension and
            // falls through to the message below.
            int dotIndex = s.LastIndexOf('.');
            String extension = dotIndex >= 0 ? s.Substring(dotIndex + 1).ToLower() : "";
            if (extension == "xps")
            {
                CurrentCanvas.DependencyPanel.SaveImageToXps(uri);
                return;
            }
            if (extension == "png")
            {
                CurrentCanvas.DependencyPanel.SaveImageToPng(uri);
                return;
            }
            if (extension == "emf")
            {
                CurrentCanvas.DependencyPanel.SaveImageToEmf(uri);
                return;
            }
            MessageBox.Show("Please choose a right extension.");
        }

        /// <summary>
        /// read a conll file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReadDependencyFile(Object sender, RoutedEventArgs e)
        {
            // create a open file dialog to read conll file
            OpenFileDialog openDialog = new OpenFileDialog();
            // Both filters accept any file; the chosen filter only decides which reader parses it.
            openDialog.Title = "Open conll file";
            openDialog.Multiselect = false;
            openDialog.Filter = "CoNLL files|*.*|Stanford files|*.*";
            if ((bool)!openDialog.ShowDialog())
            {
                return;
            }

            String fileName = openDialog.FileName;
            Title = fileName + " - Dependency Viewer";
            // The contrast data is dropped on every new load because it is aligned by index with
            // the old Sentences.
            Sentences.Clear();
            ContrastDependencyFileName = "";
            ContrastSentences.Clear();
            // FilterIndex counts from 1, so 2 is the second entry, "Stanford files"; any other
            // choice uses the CoNLL reader.
            DependencyReader reader = openDialog.FilterIndex == 2 ? (DependencyReader)new StanfordReader() : new ConllReader();
            try
            {
                reader.StartReading(fileName, "utf-8");
                DependencySentence s;
                // NextSentence returns null at the end of the file, which ends the loop.
                while ((s = reader.NextSentence()) != null)
                {
                    Sentences.Add(s);
                }
                DependencyFileName = openDialog.FileName;
            }
            catch (Exception ex)
            {
                Title = "ERROR FORMAT - " + Title;
                // Drop sentences read before the error so that no partial file remains loaded.
                Sentences.Clear();
                DependencyFileName = "";
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Runs on success and on failure alike: the reader is closed, the view goes back
                // to the first sentence and listeners are told.
                reader.EndReading();
                _index = 0;
                // UpdateView below replaces this text with the first sentence whenever one was
                // read, so it stays visible only when Sentences is empty.
                _textBlock.Text = "!! FILE FORMAT READ ERROR !!";
                UpdateView();
                OnFileLoaded(null);
            }
        }

        /// <summary>
        /// Reads a second file whose sentences are shown against the main ones in the horizontal
        /// view; it is kept only if it has exactly as many sentences as the main file and each pair
        /// has equal word counts.
        /// </summary>
        private void ReadContrastDependencyFile(Object sender, RoutedEventArgs e)
        {
            // create a open file dialog to read contrast conll file
            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.Title = "Open contrast conll file";
            openDialog.Multiselect = false;
            openDialog.Filter = "CoNLL files|*.*|Stanford files|*.*";
            if ((bool)!openDialog.ShowDialog())
            {
                return;
            }
            String fileName = openDialog.FileName;
            // Unlike ReadDependencyFile, the main Sentences, title and _index are left unchanged
            // here.
            ContrastSentences.Clear();
            DependencyReader reader = openDialog.FilterIndex == 2 ? (DependencyReader)new StanfordReader() : new ConllReader();
            try
            {
                reader.StartReading(fileName, "utf-8");
                Int32 cnt = 0;
                Boolean wordCountsMatch = true;
                DependencySentence contrastSentence;
                while ((contrastSentence = reader.NextSentence()) != null)
                {
                    // One sentence more than the main file: cnt is pushed to Sentences.Count + 1
                    // so the count check below fails. With 3 main sentences and a 4-sentence
                    // contrast file, cnt becomes 4, not 3.
                    if (cnt == Sentences.Count)
                    {
                        ++cnt;
                        break;
                    }
                    // Any word-count mismatch rejects the whole file; cnt is the zero-based number
                    // of the sentence at fault.
                    if (contrastSentence.Length != Sentences[cnt].Length)
                    {
                        wordCountsMatch = false;
                        ContrastSentences.Clear();
                        ContrastDependencyFileName = "";
                        MessageBox.Show("The word counts of " + cnt + "th sentences in contrast dependency file and dependency file are not of the same!");
                        break;
                    }
                    ContrastSentences.Add(contrastSentence);
                    ++cnt;
                }
                if (wordCountsMatch)
                {
                    // Also catches a contrast file that is too short: with 3 main sentences and 2
                    // contrast sentences, cnt ends at 2.
                    if (cnt == Sentences.Count)
                    {
                        ContrastDependencyFileName = openDialog.FileName;
                    }
                    else
                    {
                        ContrastSentences.Clear();
                        ContrastDependencyFileName = "";
                        MessageBox.Show("The counts of sentences in contrast dependency file and dependency file are not of the same!");
                    }
                }
            }
            catch (Exception ex)
            {
                ContrastSentences.Clear();
                ContrastDependencyFileName = "";
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Always closes the reader, redraws, and raises FileLoaded, even when the contrast
                // file was rejected.
                reader.EndReading();
                UpdateView();
                OnFileLoaded(null);
            }
        }

        /// <summary>
        /// save and action log
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveAsConllFormat(Object sender, RoutedEventArgs e)
        {
            // Writes every sentence of the main file, including edits, and a matching action log,
            // with both existing files overwritten.
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.Title = "Save the new conll file as";
            saveDialog.FileName = "conll.txt";
            if ((bool)!saveDialog.ShowDialog())
            {
                return;
            }
            String fileName = saveDialog.FileName;
            using (StreamWriter sw = new StreamWriter(fileName, false, System.Text.Encoding.UTF8))
            using (StreamWriter log = new StreamWriter(fileName + ".changelog", false, System.Text.Encoding.UTF8))
            {
                foreach (DependencySentence s in Sentences)
                {
                    sw.WriteLine(s.ToConllString());
                    // Flushing after each sentence keeps the output written so far on disk even if
                    // a later sentence throws; exceptions here are not caught.
                    sw.Flush();
                    log.WriteLine(s.ToActionString());
                    log.Flush();
                }
                sw.Flush();
                sw.Close();
                log.Flush();
                log.Close();
            }
        }

        /// <summary>
        /// move to the previous sentence
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Previous(Object sender, RoutedEventArgs e)
        {
            // The upper bound check also covers an empty list, where _index is 0 and nothing
            // moves.
            if (_index > 0 && _index < Sentences.Count)
            {
                --_index;
                this.UpdateView();
            }
        }

        /// <summary>
        /// goto a certain sentence
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Goto(Object sender, RoutedEventArgs e)
        {
            // Without sentences there is no valid range to offer.
            if (Sentences.Count == 0)
            {
                MessageBox.Show("Empyty sentences.\nPlease read conll file first.");
                return;
            }
            // The dialog starts with the current index, formatted without culture-specific digits.
            InputDialog inputter = new InputDialog(_index.ToString(CultureInfo.InvariantCulture));
            inputter.Title = "Goto sentence index (from " + 0 + " to " + (Sentences.Count - 1) + ")";
            // Accepts only an integer from 0 to Count - 1; choosing the current index does
            // nothing.
            if (inputter.ShowDialog() == true)
            {
                int n;
                if (!int.TryParse(inputter.Text, out n))
                {
                    MessageBox.Show("Please input an interger.");
                    return;
                }
                if (n < 0 || n >= Sentences.Count)
                {
                    MessageBox.Show("Invalid interger.\nPlease input from " + 0 + " to " + (Sentences.Count - 1));
                    return;
                }
                if (_index == n)
                {
                    return;
                }
                _index = n;
                UpdateView();
            }
        }

        /// <summary>
        /// Dialog-free version of Goto for callers holding this window; it shows the same range
        /// message for an invalid index.
        /// </summary>
        public void GotoIndex(Int32 index)
        {
            if (index < 0 || index >= Sentences.Count)
            {
                MessageBox.Show("Invalid interger.\nPlease input from " + 0 + " to " + (Sentences.Count - 1));
                return;
            }
            if (_index == index)
            {
                return;
            }
            _index = index;
            UpdateView();
        }

        /// <summary>
        /// move to the next sentece
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Next(Object sender, RoutedEventArgs e)
        {
            // With an empty list Count - 1 is -1, so the check fails and nothing moves; at the
            // last sentence it stops too.
            if (_index < Sentences.Count - 1)
            {
                ++_index;
                this.UpdateView();
            }
        }

        /// <summary>
        /// update the view according the flag _showTypeTree and current sentence
        /// </summary>
        private void UpdateView()
        {
            // Exactly one panel is visible; the menu item offers switching to the other one.
            _sentencePanel.Visibility = !_showTypeTree ? Visibility.Visible : Visibility.Hidden;
            _treePanel.Visibility = _showTypeTree ? Visibility.Visible : Visibility.Hidden;
            _viewTypeMeunItem.Header = _showTypeTree ? "Show Horizontal View" : "Show Tree View";
            this.UpdateActionList(null, null);
            // Zero-based index against the total, so the first of five sentences shows "0/5".
            _indexMenuItem.Header = _index + "/" + this.Sentences.Count;

            if (_index < 0 || _index >= Sentences.Count)
            {
                _sentencePanel.DependencyPanel.Sentence = null;
                _treePanel.DependencyPanel.Sentence = null;
                return;
            }
            _textBlock.Text = Sentences[_index].ToString();
            // Only the visible panel receives the current sentence; the hidden one keeps its old
            // sentence until ChangeViewType calls this method again with the flag flipped.
            if (_showTypeTree)
            {
                _treePanel.DependencyPanel.Sentence = Sentences[_index];
            }
            else
            {
                _sentencePanel.DependencyPanel.Sentence = Sentences[_index];
                SentencePanel p = _sentencePanel.DependencyPanel as SentencePanel;
                // Only the horizontal panel shows contrast data; when ContrastSentences is empty
                // the index check fails and the contrast is cleared.
                if (p != null)
                {
                    if (_index >= 0 && _index < ContrastSentences.Count)
                    {
                        p.ContrastSentence = ContrastSentences[_index];
                    }
                    else
                    {
                        p.ContrastSentence = null;
                    }
                }
            }
        }

        /// <summary>
        /// show graph with original size
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowOriginal(Object sender, RoutedEventArgs e)
        {
            // Resets the zoom of whichever canvas is visible.
            CurrentCanvas.Scale = 1.0;
        }

        /// <summary>
        /// show smaller graph
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowSmaller(Object sender, RoutedEventArgs e)
        {
            // Steps the zoom of the visible canvas by 0.1, so 1.0 becomes 0.9.
            CurrentCanvas.Scale -= 0.1;
        }

        /// <summary>
        /// show larger graph
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowLarger(Object sender, RoutedEventArgs e)
        {
            // Steps the zoom of the visible canvas up by 0.1, so 1.0 becomes 1.1.
            CurrentCanvas.Scale += 0.1;
        }

        /// <summary>
        /// change view type
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeViewType(Object sender, RoutedEventArgs e)
        {
            // UpdateView must follow so the newly visible panel gets the current sentence.
            _showTypeTree = !_showTypeTree;
            this.UpdateView();
        }

        /// <summary>
        /// The canvas matching _showTypeTree, which is the one currently visible, so zoom, export
        /// and undo act on what the user sees.
        /// </summary>
        private DependencyScrollCanvas CurrentCanvas
        {
            get
            {
                if (!_showTypeTree)
                {
                    return _sentencePanel;
                }
                return _treePanel;
            }
        }

        /// <summary>
        /// Works on the sentence shown in the visible panel, which is the same object as
        /// Sentences[_index].
        /// </summary>
        private void UnDo(Object sender, RoutedEventArgs e)
        {
            if (this.CurrentCanvas.DependencyPanel.Sentence != null && this.CurrentCanvas.DependencyPanel.Sentence.CanUnDo())
            {
                this.CurrentCanvas.DependencyPanel.Sentence.UnDo();
                // Redraw this panel, then raise SentenceChanged so the other panel, the action
                // counter and any search window update too.
                this.CurrentCanvas.DependencyPanel.UpdateControl();
                this.CurrentCanvas.DependencyPanel.OnSentenceChanged(null);
            }
        }

        /// <summary>
        /// Mirror of UnDo, moving forward through the sentence's recorded actions.
        /// </summary>
        private void ReDo(Object sender, RoutedEventArgs e)
        {
            if (this.CurrentCanvas.DependencyPanel.Sentence != null && this.CurrentCanvas.DependencyPanel.Sentence.CanReDo())
            {
                this.CurrentCanvas.DependencyPanel.Sentence.ReDo();
                this.CurrentCanvas.DependencyPanel.UpdateControl();
                this.CurrentCanvas.DependencyPanel.OnSentenceChanged(null);
            }
        }

        private void ShowAbout(Object sender, RoutedEventArgs e)
        {
            AboutWindow wnd = new AboutWindow();
            // Opened modally and owned by this window, so it stays on top and off the taskbar.
            wnd.Owner = this;
            wnd.ShowInTaskbar = false;
            wnd.ShowDialog();
        }

        /// <summary>
        /// Opens the help page with the system's default handler; any failure to start it is
        /// silently ignored.
        /// </summary>
        private void GetHelp(Object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("http://tools.example/dependency-viewer/help.html");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each call opens a new non-modal search window and subscribes it to both panels' edits
        /// and to file loads; these subscriptions are not removed here when the window closes.
        /// </summary>
        private void ShowSearchWindow(Object sender, RoutedEventArgs e)
        {
            SearchWindow wnd = new SearchWindow(this);
            this._sentencePanel.DependencyPanel.SentenceChanged += wnd.UpdateAll;
            this._treePanel.DependencyPanel.SentenceChanged += wnd.UpdateAll;
            this.FileLoaded += wnd.UpdateAll;
            wnd.Show();
        }

        /// <summary>
        /// The statistics window gets this window to read its data from and is shown modally.
        /// </summary>
        private void Statistic(Object sender, RoutedEventArgs e)
        {
            StatisticWindow wnd = new StatisticWindow(this);
            wnd.Owner = this;
            wnd.ShowInTaskbar = false;
            wnd.ShowDialog();
        }
        #endregion

    }
}
