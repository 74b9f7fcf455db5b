/*
 * Compares two parallel lists of dependency-parsed sentences taken from the main window, treating
 * the main list as parser output and the contrast list as the gold standard, and shows attachment
 * scores plus per-tag and per-label tables. Setting MainWindow, and construction, both run
 * UpdateView, which rebuilds everything from scratch on each call. UpdateView walks every word
 * pair once, updates overall counters itself and hands the same pair to EvaluateWordPosTag and
 * EvaluateWordLabel to fill two dictionaries. It then turns those counters into a summary text,
 * two data-grid tables and a tab-separated copy kept in _clipboardString for the copy button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using Microsoft.Win32;

namespace DependencyViewer.Statistic
{
    /// <summary>
    /// EvaluationGrid.xaml 的交互逻辑
    /// </summary>
    public partial class EvaluationGrid : Grid
    {
        /// <summary>
        /// Per-CPOSTAG counters, keyed by the output word's tag; a node is only created right
        /// before its Count is incremented, so Count is at least 1 for every stored node.
        /// </summary>
        internal class PosTagNode
        {
            public int Count;
            public int RightHeadCount;
            public int RightLabelCount;
            public int BothRightCount;
            public int BothWrongCount;
        }

        /// <summary>
        /// Per-DEPREL counters: GoldCount counts the label on contrast words, OutCount on output
        /// words, and CorrectCount counts words where both sides carry this same label, with no
        /// regard to the head.
        /// </summary>
        internal class LabelNode
        {
            public int GoldCount;
            public int OutCount;
            public int CorrectCount;
        }

        private MainWindow _mainWindow;
        /// <summary>
        /// The getter is private, so only this class reads the window back; every assignment
        /// recomputes the view at once.
        /// </summary>
        public MainWindow MainWindow
        {
            private get { return _mainWindow; }
            set
            {
                _mainWindow = value;
                UpdateView();
            }
        }

        /// <summary>
        /// Tab-separated report rebuilt by UpdateView and copied by CopyToClipBoard; it stays empty
        /// when UpdateView returns early, so the copy button then copies an empty string.
        /// </summary>
        String _clipboardString;

        public EvaluationGrid()
        {
            InitializeComponent();
            // MainWindow is still null here, so the first view only shows the "not set" message
            // until the property is assigned.
            UpdateView();
        }

        private void UpdateView()
        {
            // Columns and items are cleared first because they are re-added below; without this
            // each refresh would append a duplicate set of columns and rows.
            _clipboardString = "";
            _posTagDataGrid.Columns.Clear();
            _posTagDataGrid.Items.Clear();
            _labelDataGrid.Columns.Clear();
            _labelDataGrid.Items.Clear();

            if (this.MainWindow == null)
            {
                _evaluationPanel.Visibility = Visibility.Collapsed;
                _denpendencyTitleTextBox.Text = "MainWindow is not set.";
                return;
            }

            List<IO.DependencySentence> sentences = this.MainWindow.Sentences;
            List<IO.DependencySentence> contrastSentences = this.MainWindow.ContrastSentences;

            _denpendencyTitleTextBox.Text = sentences.Count == 0 ? "There is no sentences" : this.MainWindow.DependencyFileName;
            _contrastTilteTextBox.Text = "Contrast: " + ((contrastSentences.Count == 0) ? "There is no sentences" : this.MainWindow.ContrastDependencyFileName);

            // Both files must have sentences before any scoring; the loop below also relies on the
            // contrast list having at least as many sentences as the main list, and each contrast
            // sentence at least as many words.
            if (sentences.Count == 0 || contrastSentences.Count == 0)
            {
                _evaluationPanel.Visibility = Visibility.Collapsed;
                return;
            }
            _evaluationPanel.Visibility = Visibility.Visible;

            #region Evaluate

            // Each count below is over word pairs; the PunctuationIgnoring variants count the same
            // matches but only for words whose output CPOSTAG is not "PU".
            int totalWordCount = 0;

            int totalPunctuationCount = 0;
            int totalRightHeadCount = 0;
            int totalRightHeadAndLabelCount = 0;
            int totalRHALCIgnoringPunctuation = 0;
            int totalRHCIgnoringPunctuation = 0;

            Dictionary<string, PosTagNode> posTagDict = new Dictionary<string, PosTagNode>();
            Dictionary<string, LabelNode> labelDict = new Dictionary<string, LabelNode>();

            for (int sentenceIndex = 0; sentenceIndex < sentences.Count; sentenceIndex++)
            {
                IO.DependencySentence sentence = sentences[sentenceIndex];
                IO.DependencySentence contrastSentence = contrastSentences[sentenceIndex];
                // Index 0 is skipped, so each sentence is scored from its second entry; words are
                // paired strictly by position, not by form.
                for (int wordIndex = 1; wordIndex < sentence.Length; wordIndex++)
                {
                    IO.DependencyWord word = sentence[wordIndex];
                    IO.DependencyWord contrastWord = contrastSentence[wordIndex];

                    totalWordCount++;

                    bool isPunc = false;
                    // Punctuation is judged only from the output side's CPOSTAG, so a word tagged
                    // differently in the contrast file does not change this decision.
                    if (word.CPosTag == "PU")
                    {
                        isPunc = true;
                        // Subtracted from totalWordCount to give the denominator of the
                        // punctuation-ignored scores.
                        totalPunctuationCount++;
                    }

                    if (word.HeadIndex == contrastWord.HeadIndex)
                    {
                        totalRightHeadCount++;

                        if (!isPunc)
                        {
                            totalRHCIgnoringPunctuation++;
                        }

                        // The label only counts toward the labeled score when the head already
                        // matches, so totalRightHeadAndLabelCount never exceeds
                        // totalRightHeadCount.
                        if (word.DepRel == contrastWord.DepRel)
                        {
                            totalRightHeadAndLabelCount++;
                            if (!isPunc)
                            {
                                totalRHALCIgnoringPunctuation++;
                            }
                        }
                    }

                    // Both helpers receive the same pair independently of the head checks above
                    // and keep their own per-tag and per-label tallies.
                    this.EvaluateWordPosTag(posTagDict, word, contrastWord);
                    this.EvaluateWordLabel(labelDict, word, contrastWord);

                }
            }

            
            string contentString = "";

            // Example: 10 words, 2 of them "PU", 8 right heads (1 of them a "PU" word) and 6 right
            // heads with right labels gives LAS 6 / 10 = 60.00 % and UAS 8 / 10 = 80.00 %, while
            // the punctuation-ignored UAS is 7 / 8 = 87.50 %.
            contentString += "Labeled attachment score: " + totalRightHeadAndLabelCount + " / " + totalWordCount + " * 100 = " + String.Format("{0:F2}", (double)totalRightHeadAndLabelCount * 100 / totalWordCount) + " %\n";
            contentString += "Unlabeled attachment score: " + totalRightHeadCount + " / " + totalWordCount + " * 100 = " + String.Format("{0:F2}", (double)totalRightHeadCount * 100 / totalWordCount) + " %\n";
            contentString += "\n";
            contentString += "Evaluation with punctuations ingnored (may only be suitable for conll format):\n";
            contentString += "Labeled attachment score: " + totalRHALCIgnoringPunctuation + " / " + (totalWordCount - totalPunctuationCount) + " * 100 = " + String.Format("{0:F2}", (double)totalRHALCIgnoringPunctuation * 100 / (totalWordCount - totalPunctuationCount)) + " %\n";
            contentString += "Unlabeled attachment score: " + totalRHCIgnoringPunctuation + " / " + (totalWordCount - totalPunctuationCount) + " * 100 = " + String.Format("{0:F2}", (double)totalRHCIgnoringPunctuation * 100 / (totalWordCount - totalPunctuationCount)) + " %";

            _contentTextBox.Text = contentString;


            // Each Binding path must match a property name of the anonymous row objects added
            // below; the trailing underscore marks the percentage variant of a count.
            _posTagDataGrid.Columns.Add(new DataGridTextColumn { Header = "PosTag", Binding = new Binding("PosTag") });
            _posTagDataGrid.Columns.Add(new DataGridTextColumn { Header = "Count", Binding = new Binding("Count") });
            _posTagDataGrid.Columns.Add(new DataGridTextColumn { Header = "RigthHead", Binding = new Binding("RightHead") });
            _posTagDataGrid.Columns.Add(new DataGridTextColumn { Header = "RigthHead%", Binding = new Binding("RightHead_") });
            _posTagDataGrid.Columns.Add(new DataGridTextColumn { Header = "RightLabel", Binding = new Binding("RightLabel") });
            _posTagDataGrid.Columns.Add(new DataGridTextColumn { Header = "RightLabel%", Binding = new Binding("RightLabel_") });
            _posTagDataGrid.Columns.Add(new DataGridTextColumn { Header = "BothRight", Binding = new Binding("BothRight") });
            _posTagDataGrid.Columns.Add(new DataGridTextColumn { Header = "BothRight%", Binding = new Binding("BothRight_") });
            _posTagDataGrid.Columns.Add(new DataGridTextColumn { Header = "BothWrong", Binding = new Binding("BothWrong") });
            _posTagDataGrid.Columns.Add(new DataGridTextColumn { Header = "BothWrong%", Binding = new Binding("BothWrong_") });
            foreach (KeyValuePair<string, PosTagNode> entry in posTagDict)
            {
                // Percentages are preformatted strings with two decimals; the "NaN" branch cannot
                // fire here since every stored node has a nonzero Count.
                _posTagDataGrid.Items.Add(new
                {
                    PosTag = entry.Key,
                    Count = entry.Value.Count,
                    RightHead = entry.Value.RightHeadCount,
                    RightHead_ = entry.Value.Count == 0 ? "NaN" : String.Format("{0:F2}", (double)entry.Value.RightHeadCount * 100 / entry.Value.Count),
                    RightLabel = entry.Value.RightLabelCount,
                    RightLabel_ = entry.Value.Count == 0 ? "NaN" : String.Format("{0:F2}", (double)entry.Value.RightLabelCount * 100 / entry.Value.Count),
                    BothRight = entry.Value.BothRightCount,
                    BothRight_ = entry.Value.Count == 0 ? "NaN" : String.Format("{0:F2}", (double)entry.Value.BothRightCount * 100 / entry.Value.Count),
                    BothWrong = entry.Value.BothWrongCount,
                    BothWrong_ = entry.Value.Count == 0 ? "NaN" : String.Format("{0:F2}", (double)entry.Value.BothWrongCount * 100 / entry.Value.Count),
                });
            }


            // Recall divides CorrectCount by GoldCount and precision divides it by OutCount, each
            // as a percentage.
            _labelDataGrid.Columns.Add(new DataGridTextColumn { Header = "Label", Binding = new Binding("Label") });
            _labelDataGrid.Columns.Add(new DataGridTextColumn { Header = "Gold", Binding = new Binding("Gold") });
            _labelDataGrid.Columns.Add(new DataGridTextColumn { Header = "Correct", Binding = new Binding("Correct") });
            _labelDataGrid.Columns.Add(new DataGridTextColumn { Header = "Out", Binding = new Binding("Out") });
            _labelDataGrid.Columns.Add(new DataGridTextColumn { Header = "Recall%", Binding = new Binding("Recall") });
            _labelDataGrid.Columns.Add(new DataGridTextColumn { Header = "Precision%", Binding = new Binding("Precision") });
            foreach (KeyValuePair<string, LabelNode> entry in labelDict)
            {
                // A label seen only on one side has a zero GoldCount or OutCount, so its recall or
                // precision is shown as "NaN" instead of dividing by zero.
                _labelDataGrid.Items.Add(new
                    {
                        Label = entry.Key,
                        Gold = entry.Value.GoldCount,
                        Correct = entry.Value.CorrectCount,
                        Out = entry.Value.OutCount,
                        Recall = entry.Value.GoldCount == 0 ? "NaN" : String.Format("{0:F2}", (double)entry.Value.CorrectCount * 100 / entry.Value.GoldCount),
                        Precision = entry.Value.OutCount == 0 ? "NaN" : String.Format("{0:F2}", (double)entry.Value.CorrectCount * 100 / entry.Value.OutCount)
                    });
            }
            #endregion
            #region ClipBoardString
            // The clipboard text repeats the summary and both tables as tab-separated lines, with
            // rows in the same dictionary enumeration order as the grids.
            this._clipboardString += "Evaluation of \"" + this.MainWindow.DependencyFileName + "\"\n"
                                    + "vs. gold file \"" + this.MainWindow.ContrastDependencyFileName + "\"\n"
                                    + "\n" 
                                    + contentString 
                                    + "\n\n\n"
                                    + "Distribution over CPOSTAGs\n\n"
                                    + "PosTag\tCount\tRigthHead\tRigthHead%\tRightLabel\tRightLabel%\tBothRight\tBothRight%\tBothWrong\tBothWrong%\n";
            foreach (KeyValuePair<string, PosTagNode> entry in posTagDict)
            {
                this._clipboardString += entry.Key + "\t";
                this._clipboardString += entry.Value.Count + "\t";
                this._clipboardString += entry.Value.RightHeadCount + "\t";
                this._clipboardString += (entry.Value.Count == 0 ? "NaN" : String.Format("{0:F2}", (double)entry.Value.RightHeadCount * 100 / entry.Value.Count)) + "\t";
                this._clipboardString += entry.Value.RightLabelCount + "\t";
                this._clipboardString += (entry.Value.Count == 0 ? "NaN" : String.Format("{0:F2}", (double)entry.Value.RightLabelCount * 100 / entry.Value.Count)) + "\t";
                this._clipboardString += entry.Value.BothRightCount + "\t";
                this._clipboardString += (entry.Value.Count == 0 ? "NaN" : String.Format("{0:F2}", (double)entry.Value.BothRightCount * 100 / entry.Value.Count)) + "\t";
                this._clipboardString += entry.Value.BothWrongCount + "\t";
                this._clipboardString += (entry.Value.Count == 0 ? "NaN" : String.Format("{0:F2}", (double)entry.Value.BothWrongCount * 100 / entry.Value.Count)) + "\n";
            }

            this._clipboardString += "\n\n";

            this._clipboardString += "Precision and recall of DEPREL\n\n"
                                    + "Label\tGold\tCorrect\tOut\tRecall%\tPrecision%\n";
            foreach (KeyValuePair<string, LabelNode> entry in labelDict)
            {
                this._clipboardString += entry.Key + "\t";
                this._clipboardString += entry.Value.GoldCount + "\t";
                this._clipboardString += entry.Value.CorrectCount + "\t";
                this._clipboardString += entry.Value.OutCount + "\t";
                this._clipboardString += (entry.Value.GoldCount == 0 ? "NaN" : String.Format("{0:F2}", (double)entry.Value.CorrectCount * 100 / entry.Value.GoldCount)) + "\t";
                this._clipboardString += (entry.Value.OutCount == 0 ? "NaN" : String.Format("{0:F2}", (double)entry.Value.CorrectCount * 100 / entry.Value.OutCount)) + "\n";
            }
            #endregion
        }

        /// <summary>
        /// Tallies one word pair under the output word's CPOSTAG; a pair with only one of head and
        /// label right adds to neither BothRight nor BothWrong, so BothRight plus BothWrong can be
        /// less than Count.
        /// </summary>
        private void EvaluateWordPosTag(Dictionary<string, PosTagNode> posDict, IO.DependencyWord word, IO.DependencyWord contrastWord)
        {
            PosTagNode info = null;
            // TryGetValue leaves info null when the tag is absent, which triggers the
            // create-and-add path.
            posDict.TryGetValue(word.CPosTag, out info);
            if (info == null)
            {
                info = new PosTagNode();
                posDict.Add(word.CPosTag, info);
            }

            info.Count++;

            bool rightHead = false;
            bool rightLabel = false;
            if (word.HeadIndex == contrastWord.HeadIndex)
            {
                rightHead = true;
                info.RightHeadCount++;
            }
            if (word.DepRel == contrastWord.DepRel)
            {
                rightLabel = true;
                info.RightLabelCount++;
            }
            // Example: head 3 vs 3 and label "SBJ" vs "OBJ" increments Count and RightHeadCount
            // only; head 3 vs 5 with "SBJ" vs "OBJ" increments Count and BothWrongCount.
            if (rightHead)
            {
                if (rightLabel)
                {
                    info.BothRightCount++;
                }
            }
            if (!rightHead && !rightLabel)
            {
                info.BothWrongCount++;
            }
        }

        /// <summary>
        /// Registers both the output label and the contrast label so that each has a node, even a
        /// label that only ever appears on one side.
        /// </summary>
        private void EvaluateWordLabel(Dictionary<string, LabelNode> labelDict, IO.DependencyWord word, IO.DependencyWord contrastWord)
        {
            LabelNode labelInfo = null;
            LabelNode contrastLabelInfo = null;
            labelDict.TryGetValue(word.DepRel, out labelInfo);
            if (labelInfo == null)
            {
                labelInfo = new LabelNode();
                labelDict.Add(word.DepRel, labelInfo);
            }
            labelDict.TryGetValue(contrastWord.DepRel, out contrastLabelInfo);
            if (contrastLabelInfo == null)
            {
                contrastLabelInfo = new LabelNode();
                labelDict.Add(contrastWord.DepRel, contrastLabelInfo);
            }

            // The same key always yields the same node, so comparing references here is the same
            // as comparing the two label strings.
            if (labelInfo == contrastLabelInfo)
            {
                labelInfo.GoldCount++;
                labelInfo.OutCount++;
                labelInfo.CorrectCount++;
            }
            else
            {
                // Example: output "SBJ" against contrast "OBJ" adds 1 to OBJ's GoldCount and 1 to
                // SBJ's OutCount, with no CorrectCount for either.
                contrastLabelInfo.GoldCount++;
                labelInfo.OutCount++;
            }
        }

        /// <summary>
        /// Copies the report text built by the last UpdateView; any exception from the clipboard is
        /// shown as a message box rather than propagated.
        /// </summary>
        private void CopyToClipBoard(object sender, RoutedEventArgs e)
        {
            try
            {
                Clipboard.SetText(this._clipboardString);
                MessageBox.Show("Text has been copied to clipboard.");
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }
    }
}
