/*
 * Filters sentences by word count and, on request, by how many words differ from a contrast parse.
 * A query has three colon-separated sections (word count, L errors, U errors), each empty or {n},
 * {n,}, {,n} or {n,m}, e.g. "{5,20}::{0}". The constructor turns present sections into bounds,
 * leaving absent ones at 0 to 1000, and IsMatch tests a sentence pair against them.
 */
using System;
using System.Text.RegularExpressions;
using DependencyViewer.IO;

namespace DependencyViewer.Search
{
    internal class CountMatcher : ISentenceMatcher
    {
        private static readonly Regex Regex = new Regex(@"^(?<WC>\{((?<wc_low>\d+),|,(?<wc_high>\d+)|(?<wc_low>\d+),(?<wc_high>\d+)|(?<wc_equal>\d+))\})?:(?<LC>\{((?<lc_low>\d+),|,(?<lc_high>\d+)|(?<lc_low>\d+),(?<lc_high>\d+)|(?<lc_equal>\d+))\})?:(?<UC>\{((?<uc_low>\d+),|,(?<uc_high>\d+)|(?<uc_low>\d+),(?<uc_high>\d+)|(?<uc_equal>\d+))\})?$");

        private readonly int _wordCountLowBound;
        /// <summary>
        /// 1000 also serves as the unset marker: IsMatch treats error bounds still at 0 and 1000 as
        /// not asked for.
        /// </summary>
        private readonly int _wordCountHighBound = 1000;
        private readonly int _lErrorCountLowBound;
        private readonly int _lErrorCountHighBound = 1000;
        private readonly int _uErrorCountLowBound;
        private readonly int _uErrorCountHighBound = 1000;

        public static bool IsCountMatcher(string str)
        {
            return Regex.IsMatch(str);
        }

        public CountMatcher(string str)
        {
            // Spaces are stripped first, so "{5, 20} : :" parses like "{5,20}::". A non-matching
            // string leaves every bound at its default, and digit runs too large for Int32 make
            // Parse throw.
            str = str.Replace(" ", "");

            Match match = Regex.Match(str);
            if (match.Success)
            {
                Group wcGroup = match.Groups["WC"];
                Group lcGroup = match.Groups["LC"];
                Group ucGroup = match.Groups["UC"];

                if (wcGroup.Success)
                {
                    Group wcLowGroup = match.Groups["wc_low"];
                    Group wcHighGroup = match.Groups["wc_high"];
                    Group wcEqualGroup = match.Groups["wc_equal"];
                    if (wcLowGroup.Success) _wordCountLowBound = Int32.Parse(wcLowGroup.Value);
                    if (wcHighGroup.Success) _wordCountHighBound = Int32.Parse(wcHighGroup.Value);
                    // {n} sets both bounds to n; in {n,m} both the low and high groups succeed.
                    if (wcEqualGroup.Success) _wordCountLowBound = _wordCountHighBound = Int32.Parse(wcEqualGroup.Value);
                }
                if (lcGroup.Success)
                {
                    Group lcLowGroup = match.Groups["lc_low"];
                    Group lcHighGroup = match.Groups["lc_high"];
                    Group lcEqualGroup = match.Groups["lc_equal"];
                    if (lcLowGroup.Success) _lErrorCountLowBound = Int32.Parse(lcLowGroup.Value);
                    if (lcHighGroup.Success) _lErrorCountHighBound = Int32.Parse(lcHighGroup.Value);
                    if (lcEqualGroup.Success) _lErrorCountLowBound = _lErrorCountHighBound = Int32.Parse(lcEqualGroup.Value);
                }
                if (ucGroup.Success)
                {
                    Group ucLowGroup = match.Groups["uc_low"];
                    Group ucHighGroup = match.Groups["uc_high"];
                    Group ucEqualGroup = match.Groups["uc_equal"];
                    if (ucLowGroup.Success) _uErrorCountLowBound = Int32.Parse(ucLowGroup.Value);
                    if (ucHighGroup.Success) _uErrorCountHighBound = Int32.Parse(ucHighGroup.Value);
                    if (ucEqualGroup.Success) _uErrorCountLowBound = _uErrorCountHighBound = Int32.Parse(ucEqualGroup.Value);
                }
            }
        }

        public bool IsMatch(DependencySentence sentence, DependencySentence contrastSentence)
        {
            if (sentence == null) return false;

            // Word count is Length minus one, compared inclusively with both bounds.
            if (sentence.Length - 1 < _wordCountLowBound ||
                sentence.Length - 1 > _wordCountHighBound) return false;

            // With no error section narrowed, no contrast sentence is needed and word count
            // decides alone.
            if (_lErrorCountLowBound == 0 && _lErrorCountHighBound == 1000 &&
                _uErrorCountLowBound == 0 && _uErrorCountHighBound == 1000) return true;

            if (contrastSentence == null) return false;
            if (sentence.Length != contrastSentence.Length) return false;

            int errorCountL = 0;
            int errorCountU = 0;
            // A wrong head counts for both U and L, a wrong DepRel with the right head only for L,
            // so errorCountL is never below errorCountU; 2 wrong heads and 1 wrong relation give U
            // 2 and L 3.
            for (int i = 0; i < sentence.Length; i++)
            {
                DependencyWord word1 = sentence[i];
                DependencyWord word2 = contrastSentence[i];
                if (word1.HeadIndex != word2.HeadIndex)
                {
                    errorCountU++;
                    errorCountL++;
                }
                else if (word1.DepRel != word2.DepRel)
                {
                    errorCountL++;
                }
            }

            if (errorCountL < _lErrorCountLowBound || errorCountL > _lErrorCountHighBound) return false;
            if (errorCountU < _uErrorCountLowBound || errorCountU > _uErrorCountHighBound) return false;

            return true;
        }
    }
}
