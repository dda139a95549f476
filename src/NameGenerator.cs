/*
 * Produces successive short identifiers by writing a counter in base 62 over a
 * digit-underscore-letter alphabet, skipping any string that starts with a digit.
 */
using System.Text.RegularExpressions;
using System;
namespace JavascriptCompactor
{
    public class NameGenerator
    {
        private char[] chars;
        private int i = 0;
        public NameGenerator()
        {
            chars = "0123456789_abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
        }

        public string GetNext()
        {
            int charsLength = chars.Length;
            string str = string.Empty;
            int index = i;

            do
            {
                str = chars[index % charsLength] + str;
                index = index / charsLength;
            }
            while (index > 0);

            if (Regex.IsMatch(str, "^[0-9]"))
            {
                // Adding 62^(length-1) advances the leading character by one: i=62 gives "10", so
                // i becomes 124 and the retry gives "20".
                i += (int)Math.Pow(charsLength, str.Length - 1);
                return GetNext();
            }

            ++i;

            return str;
        }
    }
}
