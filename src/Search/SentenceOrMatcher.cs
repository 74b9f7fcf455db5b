/*
 * Disjunction of sentence matchers: true as soon as one matcher accepts the pair and false if none
 * does, but true when Matchers is empty.
 */
using System.Collections.Generic;
using DependencyViewer.IO;

namespace DependencyViewer.Search {
	class SentenceOrMatcher : ISentenceMatcher {
		public List<ISentenceMatcher> Matchers = new List<ISentenceMatcher>();

		public bool IsMatch(DependencySentence sentence, DependencySentence contrastSentence) {
			if(Matchers.Count == 0)
				return true;
			foreach(var matcher in Matchers)
				if(matcher.IsMatch(sentence, contrastSentence))
					return true;
			return false;
		}
	}
}
