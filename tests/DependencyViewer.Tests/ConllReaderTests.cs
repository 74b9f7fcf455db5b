/*
 * Tests ConllReader on temp files: blank-line sentence splitting, the root word at index 0, head
 * and child indexes, the file line reported for a short row, and reads after a failed open. It
 * also tests that ToConllString round-trips rows and that the change log drops undone edits.
 */
using System.IO;
using System.Linq;
using DependencyViewer.IO;
using Xunit;

namespace DependencyViewer.Tests
{
    public class ConllReaderTests
    {
        [Fact]
        public void OpenConllFileReadsSentencesHeadsAndChilds()
        {
            // The leading blank line and the double blank line between sentences must not yield
            // empty sentences, so exactly two come back.
            var sentences = Conll.Read("\n" + Conll.JohnLikesBigTrees + "\n\n" + Conll.BirdsFly);

            Assert.Equal(2, sentences.Count);
            var first = sentences[0];
            // Length 5 is "<root>" plus four tokens, so each word's index equals its CoNLL id.
            Assert.Equal(5, first.Length);
            Assert.Equal("<root>", first[0].Form);
            Assert.Null(first[0].Head);
            // The root has no head and reports -1; other words report the head column as an index.
            Assert.Equal(new[] { -1, 2, 0, 4, 2 }, first.Select(w => w.HeadIndex));
            Assert.Equal(new[] { 2 }, first[0].ChildIndexes);
            // Child indexes come back in ascending order: "likes" heads John (1) and trees (4).
            Assert.Equal(new[] { 1, 4 }, first[2].ChildIndexes);
            Assert.Equal(new[] { 3 }, first[4].ChildIndexes);
            Assert.Equal("dobj", first[4].DepRel);
            // ToString joins forms with spaces and leaves out the root word.
            Assert.Equal("John likes big trees", first.ToString());
            Assert.Equal("Birds fly .", sentences[1].ToString());
        }

        [Fact]
        public void ShortRowThrowsWithItsLineInTheFile()
        {
            // File lines: 1 empty, 2 to 4 BirdsFly, 5 blank, 6 the John row, 7 a row with only
            // four columns.
            var text = "\n" + Conll.BirdsFly + "\n" + "1\tJohn\tjohn\tNNP\tNNP\t_\t2\tnsubj\t_\t_\n" + "2\tlikes\tlike\tVBZ\n";
            var path = Conll.WriteTemp(text);
            var reader = new ConllReader();
            reader.StartReading(path);
            Assert.NotNull(reader.NextSentence());
            var ex = Assert.Throws<SentenceParseException>(() => reader.NextSentence());
            reader.EndReading();
            File.Delete(path);

            Assert.Equal(7, ex.LineIndexInFile);
            Assert.Contains("at line 7", ex.Message);
        }

        [Fact]
        public void FileThatCannotBeOpenedThrowsAndCanStillBeEnded()
        {
            // As File > Open does: the reader is ended in finally, also when opening failed.
            var reader = new ConllReader();
            // The random name in the temp folder does not exist; ThrowsAny also accepts types
            // derived from IOException.
            Assert.ThrowsAny<IOException>(() => reader.StartReading(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())));
            reader.EndReading();
            // After a failed open and EndReading, NextSentence returns null instead of throwing.
            Assert.Null(reader.NextSentence());
        }

        [Fact]
        public void NextSentenceBeforeStartReadingReturnsNull()
        {
            Assert.Null(new ConllReader().NextSentence());
        }

        [Fact]
        public void SaveAsConllWritesRowsThatReadBackTheSame()
        {
            var sentences = Conll.Read(Conll.JohnLikesBigTrees + "\n" + Conll.BirdsFly);
            // As File > Save as conll writes them: each sentence followed by WriteLine's newline.
            var saved = string.Concat(sentences.Select(s => s.ToConllString() + "\n"));

            // Each sentence's rows end with a newline, and the extra newline per sentence forms
            // the blank separator line.
            Assert.Equal(Conll.JohnLikesBigTrees + "\n" + Conll.BirdsFly + "\n", saved);
            var reread = Conll.Read(saved);
            Assert.Equal(sentences.Select(s => s.ToConllString()), reread.Select(s => s.ToConllString()));
        }

        [Fact]
        public void ChangeLogListsOnlyTheEditsStillDone()
        {
            var sentence = Conll.Read(Conll.JohnLikesBigTrees)[0];
            sentence.ModifyHead(sentence[3], sentence[2]);
            sentence.ModifyDepRel(sentence[3], "advmod");
            sentence.UnDo();

            // The log is the sentence text, then one tab-separated line per edit up to
            // ActionIndex, words as index|form; the undone ModifyDepRel is gone.
            Assert.Equal("John likes big trees\n3|big\tModifyHead\t4|trees\t->\t2|likes\t\n", sentence.ToActionString());
        }
    }
}
