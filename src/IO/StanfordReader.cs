/*
 * Reads sentence blocks made of a first line of word/TAG tokens followed by typed dependency lines
 * such as nsubj(likes-2, John-1). Each block ends at a blank line or at the end of input.
 * NextSentence builds a DependencySentence with an artificial root word at index 0 and attaches
 * every word to that root by default. It then overrides heads and labels from the dependency lines
 * and finally fills each head's Childs list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DependencyViewer.IO {
	class StanfordReader : DependencyReader {
		private static readonly Regex DependencyRegex
			= new Regex("^(?<LABLE>.*)\\(.*\\-(?<HEAD>\\w+),.*\\-(?<CHILD>\\w+)\\)$");

		public override DependencySentence NextSentence() {
			if(Reader == null) return null;
			string lineStr = null;
			// Skips leading blank lines; a null line means the input is exhausted and no sentence
			// is returned.
			do {
				lineStr = Reader.ReadLine();
				if(lineStr == null) {
					return null;
				}
			} while(lineStr.Trim() == "");

			var lineStrList = new List<string> {lineStr};
			while(true) {
				lineStr = Reader.ReadLine();
				if(lineStr == null || lineStr.Trim() == "")
					break;
				lineStrList.Add(lineStr);
			}

			var dependencySentence = new DependencySentence();
			var rootWord = new DependencyWord {Form = "<root>", CPosTag = "<root>", PosTag = "<root>", Id = 0};
			dependencySentence.AddWord(rootWord);
			// The text after the last '/' becomes CPosTag and the rest becomes the form, so
			// "dog/NN" gives form dog and "1/2/CD" gives form 1/2. A token without '/' gets the
			// tag "_".
			var wordStrList = lineStrList[0].Split(new[] {' ', '\t'}, System.StringSplitOptions.RemoveEmptyEntries);
			for(var i = 0; i < wordStrList.Count();i++) {
				var lastSplitterPos = wordStrList[i].LastIndexOf('/');
				var form = lastSplitterPos < 0 ? wordStrList[i] : wordStrList[i].Substring(0, lastSplitterPos);
				var posTag = lastSplitterPos < 0 ? "_" : wordStrList[i].Substring(lastSplitterPos + 1, wordStrList[i].Length - lastSplitterPos - 1);
				var dependencyWord = new DependencyWord();
				dependencyWord.Id = i + 1;
				dependencyWord.Form = form;
				dependencyWord.CPosTag = posTag;
				dependencyWord.Head = rootWord;
				dependencyWord.Lemma = "_";
				dependencyWord.PosTag = "_";
				dependencyWord.Feats = "_";
				dependencyWord.DepRel = "_";
				dependencyWord.PHead = "_";
				dependencyWord.PDepRel = "_";
				dependencySentence.AddWord(dependencyWord);
			}
			for(var i = 1; i < lineStrList.Count; i++) {
				var str = lineStrList[i];
				// Removing spaces and tabs lets the regex ignore the space after the comma. For
				// example, "nsubj(likes-2, John-1)" yields label nsubj, head 2 and child 1.
				str = str.Replace(" ", "");
				str = str.Replace("\t", "");
				var match = DependencyRegex.Match(str);
				if(match.Success) {
					var headGroup = match.Groups["HEAD"];
					var childGroup = match.Groups["CHILD"];
					var labelGroup = match.Groups["LABLE"];
					var headIndex = int.Parse(headGroup.Value);
					var childIndex = int.Parse(childGroup.Value);
					var label = labelGroup.Value;
					// Arcs that name the root as child, use an index outside the sentence, or make
					// a word its own head are ignored, so that word keeps its previous head.
					if(childIndex > 0 && childIndex < dependencySentence.Length && headIndex >= 0 &&
						 headIndex < dependencySentence.Length && headIndex != childIndex) {
						dependencySentence[childIndex].Head = dependencySentence[headIndex];
						dependencySentence[childIndex].DepRel = label;
					}
				}
			}
			// Each word is listed under its head once all heads are known, as ConllReader does.
			for(var i = 1; i < dependencySentence.Length; i++)
				dependencySentence[i].Head.Childs.Add(dependencySentence[i]);
			return dependencySentence;
		}
	}
}
