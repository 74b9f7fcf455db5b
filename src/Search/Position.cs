using System;
using System.Linq;

namespace DependencyViewer.Search
{
    /// <summary>
    /// The data structure of searching pattern
    /// </summary>
    class Position
    {
        /// <summary>
        /// True for absolute and false for relative
        /// </summary>
        public bool IsAbsolute;

        /// <summary>
        /// Represents the positon of the word to the left of searching pattern
        /// </summary>
        public int Value;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">Value</param>
        /// <param name="isAbsolute">True for absolute and false for relative</param>
        public Position(int value, bool isAbsolute = true)
        {
            Value = value;
            IsAbsolute = isAbsolute;
        }

        /// <summary>
        /// Constructor from string, such as ".-1", "-1", "0", "1", "2"
        /// </summary>
        /// <param name="str">string</param>
        public Position(string str)
        {
            // A leading "." marks a relative position; ".-1" gives relative -1 and "-1" absolute
            // -1.
            if (str.StartsWith("."))
            {
                IsAbsolute = false;
                str = str.Substring(1);
            }
            else
            {
                IsAbsolute = true;
            }

            // int.Parse throws on text that is not an integer.
            Value = int.Parse(str);
        }

        /// <summary>
        /// Determines whether pattern of current object equals to pattern of other
        /// argument
        /// </summary>
        /// <param name="other">another Position object</param>
        /// <returns></returns>
        public bool IsEquals(Position other)
        {
            // If other is null, pattern of current object is null
            // There's no way for current object and other to equal to each other
            if (other == null)
            {
                return false;
            }

            // Compare one by one
            return IsAbsolute == other.IsAbsolute && Value == other.Value;
        }

        /// <summary>
        /// Combine current pattern with an other pattern, where the current pattern
        /// is the head of a head-mod relationshio
        /// </summary>
        /// <param name="position">The pattern is mod</param>
        /// <param name="length">The length of the word sequence</param>
        /// <returns></returns>
        public Position Combine(Position position, int length)
        {
            // An absolute mod ignores this position and yields its non-negative index.
            if (position.IsAbsolute)
            {
                // Simply return the new absolute postion
                return new Position(position.PositiveAbsolutValue(length));
            }
            else
            {
                // Relative plus relative adds the offsets, e.g. .1 with .-2 gives .-1. An absolute
                // head is offset by the mod, counting from the end when negative: length 5, head
                // 2, mod .-1 gives 1; head -1, mod .-1 gives 3. Results are clamped at 0 only from
                // below.
                if (!IsAbsolute)
                {
                    // Relative-relative combine: relative
                    return new Position(Value + position.Value, false);
                }
                else
                {
                    // Absolute-relative combine: absolute
                    if (Value >= 0)
                    {
                        // Absolute left-relative combine
                        return new Position(Value + position.Value >= 0
                                                ? Value + position.Value : 0); // 'Average numbers'(Arithmetic mean) may be a more reasonable option
                    }
                    else
                    {
                        // Absolute right-relative combine
                        // sth. like "A_B" combine "-1_.-1" will get advantages
                        return new Position(length + Value + position.Value >= 0
                                                ? length + Value + position.Value : 0); //Same as left-ralative combine
                    }
                }
            }
        }

        /// <summary>
        /// Convert position to an positive absoulte index (numbers start from zero)
        /// </summary>
        /// <param name="length">The length of the word sequence</param>
        /// <returns></returns>
        public int PositiveAbsolutValue(int length)
        {
            // Negative values count from the end: length 5 turns -1 into 4 and -7 into 0; values
            // of 0 or more return unchanged, even past the end.
            if (Value < 0)
            {
                if (length + Value >= 0)
                {
                    return length + Value;
                }
                else
                {
                    return 0; // 'Average numbers'(Arithmetic mean) may be a more reasonable option
                }
            }
            else
            {
                return Value;
            }
        }

        /// <summary>
        /// Show the token string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Produces the same text the string constructor reads, e.g. ".-1".
            return (IsAbsolute ? "" : ".") + Value;
        }

        /// <summary>
        /// Duplicate the object
        /// </summary>
        /// <returns></returns>
        public Position Clone()
        {
            return new Position(Value, IsAbsolute);
        }
    }
}
