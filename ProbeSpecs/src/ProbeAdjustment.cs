/*
 * Holds a list of doubles read from delimited text and writes it back as ';'-terminated text.
 * Parse finds the one separator in use, turns line breaks into that separator and reads each token
 * as a number. A mixed decimal mark or mixed separators makes it fail. operator== compares lists
 * element by element through DoubleComparer(3), and Equals and != both route through operator==.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using Physics;
using Utils;

namespace ProbeSpecs
{
    public class ProbeAdjustment
    {
        public List<double> elements { get { return _elements; } }
        public int Count {  get { return elements.Count; } }

        protected List<double> _elements = new List<double>();

        /// <summary>
        /// Widens each float to double into a fresh list, so the caller's float list is not
        /// referenced afterwards.
        /// </summary>
        public ProbeAdjustment(List<float> elements)
        {
            _elements = new List<double>();
            foreach (float el in elements)
                _elements.Add((double)el);
        }

        public ProbeAdjustment(List<double> elements)
        {
            // Stores the caller's list reference itself, so later changes to that list are seen
            // through elements.
            _elements = elements;
        }
        
        public ProbeAdjustment(ProbeAdjustment adj)
        {
            // Builds a new list from the other instance's elements, so the two instances do not
            // share a list.
            _elements = new List<double>(adj.elements);
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType()) return false;
            ProbeAdjustment other = (ProbeAdjustment)obj;
            return (this == other);
        }

        public override int GetHashCode()
        {
            throw new NotImplementedException("Sorry, Don't know what GetHashCode should do for this class");
        }

        public override string ToString()
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder();
            // Each element is written with at most six decimals and followed by ';', trailing one
            // included: 1.5 and 2 give "1.5;2;". Parse drops the trailing empty token, so this
            // text reads back.
            for (int i = 0; i < _elements.Count; i++)
            {
                str.Append(_elements[i].ToString("0.######", CultureInfo.InvariantCulture));
                str.Append(';');
            }
            return str.ToString();
        }

        public static bool operator==(ProbeAdjustment pa1, ProbeAdjustment pa2)
        {
            bool match = false;
            // Two null references are equal and a single null is unequal, so comparing with null
            // never dereferences.
            if (ReferenceEquals(pa1, null) && ReferenceEquals(pa2, null)) match = true;
            else if (ReferenceEquals(pa1, null) || ReferenceEquals(pa2, null)) match = false;
            else match = pa1.elements.SequenceEqual(pa2.elements, new DoubleComparer(3));

            return match;
        }

        public static bool operator!=(ProbeAdjustment pa1, ProbeAdjustment pa2)
        {
            return !(pa1 == pa2);
        }

        public static bool Parse(string str, out ProbeAdjustment pa)
        {
            bool created = false;
            pa = null;
            bool error = false;
            // A null or empty string leaves pa null and returns false.
            if (!string.IsNullOrEmpty(str))
            {
                // Turns the two-character texts \t, \n and \r into the real control characters
                // before the separator search.
                str = str.Replace(@"\t", "\t");
                str = str.Replace(@"\n", "\n");
                str = str.Replace(@"\r", "\r");
                char[] sep = { ';', '\t', ' ' };
                int nr_results = 0;
                char separator = sep[0];
                // Exactly one of ';', tab and space may occur: "1;2" picks ';', while "1; 2" has
                // two kinds and "1.5" has none, so both fail.
                foreach (char s in sep)
                {
                    if (str.Contains(s))
                    {
                        separator = s;
                        nr_results++;
                    }
                }
                if (nr_results != 1)
                    error = true;
                char[] nr_sep = { '.', ',' };
                int nr_dec_sep = 0;
                // Either '.' or ',' may serve as the decimal mark, but not both: "1.5;2,5" fails,
                // while "1,5;2,5" is accepted and read as 1.5 and 2.5.
                foreach (char s in nr_sep)
                {
                    if (str.Contains(s))
                    {
                        nr_dec_sep += 1;
                    }
                }
                if (nr_dec_sep > 1)
                    error = true;

                if (!error)
                {
                    // Line breaks become the chosen separator, and repeats of it are passed
                    // through CollapseDuplicatedChar before splitting, so multi-line input reads
                    // as one list.
                    str = str.Replace(Environment.NewLine, separator + "").Replace('\r', separator).Replace('\n', separator);
                    str = StringUtils.CollapseDuplicatedChar(str, separator);
                    List<double> elements = new List<double>();
                    string[] tokens = str.Split(new char[] { separator });

                    // Remove all empty tokens from the end of the tokens list
                    while ((tokens.Length != 0) && String.IsNullOrEmpty(tokens.Last()))
                        tokens = Arrays.SubArray(tokens, 0, tokens.Length - 1);

                    for (int i = 0; !error && i < tokens.Length; i++)
                    {
                        double el = -1;
                        // Tokens are trimmed, ',' becomes '.', and only a sign and a decimal point
                        // are allowed, so exponents or thousands marks fail. The first bad or
                        // empty token stops the loop.
                        if (Double.TryParse(tokens[i].Trim().Replace(",", "."), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out el))
                        {
                            elements.Add(el);
                        }
                        else
                        {
                            error = true;
                            break;
                        }
                    }

                    if (!error)
                    {
                        // pa is set only when every token parsed; otherwise it stays null.
                        pa = new ProbeAdjustment(elements);
                        created = true;
                    }
                }
            }
            return created;
        }
    }
}
