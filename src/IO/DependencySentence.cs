using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using DependencyViewer.Draw;

namespace DependencyViewer.IO
{
    /// <summary>
    ///     Represent a dependency parse sentence:
    ///     ROOT That is a big tree .
    /// </summary>
    public class DependencySentence : IEnumerable<DependencyWord>, IEnumerable
    {
        private readonly List<DependencyWord> _words = new List<DependencyWord>();
        private readonly List<DependencySentenceEditAction> _actionList = new List<DependencySentenceEditAction>();
        private int _actionIndex;

        /// <summary>
        ///     Add a word to this sentence.
        /// 
        ///     PLEASE confirm this is the previous word to be added.
        ///     Then add words in a queue from 0 to len.
        /// </summary>
        /// <param name="word">the word to be added</param>
        public void AddWord(DependencyWord word)
        {
            // The null test comes second but still runs before word.Id is read, because
            // Contains(null) is false for a list that never holds null.
            if (_words.Contains(word) || word == null)
            {
                throw new Exception("Can not add null word or word already in sentence.");
            }
            // Ids must run 0, 1, 2 … in order, which keeps each word's Id equal to its list index.
            // GetArcLevel and the head indexes depend on that.
            if (word.Id != _words.Count)
            {
                throw new Exception("You must add word in quene from small word index to large.");
            }
            _words.Add(word);
        }
        /// <summary>
        /// Return the length of this sentence.
        /// </summary>
        public int Length
        {
            get { return _words.Count; }
        }
        /// <summary>
        ///     Implement for IEnumerable&lt;DependencyWord&gt;
        /// 
        ///     Note that the ROOT is also a DependencyWord.
        /// </summary>
        public IEnumerator<DependencyWord> GetEnumerator()
        {
            return _words.GetEnumerator();
        }
        /// <summary>
        ///     Implement for IEnumerable
        /// 
        ///     Note that the ROOT is also a DependencyWord.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _words.GetEnumerator();
        }
        /// <summary>
        ///     Visit a word by index.
        /// 
        ///     Note that the ROOT is also a DependencyWord.
        /// </summary>
        public DependencyWord this[int i]
        {
            get
            {
                return _words[i];
            }
        }
        /// <summary>
        ///     Get the level of one arc.
        /// 
        ///     Note that the index must be the child index.
        ///     For example:
        /// 
        ///     ROOT --- 0
        ///     John --- 0
        ///     like --- 1
        ///     hate --- 2
        ///     hard --- 3
        /// </summary>
        /// <param name="arcChild">The child index of one arc</param>
        /// <returns>The level of the arc</returns>
        public int GetArcLevel(int arcChild)
        {
            // A word without a head has no arc to draw, so it gets level 0; every word with a head
            // gets at least 1. HeadIndex must then be a valid index into this sentence.
            if (_words[arcChild].Head == null)
            {
                return 0;
            }
            /*属于arc的最小值 和最大值*/
            int childGovIndex = _words[arcChild].HeadIndex;
            int min = Math.Min(arcChild, childGovIndex);
            int max = Math.Max(arcChild, childGovIndex);
            /*最大的层级=其最小的根结点的层级 + 1*/
            int maxLevel = 0;
            // Only gaps where j and j+1 are linked to each other (in either direction), or where j
            // has head index -1, are measured. If no gap qualifies, the result is 1.
            for (int j = min; j < max; ++j) // 对于在这一段arc中的每一个词j，找到与j左右相邻的结点j+1的child索引值
            {
                if (_words[j].HeadIndex == j + 1 || _words[j + 1].HeadIndex == j || ( _words[j].HeadIndex == -1)) //这一段arc的共根关系,最后一个考虑到了最后一个结点
                {
                    int count = 0;
                    for (int i = min; i <= max; ++i) //对于这些有共根关系的arc，找到有几段和j,j+1有相交的部分
                    {
                        int child = i;
                        int gov = _words[child].HeadIndex;
                        // A negative head index becomes a zero-length span, so that word never
                        // counts as crossing a gap.
                        if (gov < 0)
                        {
                            gov = child;
                        }
                        int smin = Math.Min(child, gov);
                        int smax = Math.Max(child, gov);
                        // The arc being measured spans every gap between min and max, so each
                        // measured gap counts at least 1. For example, child 2 with head 1, where
                        // word 1 hangs on 0: gap 1-2 qualifies, only this arc crosses it, count is
                        // 1, and the level is 2.
                        if (smin <= j && smax >= j + 1)
                        {
                            if (smin >= min && smax <= max)
                            {
                                count += 1;
                            }
                            else if (smin < min && smax < max)
                            {
                                count += 1;
                            }
                        }
                    }
                    if (count > maxLevel) maxLevel = count;
                }
            }
            // The level is one above the most crowded qualifying gap, so the arc is drawn over
            // every arc it encloses there.
            return maxLevel + 1;
        }
        public int GetArcLevel(DependencyWord childWord)
        {
            return GetArcLevel(childWord.Id);
        }
        public int GetArcLevel(ArcControl arc)
        {
            return GetArcLevel(arc.Child.Word.Id);
        }
        public int GetMaxArcLevel()
        {
            var list = _words.Select(GetArcLevel);
            // The extra 0 keeps Max from throwing on an empty sentence and makes 0 the result
            // there.
            return list.Concat(new int[] {0}).Max();
        }
        /// <summary>
        ///     Get the sentence that was parsed. This includes segmented words
        /// 
        ///     The sentence is like
        /// 
        ///     This is the original sentence
        ///     Note that we do not record \n at tha end of the sentence.
        /// </summary>
        /// <returns>Sentence string</returns>
        public override string ToString()
        {
            StringBuilder ret = new StringBuilder();
            // Index 0 is skipped, since the class summary puts ROOT there. Trim drops the trailing
            // space, so a sentence holding only ROOT gives "".
            for (int i = 1; i < _words.Count; ++i)
            {
                ret.Append(_words[i].Form + " ");
            }
            return ret.ToString().Trim();
        }
        public string ToConllString()
        {
            StringBuilder ret = new StringBuilder();
            // One line of ten tab-separated columns per word, ROOT excluded, each ending in "\n".
            // Null fields come out empty.
            for (int i = 1; i < Length; ++i)
            {
                DependencyWord w = _words[i];
                ret.Append(w.Id + "\t" + w.Form + "\t" + w.Lemma + "\t"
                    + w.CPosTag + "\t" + w.PosTag + "\t" + w.Feats + "\t"
                    + w.HeadIndex + "\t" + w.DepRel + "\t" + w.PHead + "\t"
                    + w.PDepRel + "\n");
            }
            return ret.ToString();
        }
        public string ToActionString()
        {
            StringBuilder ret = new StringBuilder();
            string words = "";
            for (int i =1; i < _words.Count; ++i)
            {
                words += _words[i].Form + " ";
            }
            ret.Append(words.Trim());
            ret.Append("\n");
            // Only actions before _actionIndex are listed, so undone actions are left out.
            for (int i = 0; i < _actionIndex; ++i)
            {
                ret.Append(_actionList[i] + "\n");
            }
            return ret.ToString();
        }
        /*Dependency Tree Modification*/
        public void ModifyHead(DependencyWord childWord, DependencyWord newHead, bool newAction = true)
        {
            if (childWord == null)
            {
                return;
            }
            // The action is recorded before the change so it captures the old head. Undo and redo
            // pass false so that replaying an edit neither records it again nor cuts off the redo
            // history.
            if (newAction)
            {
                AddAction(new DependencySentenceEditAction(this, childWord,
                    DependencySentenceEditType.ModifyHead, childWord.Head, newHead));
            }
            // The word leaves its old head's Childs before the new head is set, so it is never
            // listed under two heads. A null newHead just detaches it.
            if (childWord.Head != null)
            {
                childWord.Head.Childs.Remove(childWord);
            }
            childWord.Head = newHead;
            if (newHead != null)
            {
                newHead.Childs.Add(childWord);
            }
        }
        public void ModifyCPosTag(DependencyWord word, string newCPosTag, bool newAction = true)
        {
            if (word == null)
            {
                return;
            }
            if (newAction)
            {
                AddAction( new DependencySentenceEditAction(this, word,
                    DependencySentenceEditType.ModifyCPosTag, word.CPosTag, newCPosTag));
            }
            word.CPosTag = newCPosTag;
        }
        public void ModifyPosTag(DependencyWord word, string newPosTag, bool newAction = true)
        {
            if (word == null)
            {
                return;
            }
            if (newAction)
            {
                AddAction(new DependencySentenceEditAction(this, word,
                    DependencySentenceEditType.ModifyPosTag, word.PosTag, newPosTag));
            }
            word.PosTag = newPosTag;
        }
        public void ModifyDepRel(DependencyWord word, string newDepRel, bool newAction = true)
        {
            if (word == null)
            {
                return;
            }
            if (newAction)
            {
                AddAction(new DependencySentenceEditAction(this, word,
                    DependencySentenceEditType.ModifyDepRel, word.DepRel, newDepRel));
            }
            word.DepRel = newDepRel;
        }
        /// <summary>
        ///     The current index of the action queue.
        /// 
        ///     All actions before ActionIndex are done by user,
        ///     and all actions after ActionIndex is not done by user
        /// </summary>
        public int ActionIndex
        {
            get { return _actionIndex; }
        }
        /// <summary>
        ///     The count of all dependency tree edit actions.
        /// </summary>
        public int ActionCount
        {
            get { return _actionList.Count; }
        }
        private void AddAction(DependencySentenceEditAction action)
        {
            // A new edit made after some undos throws away the undone actions, so the redo history
            // only ever follows the current state.
            for (int i = _actionList.Count - 1; i >= _actionIndex; --i)
            {
                _actionList.RemoveAt(i);
            }
            _actionList.Add(action);
            // After any new edit, the index points past the last action, so nothing is left to
            // redo.
            _actionIndex = _actionList.Count;
        }
        public bool CanUnDo()
        {
            return _actionIndex > 0 && _actionIndex <= _actionList.Count;
        }
        /// <summary>
        ///     Undo one dependency tree edit action
        /// </summary>
        public void UnDo()
        {
            if (!CanUnDo())
            {
                return;
            }

            var action = _actionList[_actionIndex - 1];
            // The index moves before the action runs. The action calls back with newAction false,
            // so the list is not changed while it replays.
            --_actionIndex;
            action.Undo();
        }
        public bool CanReDo()
        {
            // Redo is possible only while undone actions remain at index _actionIndex or later.
            return _actionIndex >= 0 && _actionIndex <= _actionList.Count - 1;
        }
        /// <summary>
        ///     Redo one dependency tree edit action
        /// </summary>
        public void ReDo()
        {
            if (!CanReDo())
            {
                return;
            }
            var action = _actionList[_actionIndex];
            ++_actionIndex;
            action.Redo();
        }
    }
    public class DependencySentenceEditAction
    {
        /// <summary>
        ///     The sentence was edit by user.
        /// </summary>
        public DependencySentence Sentence { get; private set; }
        /// <summary>
        ///     The word was edit by user.
        /// </summary>
        public DependencyWord Word { get; private set; }
        /// <summary>
        ///     The type of this action
        /// </summary>
        public DependencySentenceEditType EditType { get; private set; }
        /// <summary>
        ///     The old value of the sentence before editing.
        /// </summary>
        public object OldValue { get; private set; }
        /// <summary>
        ///     The new value of the sentence after editing.
        /// </summary>
        public object NewValue { get; private set; }
        /// <summary>
        ///     Constructor of DependencySentenceEditAction.
        /// </summary>
        /// <param name="sentence">The sentence was edit by user.</param>
        /// <param name="word">The word was edit by user.</param>
        /// <param name="editType">The type of this action.</param>
        /// <param name="oldValue">The old value of the action</param>
        /// <param name="newValue">The new value of the action</param>
        public DependencySentenceEditAction(DependencySentence sentence,
            DependencyWord word, DependencySentenceEditType editType,
            object oldValue, object newValue)
        {
            Sentence = sentence;
            Word = word;
            EditType = editType;
            OldValue = oldValue;
            NewValue = newValue;
        }
        /// <summary>
        ///     Undo this action
        /// </summary>
        public void Undo()
        {
            switch (EditType)
            {
                case DependencySentenceEditType.ModifyCPosTag:
                    Sentence.ModifyCPosTag(Word, OldValue as string, newAction: false);
                    break;
                case DependencySentenceEditType.ModifyHead:
                    // For ModifyHead the stored values are DependencyWords. Any value of the wrong
                    // type becomes null through "as" and detaches the word.
                    Sentence.ModifyHead(Word, OldValue as DependencyWord, newAction: false);
                    break;
                case DependencySentenceEditType.ModifyPosTag:
                    Sentence.ModifyPosTag(Word, OldValue as string, newAction: false);
                    break;
                case DependencySentenceEditType.ModifyDepRel:
                    Sentence.ModifyDepRel(Word, OldValue as string, newAction: false);
                    break;
                // An unknown edit type is ignored, leaving the sentence unchanged.
                default:
                    break;
            }
        }
        /// <summary>
        ///     Redo this action
        /// </summary>
        public void Redo()
        {
            switch (EditType)
            {
                case DependencySentenceEditType.ModifyCPosTag:
                    Sentence.ModifyCPosTag(Word, NewValue as string, newAction: false);
                    break;
                case DependencySentenceEditType.ModifyHead:
                    Sentence.ModifyHead(Word, NewValue as DependencyWord, newAction: false);
                    break;
                case DependencySentenceEditType.ModifyPosTag:
                    Sentence.ModifyPosTag(Word, NewValue as string, newAction: false);
                    break;
                case DependencySentenceEditType.ModifyDepRel:
                    Sentence.ModifyDepRel(Word, NewValue as string, newAction: false);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        ///     The editing action string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder ret = new StringBuilder();
            ret.Append(Word + "\t");
            ret.Append(EditType + "\t");
            // Null values are written as "NULL". The line ends with a tab, and ToActionString adds
            // the newline.
            ret.Append((OldValue ?? "NULL") + "\t");
            ret.Append("->\t");
            ret.Append((NewValue ?? "NULL") + "\t");
            return ret.ToString();
        }
    }
}
