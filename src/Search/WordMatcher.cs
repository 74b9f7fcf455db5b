/*
 * Matches one query word against a sentence word by form, POS tag, dependency label and position.
 * It can also require conditions on that word's head and on the aligned word of the contrast
 * sentence. The constructor parses the token text into these parts recursively, and ToString
 * writes them back in the same syntax.
 */
using System;
using System.Text.RegularExpressions;
using DependencyViewer.IO;

namespace DependencyViewer.Search {
	class WordMatcher {
		public Regex FormRegex;
		public Regex PosRegex;
		public Regex LabelRegex;
		public PositionMatcher IndexMatcher;
		public WordMatcher HeadWordMatcher;
		public WordMatcher ContrastWordMatcher;

		/// <summary>
		/// The regexes are unanchored, so form dog also matches hotdog, and POS may match either
		/// tag field. Position is checked relative to baseIndex, and a head matcher is evaluated at
		/// the word's head with this word's index as its base.
		/// </summary>
		public bool IsMatch(DependencySentence sentence, DependencySentence contrastSentence, int index, int baseIndex = 0, int recurseDepth = 0) {
			if(sentence == null)
				return false;
			if(index < 0 || index >= sentence.Length)
				return false;
			DependencyWord word = sentence[index];
			if(IndexMatcher != null && !IndexMatcher.IsMatch(index, sentence.Length, baseIndex))
				return false;
			if(FormRegex != null && !FormRegex.IsMatch(word.Form))
				return false;
			if(PosRegex != null && !PosRegex.IsMatch(word.PosTag) && !PosRegex.IsMatch(word.CPosTag))
				return false;
			if(LabelRegex != null && !LabelRegex.IsMatch(word.DepRel ?? ""))
				return false;
			if(HeadWordMatcher != null && !HeadWordMatcher.IsMatch(sentence, contrastSentence, word.HeadIndex, index, recurseDepth + 1))
				return false;
			// The contrast part is checked only at the top level, on the word with the same index
			// in the contrast sentence. Passing null as its contrast sentence stops it from
			// looking any further.
			if(recurseDepth == 0 && ContrastWordMatcher != null) {
				if(contrastSentence == null)
					return false;
				if(!ContrastWordMatcher.IsMatch(contrastSentence, null, index, baseIndex, recurseDepth + 1))
					return false;
			}
			// A head matcher runs with recurseDepth above zero and so skips its own contrast part.
			// That part is checked here instead, on the head of the aligned contrast word.
			if(HeadWordMatcher != null && HeadWordMatcher.ContrastWordMatcher != null) {
				if(contrastSentence == null)
					return false;
				var contrastWord = contrastSentence[index];
				if(!HeadWordMatcher.ContrastWordMatcher.IsMatch(contrastSentence, null, contrastWord.HeadIndex, index, recurseDepth + 1))
					return false;
			}

			return true;
		}

		public WordMatcher(string str) {
			// Text after the first "->" becomes the head matcher and may chain further. Text after
			// the first "#" becomes the contrast matcher. Then the [pos], <label> and (position)
			// suffixes are stripped from the end in any order, each at most once. For example,
			// dog[NN]<nsubj>(2)#cat->bark gives form dog, POS NN, label nsubj, position 2,
			// contrast cat and head bark.
			var otherMactherStrings = str.Split(new[] {"->"}, 2, StringSplitOptions.None);
			if(otherMactherStrings.Length == 2) {
				HeadWordMatcher = new WordMatcher(otherMactherStrings[1]);
			}
			otherMactherStrings = otherMactherStrings[0].Split(new[] {"#"}, 2, StringSplitOptions.None);
			if(otherMactherStrings.Length == 2) {
				ContrastWordMatcher = new WordMatcher(otherMactherStrings[1]);
			}
			str = otherMactherStrings[0];
			var tryAnotherMatch = true;
			while(tryAnotherMatch) {
				tryAnotherMatch = false;
				// Text of two characters or fewer is taken whole as the form.
				if(str.Length <= 2)
					break;
				if(PosRegex == null && str[str.Length - 1] == ']') {
					var posRegexStartPos = str.IndexOf('[');
					if(posRegexStartPos >= 0) {
						try {
							PosRegex = new Regex(str.Substring(posRegexStartPos + 1, str.Length - posRegexStartPos - 2));
						} catch {
							PosRegex = new Regex(".*");
						}
						str = str.Substring(0, posRegexStartPos);
						tryAnotherMatch = true;
						continue;
					}
				}
				if(LabelRegex == null && str[str.Length - 1] == '>') {
					var labelRegexStartPos = str.IndexOf('<');
					if(labelRegexStartPos >= 0) {
						try {
							LabelRegex = new Regex(str.Substring(labelRegexStartPos + 1, str.Length - labelRegexStartPos - 2));
						} catch {
							LabelRegex = new Regex(".*");
						}
						str = str.Substring(0, labelRegexStartPos);
						tryAnotherMatch = true;
						continue;
					}
				}
				if(IndexMatcher == null && str[str.Length - 1] == ')') {
					var indexMatcherStartPos = str.IndexOf('(');
					if(indexMatcherStartPos >= 0) {
						IndexMatcher = new PositionMatcher(str.Substring(indexMatcherStartPos + 1, str.Length - indexMatcherStartPos - 2));
						str = str.Substring(0, indexMatcherStartPos);
						tryAnotherMatch = true;
						continue;
					}
				}
			}
			try {
				FormRegex = new Regex(str);
			} catch {
				FormRegex = new Regex(".*");
			}
		}
		
		public override string ToString() {
			return FormRegex.ToString() +
						 (PosRegex == null ? "" : ("[" + PosRegex.ToString() + "]")) +
						 (LabelRegex == null ? "" : ("<" + LabelRegex.ToString() + ">")) +
						 (IndexMatcher == null ? "" : ("(" + IndexMatcher.ToString() + ")")) +
						 (ContrastWordMatcher == null ? "" : ("#" + ContrastWordMatcher.ToString())) +
						 (HeadWordMatcher == null ? "" : ("->" + HeadWordMatcher.ToString()));
		}
	}
}
