/*
 * Holds an inclusive index range with Position bounds, parsed from forms like "3", "2,", ",-1" or
 * "1,5", each number optionally led by a dot and a sign. IsMatch resolves absolute bounds against
 * the sentence length and relative ones against a base index. Combine builds a new range anchored
 * on another matcher or a fixed index, and ToString writes the comma form back.
 */
using System.Text.RegularExpressions;

namespace DependencyViewer.Search
{
    internal class PositionMatcher
    {
        private static readonly Regex Regex = new Regex(@"^((?<equal>\.?[+-]?\d+)|(?<low>\.?[+-]?\d+),|,(?<high>\.?[+-]?\d+)|(?<low>\.?[+-]?\d+),(?<high>\.?[+-]?\d+))$");
        /// <summary>
        /// An invalid matcher accepts every index and reports itself absolute.
        /// </summary>
        public bool Valid;

        /// <summary>
        /// Defaults kept when a string or constructor gives only one bound.
        /// </summary>
        public Position LowBound = new Position(1, true);
        public Position HighBound = new Position(-1, true);

        public PositionMatcher()
        {
        }

        public PositionMatcher(int equal)
        {
            Valid = true;
            LowBound = new Position(equal, true);
            HighBound = new Position(equal, true);
        }

        public PositionMatcher(Position lowBound, Position highBound)
        {
            Valid = true;
            LowBound = lowBound;
            HighBound = highBound;
        }

        public PositionMatcher(string str)
        {
            // Spaces are removed first; on a failed match Valid is false and both bounds keep
            // their defaults.
            str = str.Replace(" ", "");

            Match match = Regex.Match(str);

            if (match.Success)
            {
                Valid = true;
                Group lowGroup = match.Groups["low"];
                Group highGroup = match.Groups["high"];
                Group equalGroup = match.Groups["equal"];

                if (lowGroup.Success) LowBound = new Position(lowGroup.Value);
                if (highGroup.Success) HighBound = new Position(highGroup.Value);
                if (equalGroup.Success)
                {
                    LowBound = new Position(equalGroup.Value);
                    HighBound = new Position(equalGroup.Value);
                }
            }
            else
            {
                Valid = false;
            }
        }

        public bool IsAbsolute
        {
            get { return !Valid || (LowBound.IsAbsolute && HighBound.IsAbsolute); }
        }

        public PositionMatcher Combine(PositionMatcher baseMatcher, int length)
        {
            return new PositionMatcher
            {
                Valid = true,
                LowBound = baseMatcher.LowBound.Combine(LowBound, length),
                HighBound = baseMatcher.HighBound.Combine(HighBound, length),
            };
        }

        public PositionMatcher Combine(int baseIndex, int length)
        {
            return new PositionMatcher
            {
                Valid = true,
                LowBound = new Position(baseIndex, true).Combine(LowBound, length),
                HighBound = new Position(baseIndex, true).Combine(HighBound, length),
            };
        }

        /// <summary>
        /// Relative bounds are offsets from baseIndex, so low -1 and high 2 with base 5 accept 4 to
        /// 7; absolute bounds go through PositiveAbsolutValue with length.
        /// </summary>
        public bool IsMatch(int index, int length, int baseIndex)
        {
            if (!Valid) return true;

            if (LowBound.IsAbsolute && index < LowBound.PositiveAbsolutValue(length)) return false;
            if (!LowBound.IsAbsolute && index < baseIndex + LowBound.Value) return false;

            if (HighBound.IsAbsolute && index > HighBound.PositiveAbsolutValue(length)) return false;
            if (!HighBound.IsAbsolute && index > baseIndex + HighBound.Value) return false;

            return true;
        }

        public override string ToString()
        {
            if (!Valid) return "invalid";
            // An equal pair prints as one value, the same form the "equal" branch parses.
            if (LowBound.IsEquals(HighBound)) return LowBound.ToString();
            return LowBound + "," + HighBound;
        }

        /// <summary>
        /// Builds a new matcher with the same Valid flag and each bound replaced by its
        /// Position.Clone result.
        /// </summary>
        public PositionMatcher Clone()
        {
            return new PositionMatcher
            {
                Valid = Valid,
                LowBound = LowBound.Clone(),
                HighBound = HighBound.Clone(),
            };
        }
    }
}
