/*
 * Conjunction of sentence matchers: true when every matcher in Matchers accepts the pair, stopping
 * at the first failure, and also true when the list is empty.
 */
using System.Collections.Generic;
using DependencyViewer.IO;

namespace DependencyViewer.Search {
	class SentenceAndMatcher : ISentenceMatcher {
		public List<ISentenceMatcher> Matchers = new List<ISentenceMatcher>();

		public bool IsMatch(DependencySentence sentence, DependencySentence contrastSentence) {
			if(Matchers.Count == 0)
				return true;
			foreach(var matcher in Matchers)
				if(!matcher.IsMatch(sentence, contrastSentence))
					return false;
			return true;
		}
	}
}
