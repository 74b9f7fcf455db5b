/*
 * Shows statistics for a list of dependency sentences: sentence, word, POS tag and label counts,
 * two averages, and four frequency tables. Setting either Sentences or FileName reruns UpdateView,
 * which clears all four data grids, computes every count in one pass over the words and refills
 * the grids. That same pass also builds a tab-separated text report that the copy button puts on
 * the clipboard. The constructor calls UpdateView before any data is set, so the control starts
 * out showing the empty message. Assigning FileName and then Sentences therefore recomputes
 * everything twice.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System;
using DependencyViewer.IO;

namespace DependencyViewer.Statistic
{
    /// <summary>
    /// Interaction logic for StatisticGrid.xaml
    /// </summary>
    public partial class StatisticGrid : Grid
    {
        public StatisticGrid()
        {
            InitializeComponent();
            UpdateView();
        }

        /// <summary>
        /// Null is accepted and treated like an empty list by UpdateView.
        /// </summary>
        private List<DependencySentence> _sentences;
        public List<DependencySentence> Sentences
        {
            get
            {
                return _sentences;
            }
            set
            {
                _sentences = value;
                UpdateView();
            }
        }

        /// <summary>
        /// Used only as the message text and the clipboard header, yet changing it still reruns the
        /// full computation.
        /// </summary>
        private string _fileName;
        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
                UpdateView();
            }
        }

        /// <summary>
        /// Holds the report from the last UpdateView. It is reset at the start of every run, so
        /// with no sentences the copy button copies an empty string.
        /// </summary>
        string _clipboardString;
        private void UpdateView()
        {
            _clipboardString = "";
            // Grids are cleared before the empty check so tables from earlier data never stay
            // visible. Rows are added through Items directly, which requires that no ItemsSource
            // is set on these grids.
            _posTagDataGrid.Columns.Clear();
            _posTagDataGrid.Items.Clear();
            _labelDataGrid.Columns.Clear();
            _labelDataGrid.Items.Clear();
            _sentenceLengthDataGrid.Columns.Clear();
            _sentenceLengthDataGrid.Items.Clear();
            _dependencyLengthDataGrid.Columns.Clear();
            _dependencyLengthDataGrid.Items.Clear();

            // Returning here also keeps the averages below from dividing by a sentence count of
            // zero.
            if (Sentences == null || Sentences.Count == 0)
            {
                _messageGrid.Background = Brushes.LightPink;
                _messageTextBox.Text = "There is no sentences for statistic";
                _statisticPanel.Visibility = Visibility.Hidden;
                return;
            }
            else
            {
                _messageGrid.Background = Brushes.LightBlue;
                _messageTextBox.Text = FileName;
                _statisticPanel.Visibility = Visibility.Visible;
            }

            int wordCount = 0, sumDepLen = 0;
            // SortedDictionary keeps keys ordered, so tags and labels are listed in string order
            // and lengths in ascending order.
            SortedDictionary<string, int> posTagCount = new SortedDictionary<string, int>();
            SortedDictionary<string, int> labelCount = new SortedDictionary<string, int>();
            SortedDictionary<int, int> sentenceLengthCount = new SortedDictionary<int, int>();
            SortedDictionary<int, int> dependencyLengthCount = new SortedDictionary<int, int>();

            foreach (var sentence in Sentences)
            {
                // The word count for a sentence is one less than its Length. For example, Length 6
                // adds 5 words, at indices 1 to 5. Index 0 is never read by the loop below.
                int len = sentence.Length - 1;
                wordCount += len;
                if (sentenceLengthCount.ContainsKey(len)) ++sentenceLengthCount[len];
                else sentenceLengthCount.Add(len, 1);
                for (int i = 1; i <= len; ++i)
                {
                    DependencyWord word = sentence[i];
                    string posTag = word.CPosTag;
                    string depRel = word.DepRel;
                    // Distance between a word and its head, in positions. For example, Id 4 with
                    // HeadIndex 1 gives 3, and a HeadIndex of 0 gives the word's own Id.
                    int depLen = Math.Abs(word.HeadIndex - word.Id);
                    sumDepLen += depLen;
                    // A null CPosTag or DepRel would make these SortedDictionary lookups throw.
                    if (posTagCount.ContainsKey(posTag)) ++posTagCount[posTag];
                    else posTagCount.Add(posTag, 1);
                    if (labelCount.ContainsKey(depRel)) ++labelCount[depRel];
                    else labelCount.Add(depRel, 1);
                    if (dependencyLengthCount.ContainsKey(depLen)) ++dependencyLengthCount[depLen];
                    else dependencyLengthCount.Add(depLen, 1);
                }
            }
            int sentenceCount = Sentences.Count;
            string contentString = "";
            contentString += "Sentence count: " + sentenceCount + "\n";
            contentString += "Word count: " + wordCount + "\n";
            contentString += "PosTag count: " + posTagCount.Keys.Count + "\n";
            contentString += "Dependency label count: " + labelCount.Keys.Count + "\n";
            // Averages use floating division and four decimals. Sentences with 5, 7 and 9 words
            // give 21 / 3 = 7.0000. The dependency average divides by the word count, not by the
            // sentence count.
            contentString += "Average sentence length: " + string.Format("{0:F4}", (1.0 * wordCount / sentenceCount)) + "\n";
            contentString += "Average dependency length: " + string.Format("{0:F4}", (1.0 * sumDepLen / wordCount));
            _contentTextBox.Text = contentString;

            // Each grid gets two text columns bound by property name. The binding paths must match
            // the property names of the anonymous row objects added below.
            _posTagDataGrid.Columns.Add(new DataGridTextColumn() { Header = "PosTag", Binding = new Binding("PosTag") });
            _posTagDataGrid.Columns.Add(new DataGridTextColumn() { Header = "Count", Binding = new Binding("Count") });
            foreach (var kvp in posTagCount)
            {
                _posTagDataGrid.Items.Add(new { PosTag = kvp.Key, Count = kvp.Value });
            }

            _labelDataGrid.Columns.Add(new DataGridTextColumn() { Header = "Dependency Label", Binding = new Binding("Label") });
            _labelDataGrid.Columns.Add(new DataGridTextColumn() { Header = "Count", Binding = new Binding("Count") });
            foreach (var kvp in labelCount)
            {
                _labelDataGrid.Items.Add(new { Label = kvp.Key, Count = kvp.Value });
            }

            // Keys here are word counts per sentence, the len values computed in the loop, not the
            // raw sentence Length.
            _sentenceLengthDataGrid.Columns.Add(new DataGridTextColumn() { Header = "Sentence Length", Binding = new Binding("Length") });
            _sentenceLengthDataGrid.Columns.Add(new DataGridTextColumn() { Header = "Count", Binding = new Binding("Count") });
            foreach (var kvp in sentenceLengthCount)
            {
                _sentenceLengthDataGrid.Items.Add(new { Length = kvp.Key, Count = kvp.Value });
            }

            _dependencyLengthDataGrid.Columns.Add(new DataGridTextColumn() { Header = "Dependency Length", Binding = new Binding("Length") });
            _dependencyLengthDataGrid.Columns.Add(new DataGridTextColumn() { Header = "Count", Binding = new Binding("Count") });
            foreach (var kvp in dependencyLengthCount)
            {
                _dependencyLengthDataGrid.Items.Add(new { Length = kvp.Key, Count = kvp.Value });
            }

            // The report repeats the summary and lists each table under its heading as
            // tab-indented key and count lines. Sentence lengths follow the average sentence
            // length line, and dependency lengths follow the average dependency length line.
            _clipboardString += "Statistic for file: " + FileName + "\n\n";
            _clipboardString += "Sentence count: " + sentenceCount + "\nWord count: " + wordCount + "\nPosTag count: " + posTagCount.Keys.Count + "\n";
            foreach(var kvp in posTagCount)
            {
                _clipboardString += "\t" + kvp.Key + "\t" + kvp.Value + "\n";
            }
            _clipboardString += "Dependency label count: " + labelCount.Keys.Count + "\n";
            foreach (var kvp in labelCount)
            {
                _clipboardString += "\t" + kvp.Key + "\t" + kvp.Value + "\n";
            }
            _clipboardString += "Average sentence length: " + string.Format("{0:F4}", (1.0 * wordCount / sentenceCount)) + "\n";
            foreach (var kvp in sentenceLengthCount)
            {
                _clipboardString += "\t" + kvp.Key + "\t" + kvp.Value + "\n";
            }
            _clipboardString += "Average dependency length: " + string.Format("{0:F4}", (1.0 * sumDepLen / wordCount)) + "\n";
            foreach (var kvp in dependencyLengthCount)
            {
                _clipboardString += "\t" + kvp.Key + "\t" + kvp.Value + "\n";
            }
        }

        /// <summary>
        /// Any exception from the clipboard is caught and its message shown, so a failed copy never
        /// leaves this handler.
        /// </summary>
        private void CopyToClipBoard(object sender, RoutedEventArgs e)
        {
            try
            {
                Clipboard.SetText(_clipboardString);
                MessageBox.Show("Text has been copied to clipboard.");
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
