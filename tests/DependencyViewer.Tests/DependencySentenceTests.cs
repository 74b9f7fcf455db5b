/*
 * Tests DependencySentence edits on sentences read from CoNLL text: ModifyHead moving a word
 * between child lists, the ActionIndex and ActionCount history with undo and redo, and label and
 * tag edits. It also checks arc levels and that AddWord accepts words only in id order.
 */
using System;
using System.Linq;
using DependencyViewer.IO;
using Xunit;

namespace DependencyViewer.Tests
{
    public class DependencySentenceTests
    {
        [Fact]
        public void ModifyHeadUndoRedoKeepChildsAndHistory()
        {
            var s = Conll.Read(Conll.JohnLikesBigTrees)[0];
            var big = s[3];

            // Moving "big" (3) from trees (4) to likes (2) removes it from 4's children and places
            // it between 1 and 4 in 2's.
            s.ModifyHead(big, s[2]);
            Assert.Same(s[2], big.Head);
            Assert.Empty(s[4].Childs);
            Assert.Equal(new[] { 1, 3, 4 }, s[2].ChildIndexes);
            Assert.Equal(1, s.ActionIndex);
            Assert.True(s.CanUnDo());
            Assert.False(s.CanReDo());

            s.UnDo();
            Assert.Same(s[4], big.Head);
            Assert.Equal(new[] { 3 }, s[4].ChildIndexes);
            Assert.Equal(new[] { 1, 4 }, s[2].ChildIndexes);
            Assert.Equal(0, s.ActionIndex);
            // Undo lowers ActionIndex but keeps ActionCount, which is what lets ReDo replay the
            // edit.
            Assert.Equal(1, s.ActionCount);
            Assert.False(s.CanUnDo());
            Assert.True(s.CanReDo());

            s.ReDo();
            Assert.Same(s[2], big.Head);
            Assert.Empty(s[4].Childs);

            // A new edit after an undo drops the undone one.
            s.UnDo();
            // ActionIndex is 0 here, so this edit truncates the history back to one entry.
            s.ModifyDepRel(big, "nmod");
            Assert.Equal(1, s.ActionIndex);
            Assert.Equal(1, s.ActionCount);
            Assert.False(s.CanReDo());
            Assert.Same(s[4], big.Head);
        }

        [Fact]
        public void LabelAndTagEditsUndoAndRemovedHeadReattaches()
        {
            var s = Conll.Read(Conll.JohnLikesBigTrees)[0];
            s.ModifyDepRel(s[1], "dep");
            s.ModifyCPosTag(s[1], "NN");
            // A null head detaches the word, so it drops out of its old head's child list.
            s.ModifyHead(s[1], null);
            Assert.Null(s[1].Head);
            Assert.Equal(new[] { 4 }, s[2].ChildIndexes);

            s.UnDo();
            s.UnDo();
            s.UnDo();
            Assert.Equal("nsubj", s[1].DepRel);
            Assert.Equal("NNP", s[1].CPosTag);
            Assert.Equal(new[] { 1, 4 }, s[2].ChildIndexes);
            // With every edit undone, a fourth UnDo leaves ActionIndex at 0.
            s.UnDo();
            Assert.Equal(0, s.ActionIndex);
        }

        [Fact]
        public void ArcLevelsStackNestedArcs()
        {
            var s = Conll.Read(Conll.JohnLikesBigTrees)[0];

            // 3<-4 lies under 2->4, and 1<-2 under 0->2.
            Assert.Equal(new[] { 0, 2, 3, 2, 3 }, s.Select(s.GetArcLevel));
            // The maximum is 3: each outer arc sits one level above the inner arc it encloses,
            // which is at level 2.
            Assert.Equal(3, s.GetMaxArcLevel());
        }

        [Fact]
        public void WordsMustBeAddedInIdOrder()
        {
            var s = new DependencySentence();
            // An empty sentence has no arcs, giving a maximum level of 0.
            Assert.Equal(0, s.GetMaxArcLevel());
            // Assert.Throws matches the exact type, so AddWord must throw plain Exception when the
            // id differs from the next index.
            Assert.Throws<Exception>(() => s.AddWord(new DependencyWord { Id = 1 }));
            var root = new DependencyWord { Id = 0 };
            s.AddWord(root);
            Assert.Throws<Exception>(() => s.AddWord(root));
            // With only the root word the text is empty.
            Assert.Equal("", s.ToString());
        }
    }
}
