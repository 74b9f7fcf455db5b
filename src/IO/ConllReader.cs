/*
 * Reads CoNLL-X text one sentence at a time. Blank lines separate sentences, and each line holds
 * one word as tab-separated columns. StartReading must be called before NextSentence, which
 * returns null when no reader is open or at end of file. Each sentence gets a synthetic root at
 * index 0. Head links and child lists are resolved only after all words are parsed, so a head may
 * refer to a later word.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DependencyViewer.IO
{
    internal abstract class DependencyReader
    {
        /// <summary>
        /// Count of lines consumed so far, used for error positions. It is -1 while no file is
        /// open.
        /// </summary>
        protected int CurrentLineIndex = -1;
        protected StreamReader Reader;

        public abstract DependencySentence NextSentence();

        /// <summary>
        /// Opens the file with the named encoding and resets the line counter to 0.
        /// </summary>
        public void StartReading(string connFileName, string encoding = "utf-8")
        {
            Reader = new StreamReader(connFileName, System.Text.Encoding.GetEncoding(encoding));
            CurrentLineIndex = 0;
        }

        public void EndReading()
        {
            if (Reader != null) Reader.Close();
            Reader = null;
            CurrentLineIndex = -1;
        }
    }

    /// <summary>
    /// 输入为Conll-X格式。
    /// </summary>
    internal class ConllReader : DependencyReader
    {
        public override DependencySentence NextSentence()
        {
            if (Reader == null) return null;
            string line = null;
            // Skips any run of blank or whitespace-only lines before a sentence starts.
            do
            {
                line = Reader.ReadLine();
                CurrentLineIndex++;
                if (line == null) return null;
            } while (line.Trim() == "");
            var lines = new List<string> { line };
            while (true)
            {
                line = Reader.ReadLine();
                CurrentLineIndex++;
                // The sentence ends at the next blank line or at end of file. The terminating line
                // is counted either way.
                if (line == null || line.Trim() == "") break;
                lines.Add(line);
            }
            var sentence = new DependencySentence();
            sentence.AddWord(new DependencyWord { Form = "<root>", CPosTag = "<root>", PosTag = "<root>", Id = 0 });
            var headIndexes = new int[lines.Count];
            for (var i = 0; i < lines.Count; i++)
            {
                try
                {
                    var text = lines[i];
                    // RemoveEmptyEntries merges consecutive tabs, so an empty column shifts later
                    // fields left. A line with fewer than ten fields throws and is reported below.
                    var parts = text.Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    var word = new DependencyWord();
                    word.Id = int.Parse(parts[0]);
                    word.Form = parts[1];
                    word.Lemma = parts[2];
                    word.CPosTag = parts[3];
                    word.PosTag = parts[4];
                    word.Feats = parts[5];
                    headIndexes[i] = int.Parse(parts[6]);
                    word.DepRel = parts[7];
                    word.PHead = parts[8];
                    word.PDepRel = parts[9];
                    sentence.AddWord(word);
                }
                catch (Exception ex)
                {
                    throw new SentenceParseException(ex, CurrentLineIndex - lines.Count + i);
                }
            }
            for (var i = 1; i < sentence.Length; i++)
            {
                // Word i came from line i-1, and its parsed head index selects a word by position,
                // with 0 meaning the root.
                sentence[i].Head = sentence[headIndexes[i - 1]];
            }
            // Fills each word's child list by scanning all pairs, which is quadratic in sentence
            // length. The root collects the words attached directly to it.
            foreach (var word in sentence)
            {
                foreach (var word2 in sentence)
                {
                    if (word2.Head == word)
                    {
                        word.Childs.Add(word2);
                    }
                }
            }
            return sentence;
        }
    }
}
