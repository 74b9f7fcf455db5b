/*
 * Tests SentenceMatcher on three sentences from one CoNLL text: John, Birds and a contrast parse
 * of John. Each check builds a new matcher for the query and calls IsMatch, with or without a
 * contrast sentence. xUnit makes a new class instance per test, so the constructor rereads the
 * sentences and one test's edits never reach another.
 */
using DependencyViewer.IO;
using DependencyViewer.Search;
using Xunit;

namespace DependencyViewer.Tests
{
    public class SearchTests
    {
        // The parse of "John likes big trees" with one wrong label (big) and one wrong head (trees).
        private const string Contrast =
            "1\tJohn\tjohn\tNNP\tNNP\t_\t2\tnsubj\t_\t_\n" +
            "2\tlikes\tlike\tVBZ\tVBZ\t_\t0\troot\t_\t_\n" +
            "3\tbig\tbig\tJJ\tJJ\t_\t4\tnmod\t_\t_\n" +
            "4\ttrees\ttree\tNNS\tNNS\t_\t0\tdobj\t_\t_\n";

        private readonly DependencySentence _john;
        private readonly DependencySentence _birds;
        private readonly DependencySentence _contrast;

        /// <summary>
        /// Sentences 0 and 1 are the plain inputs and 2 is the contrast parse, read in file order.
        /// </summary>
        public SearchTests()
        {
            var sentences = Conll.Read(Conll.JohnLikesBigTrees + "\n" + Conll.BirdsFly + "\n" + Contrast);
            _john = sentences[0];
            _birds = sentences[1];
            _contrast = sentences[2];
        }

        private static bool Match(string query, DependencySentence sentence, DependencySentence contrast = null)
        {
            return new SentenceMatcher(query).IsMatch(sentence, contrast);
        }

        /// <summary>
        /// Each row gives a query and whether it must match John and Birds; the empty query matches
        /// both.
        /// </summary>
        [Theory]
        [InlineData("big", true, false)]
        [InlineData("[VBZ]", true, false)]
        [InlineData("<punct>", false, true)]
        [InlineData("[NNS](-1)", true, false)]
        [InlineData("big trees", true, false)]
        [InlineData("{2,3}::", false, true)]
        [InlineData("{,3}:: [NN.*]<nsubj>", false, true)]
        [InlineData("John && trees", true, false)]
        [InlineData("fly || nothing", false, true)]
        [InlineData("-><dobj>", true, false)]
        [InlineData("", true, true)]
        public void QueriesMatchOnlyTheirSentences(string query, bool john, bool birds)
        {
            Assert.Equal(john, Match(query, _john));
            Assert.Equal(birds, Match(query, _birds));
        }

        [Fact]
        public void HeadPatternFollowsEdits()
        {
            Assert.True(Match("big->trees", _john));
            // After "big" moves to "likes", matching reads the edited head, not the one from the
            // file.
            _john.ModifyHead(_john[3], _john[2]);
            Assert.False(Match("big->trees", _john));
            Assert.True(Match("big->likes<root>", _john));
        }

        [Fact]
        public void ContrastPatternsReadTheContrastSentence()
        {
            Assert.True(Match("big#<nmod>", _john, _contrast));
            Assert.False(Match("big#<nmod>", _john, _john));
            Assert.False(Match("big#<nmod>", _john));
            // The head's own contrast pattern is checked at the contrast word's head.
            Assert.True(Match("trees->likes#likes", _john, _john));
            Assert.False(Match("trees->likes#likes", _john, _contrast));
        }

        [Fact]
        public void ErrorCountsCompareWithTheContrast()
        {
            // big has a wrong label (L), trees a wrong head (L and U).
            Assert.True(Match(":{2}:{1}", _john, _contrast));
            Assert.False(Match(":{2}:{1}", _john, _john));
            // Without a contrast sentence the counted query fails, while "::" with no counts still
            // matches.
            Assert.False(Match(":{2}:{1}", _john));
            Assert.True(Match(":{0}:{0} John", _john, _john));
            Assert.True(Match("::", _john));
        }
    }
}
