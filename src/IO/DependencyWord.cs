/*
 * Holds one token of a dependency sentence: its column values, a Head reference to the word it
 * depends on, and a list of dependents. Setting Head does not touch any Childs list here, so
 * callers keep both sides consistent.
 */
namespace DependencyViewer.IO
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    #endregion

    public class DependencyWord : IComparable<DependencyWord>
    {
        public int Id { get; set; }
        public string Form { get; set; }
        public string DepRel { get; set; }
        public string CPosTag { get; set; }
        public DependencyWord Head { get; set; }
        public string PosTag { get; set; }
        public string Lemma { get; set; }
        public string Feats { get; set; }
        public string PHead { get; set; }
        public string PDepRel { get; set; }

        /// <summary>
        /// -1 when there is no head, otherwise the head's Id; e.g. a word headed by Id 4 gives 4.
        /// </summary>
        public int HeadIndex => Head == null ? -1 : Head.Id;

        readonly List<DependencyWord> _childs = new List<DependencyWord>();

        public List<DependencyWord> Childs
        {
            get
            {
                // Sorted by ascending Id in place on every read, so callers see dependents in
                // sentence order.
                _childs.Sort();
                return _childs;
            }
        }

        public List<int> ChildIndexes => Childs.Select(child => child.Id).ToList();

        public int CompareTo(DependencyWord obj)
        {
            return Id.CompareTo(obj.Id);
        }

        public override string ToString()
        {
            return Id + "|" + Form;
        }

        /// <summary>
        /// Walks the Head chain recursively by reference; it requires that chain to end at a word
        /// with no Head.
        /// </summary>
        public bool HasAncestor(DependencyWord word)
        {
            if (Head == null)
            {
                return false;
            }

            if (Head == word)
            {
                return true;
            }

            return Head.HasAncestor(word);
        }

        /// <summary>
        /// A null word gives false; otherwise this word is checked as an ancestor of the given one.
        /// </summary>
        public bool HasDescendant(DependencyWord word)
        {
            if (word == null)
            {
                return false;
            }

            return word.HasAncestor(this);
        }
    }
}
