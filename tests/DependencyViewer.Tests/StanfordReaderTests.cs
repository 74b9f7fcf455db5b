/*
 * Tests StanfordReader on blank-line separated blocks of a tagged token line followed by typed
 * dependency lines, checking forms, tags, heads, labels and child lists. It also covers relations
 * that are out of range or self-loops and a token that no relation names.
 */
using System.IO;
using System.Linq;
using DependencyViewer.IO;
using Xunit;

namespace DependencyViewer.Tests
{
    public class StanfordReaderTests
    {
        [Fact]
        public void OpenStanfordFileReadsTagsHeadsAndChilds()
        {
            // "a/b/NN" splits at the last slash into form "a/b" and tag NN; likes-9 is out of
            // range and John-1 points at itself.
            var path = Conll.WriteTemp(
                "\nJohn/NNP likes/VBZ a/b/NN ./.\n" +
                "nsubj(likes-2, John-1)\n" +
                "root(ROOT-0, likes-2)\n" +
                "dobj(likes-2, a/b-3)\n" +
                "dep(likes-9, John-1)\n" +
                "dep(John-1, John-1)\n" +
                "\n\n" +
                "Birds/NNS fly/VBP\n" +
                "nsubj(fly-2, Birds-1)\n");
            var reader = new StanfordReader();
            reader.StartReading(path);
            var s = reader.NextSentence();
            var birds = reader.NextSentence();
            // The third call returns null because the file holds only two blocks.
            Assert.Null(reader.NextSentence());
            reader.EndReading();
            File.Delete(path);

            Assert.Equal(new[] { "<root>", "John", "likes", "a/b", "." }, s.Select(w => w.Form));
            Assert.Equal(new[] { "<root>", "NNP", "VBZ", "NN", "." }, s.Select(w => w.CPosTag));
            // John keeps head 2 from nsubj, so the bad dep lines leave it unchanged; "." gets no
            // relation and attaches to the root.
            Assert.Equal(new[] { -1, 2, 0, 2, 0 }, s.Select(w => w.HeadIndex));
            // The root's label is null, while the unattached "." gets "_".
            Assert.Equal(new[] { null, "nsubj", "root", "dobj", "_" }, s.Select(w => w.DepRel));
            Assert.Equal(new[] { 2, 4 }, s[0].ChildIndexes);
            Assert.Equal(new[] { 1, 3 }, s[2].ChildIndexes);
            Assert.Equal("Birds fly", birds.ToString());
            Assert.Equal(new[] { 1 }, birds[2].ChildIndexes);
        }
    }
}
