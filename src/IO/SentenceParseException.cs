/*
 * A parse failure for a dependency sentence file. Its Message names the line when LineIndexInFile
 * is zero or more, and appends the inner exception's message when one was given.
 */
using System;

namespace DependencyViewer.IO {
	[Serializable]
	public class SentenceParseException : Exception {
		public Exception FailedException;
		public int LineIndexInFile = -1;

		public SentenceParseException(Exception e = null, int line = -1) {
			FailedException = e;
			LineIndexInFile = line;
		}

		public override string Message {
			get {
				var m = "Error parse dependendy sentence in file";
				if(LineIndexInFile >= 0)
					m += " at line " + LineIndexInFile;
				if(FailedException != null)
					m += "\n" + FailedException.Message;
				return m;
			}
		}
	}
}
