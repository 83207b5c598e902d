using System;
using System.Collections.Generic;

namespace Utils
{
    public static class Arrays
    {
        /// <summary>True when both arrays have the same length and the same bytes.</summary>
        public static bool ByteArraysAreEqual(byte[] a, byte[] b)
        {
            if (a == null || b == null)
                return a == b;
            if (a.Length != b.Length)
                return false;
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                    return false;
            }
            return true;
        }

        /// <summary>Index of the first occurrence of sequence in data, -1 when absent.</summary>
        public static int GetSequencePos<T>(T[] data, T[] sequence)
        {
            EqualityComparer<T> cmp = EqualityComparer<T>.Default;
            for (int i = 0; i + sequence.Length <= data.Length; i++)
            {
                int j = 0;
                while (j < sequence.Length && cmp.Equals(data[i + j], sequence[j]))
                    j++;
                if (j == sequence.Length)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// True when the bytes are printable ASCII (plus tab and line feed) that can go into an
        /// XML text value verbatim: no markup characters to escape, and no carriage return,
        /// which an XML reader would normalise away.
        /// </summary>
        public static bool IsTextArrayAndValidXmlValue(byte[] bytes)
        {
            foreach (byte b in bytes)
            {
                if (b == '\t' || b == '\n')
                    continue;
                if (b < 0x20 || b > 0x7E || b == '<' || b == '>' || b == '&')
                    return false;
            }
            return true;
        }

        /// <summary>A copy of length elements starting at index.</summary>
        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }
    }
}
