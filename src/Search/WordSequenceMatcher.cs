/*
 * Matches a whitespace-separated sequence of word queries against a sentence by backtracking
 * search. Each word matcher yields candidate indices relative to where the previous one matched.
 * The sequence matches if some chain of choices satisfies all of the matchers. Index 0 holds the
 * root and is never returned as a candidate.
 */
using System;
using System.Collections.Generic;
using DependencyViewer.IO;

namespace DependencyViewer.Search {
	class WordSequenceMatcher : ISentenceMatcher {
		public List<WordMatcher> WordMatchers = new List<WordMatcher>();

		public WordSequenceMatcher(string str) {
			var strList = str.Split(new[] {' ', '\t'}, StringSplitOptions.RemoveEmptyEntries);
			foreach(var s in strList)
				WordMatchers.Add(new WordMatcher(s));
		}

		public bool IsMatch(DependencySentence sentence, DependencySentence contrastSentence) {
			if(sentence == null)
				return false;
			if(WordMatchers == null || WordMatchers.Count == 0)
				return true;
			// Word matchers without a position get defaults, "1,-1" for the first and ".1" for the
			// rest. These are stored on the matchers, so they persist into later calls.
			for(var i = 0; i < WordMatchers.Count; i++)
				if(WordMatchers[i].IndexMatcher == null)
					WordMatchers[i].IndexMatcher = i == 0 ? new PositionMatcher("1,-1") : new PositionMatcher(".1");

			var lowBout = 1;
			var highBout = sentence.Length - 1;
			var firstIndexMatcher = WordMatchers[0].IndexMatcher;
			// Without a valid position spec, the start range is every word index from 1 to Length
			// - 1.
			if(firstIndexMatcher != null && firstIndexMatcher.Valid) {
				lowBout = firstIndexMatcher.LowBound.PositiveAbsolutValue(sentence.Length);
				highBout = firstIndexMatcher.HighBound.PositiveAbsolutValue(sentence.Length);
			}
			for(var i = lowBout; i <= highBout; i++)
				if(IsMatch(sentence, contrastSentence, i, WordMatchers))
					return true;
			return false;
		}

		/// <summary>
		/// Matches the first matcher at candidates relative to index, then recurses on the
		/// remaining matchers from each candidate. An empty list means every word has matched.
		/// </summary>
		public bool IsMatch(DependencySentence sentence, DependencySentence contrastSentence, int index, List<WordMatcher> wordMachers) {
			if(wordMachers == null || wordMachers.Count == 0)
				return true;
			var firstWordMatcher = wordMachers[0];
			var remainingWordMatchers = wordMachers.GetRange(1, wordMachers.Count - 1);
			var indexList = GetNonAbsoluteMatchList(sentence, contrastSentence, index, firstWordMatcher);
			if(indexList.Count == 0)
				return false;
			foreach(var newIndex in indexList)
				if(IsMatch(sentence, contrastSentence, newIndex, remainingWordMatchers)){
					return true;
				}
			return false;
		}

		public static List<int> GetAbsoluteMatchList(DependencySentence sentence, DependencySentence contrastSentence, WordMatcher wordMatcher) {
			var matchedIndies = new List<int>();
			for(var i = 1; i < sentence.Length; i++)
				if(i > 0 && i < sentence.Length && wordMatcher.IsMatch(sentence, contrastSentence, i))
					matchedIndies.Add(i);
			return matchedIndies;
		}

		/// <summary>
		/// Combines the matcher's position with baseIndex to bound the scan, then keeps the
		/// in-sentence indices that the matcher accepts with that base.
		/// </summary>
		public static List<int> GetNonAbsoluteMatchList(DependencySentence sentence, DependencySentence contrastSentence, int baseIndex,
			WordMatcher wordMatcher) {
			var matchedIndies = new List<int>();
			var lowBout = 1;
			var highBout = sentence.Length - 1;
			var firstIndexMatcher = wordMatcher.IndexMatcher;
			if(firstIndexMatcher != null && firstIndexMatcher.Valid) {
				firstIndexMatcher = firstIndexMatcher.Combine(baseIndex, sentence.Length);
				lowBout = firstIndexMatcher.LowBound.PositiveAbsolutValue(sentence.Length);
				highBout = firstIndexMatcher.HighBound.PositiveAbsolutValue(sentence.Length);
			}
			for(var i = lowBout; i <= highBout; i++)
				if(i > 0 && i < sentence.Length && wordMatcher.IsMatch(sentence, contrastSentence, i, baseIndex))
					matchedIndies.Add(i);
			return matchedIndies;
		}
	}
}
