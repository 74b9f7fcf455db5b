/*
 * Compiles one query string into a tree. An optional leading count condition comes first, then
 * alternatives split on " || ", each a conjunction split on " && " of word sequences. For example,
 * "A B && C || D" without a count becomes OR(AND(seq A B, seq C), AND(seq D)).
 */
using System;
using DependencyViewer.IO;

namespace DependencyViewer.Search {
	class SentenceMatcher : ISentenceMatcher {
		private readonly CountMatcher _countMatcher;
		private readonly SentenceOrMatcher _sentenceOrMatcher = new SentenceOrMatcher();

		public SentenceMatcher(string str) {
			var strList1 = str.Split(new[] {' ', '\t'}, 2, StringSplitOptions.RemoveEmptyEntries);
			if(strList1.Length >= 1 && CountMatcher.IsCountMatcher(strList1[0]))
				_countMatcher = new CountMatcher(strList1[0]);
			// A query that holds only a count condition leaves the OR list empty, which matches
			// any sentence that passes the count check.
			if(_countMatcher != null && strList1.Length==1)
				return;
			if(_countMatcher != null && strList1.Length >= 2)
				str = strList1[1];

			var strList2 = str.Split(new[] {" || "}, StringSplitOptions.RemoveEmptyEntries);
			foreach(var s1 in strList2) {
				var sentenceAndMatcher = new SentenceAndMatcher();
				var strList3 = s1.Split(new[] {" && "}, StringSplitOptions.RemoveEmptyEntries);
				foreach(var s3 in strList3)
					sentenceAndMatcher.Matchers.Add(new WordSequenceMatcher(s3));
				_sentenceOrMatcher.Matchers.Add(sentenceAndMatcher);
			}
		}

		public bool IsMatch(DependencySentence sentence, DependencySentence contrastSentence) {
			if(_countMatcher!=null && !_countMatcher.IsMatch(sentence, contrastSentence))
				return false;
			return _sentenceOrMatcher.IsMatch(sentence, contrastSentence); 
		}
	}
}
