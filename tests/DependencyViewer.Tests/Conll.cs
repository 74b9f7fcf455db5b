/*
 * Supplies two CoNLL-X sentences and helpers that write text to a temp file, drive a
 * DependencyReader over it and delete the file. ReadAll calls StartReading with "utf-8", then
 * NextSentence until it returns null, then EndReading. Read does the same with a new ConllReader,
 * so tests parse input the way the program's reader does.
 */
using System.Collections.Generic;
using System.IO;
using DependencyViewer.IO;

namespace DependencyViewer.Tests
{
    /// <summary>
    /// Small CoNLL-X inputs, written to temp files and read back as the program reads them.
    /// </summary>
    internal static class Conll
    {
        /// <summary>
        /// Columns are id, form, lemma, two tags, feats, head id and label; head 0 attaches "likes"
        /// to the root, and "big" hangs on "trees".
        /// </summary>
        public const string JohnLikesBigTrees =
            "1\tJohn\tjohn\tNNP\tNNP\t_\t2\tnsubj\t_\t_\n" +
            "2\tlikes\tlike\tVBZ\tVBZ\t_\t0\troot\t_\t_\n" +
            "3\tbig\tbig\tJJ\tJJ\t_\t4\tamod\t_\t_\n" +
            "4\ttrees\ttree\tNNS\tNNS\t_\t2\tdobj\t_\t_\n";

        public const string BirdsFly =
            "1\tBirds\tbird\tNNS\tNNS\t_\t2\tnsubj\t_\t_\n" +
            "2\tfly\tfly\tVBP\tVBP\t_\t0\troot\t_\t_\n" +
            "3\t.\t.\tPU\tPU\t_\t2\tpunct\t_\t_\n";

        public static string WriteTemp(string text)
        {
            // GetTempFileName creates the empty file, which the caller must delete.
            var path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        public static List<DependencySentence> ReadAll(DependencyReader reader, string text)
        {
            var path = WriteTemp(text);
            var sentences = new List<DependencySentence>();
            try
            {
                reader.StartReading(path, "utf-8");
                DependencySentence s;
                // A null from NextSentence marks the end of the file and ends the loop.
                while ((s = reader.NextSentence()) != null)
                {
                    sentences.Add(s);
                }
                reader.EndReading();
            }
            finally
            {
                // The temp file is deleted even when a parse exception escapes the loop, though
                // EndReading is then skipped.
                File.Delete(path);
            }
            return sentences;
        }

        public static List<DependencySentence> Read(string text)
        {
            return ReadAll(new ConllReader(), text);
        }
    }
}
