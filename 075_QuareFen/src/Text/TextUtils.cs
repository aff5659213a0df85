namespace QuareFen.Text
{
    public static class TextUtils
    {
        /// <summary>
        /// Tests single UTF-16 units only; characters outside the Basic Multilingual Plane arrive
        /// as surrogate pairs, which fall in none of these ranges.
        /// </summary>
        public static bool IsCJKCharacter(char character)
        {
            return (character >= 0x1100 && character <= 0x11FF)
              || (character >= 0x2E80 && character <= 0x2EFF)
              || (character >= 0x2F00 && character <= 0x2FDF)
              || (character >= 0x3040 && character <= 0x309F)
              || (character >= 0x30A0 && character <= 0x30FF)
              || (character >= 0x3130 && character <= 0x318F)
              || (character >= 0x3300 && character <= 0x33FF)
              || (character >= 0x3400 && character <= 0x4DBF)
              || (character >= 0x4E00 && character <= 0x9FFF)
              || (character >= 0xAC00 && character <= 0xD7AF)
              || (character >= 0xFE30 && character <= 0xFE4F);
        }

        /// <summary>
        /// Counts the number of "words" in text. This method counts each run of
        /// characters that are neither whitespace nor "CJKV" as one word, and counts
        /// every "CJKV" character (e.g. such as a Chinese, Japanese, or Korean Character,
        /// which are often not separated by whitespace) as a word of its own.
        /// </summary>
        /// <param name="input">The text to count</param>
        /// <returns>Number of words in text</returns>
        public static int WordCount(this string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return 0;
            }

            // Starts true so that a run at the very start of the text is counted.
            bool countedPreviousCharacter = true;
            int count = 0;
            foreach (char c in input)
            {
                if (char.IsSeparator(c) || char.IsWhiteSpace(c))
                {
                    countedPreviousCharacter = true;
                }
                else if (IsCJKCharacter(c))
                {
                    // Each of these characters is a word on its own and also ends any run before
                    // it, so "ab漢cd" counts 3.
                    countedPreviousCharacter = true;
                    count++;
                }
                else
                {
                    // Only the first character of a run adds to the count. Punctuation forms runs
                    // too, e.g. "hello world" gives 2 and "a - b" gives 3.
                    if (countedPreviousCharacter)
                    {
                        count++;
                    }

                    countedPreviousCharacter = false;
                }
            }

            return count;
        }
    }
}
