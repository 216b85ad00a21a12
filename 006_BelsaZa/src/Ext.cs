/*
 * String extensions that lower-case only ASCII A–Z by adding 0x20 (so 'A', 65, becomes 'a', 97),
 * leave every other character unchanged, and can trim whitespace in the same pass; null gives an
 * empty string.
 */
using System;

internal static class Ext
{
    ///<summary>Calls Value.ToLower(), but without the culture bullshit</summary>
    public static string ToLowerFast(this string value)
    {
        if (value != null)
        {
            char[] chars = value.ToCharArray();

            int length = chars.Length;
            for (int i = 0; i < length; i++)
                if (chars[i] >= 'A' && chars[i] <= 'Z')
                    chars[i] = (char)(chars[i] + 0x20);

            return new string(chars);

        }

        return string.Empty;
    }

    ///<summary>Combines String.ToLowerFast() and String.Trim() in an optimized way</summary>
    public static string TrimAndLowerFast(this string value)
    {
        if (value == null)
            return string.Empty;

        char[] chars = value.ToCharArray();

        int start = 0, end = chars.Length - 1, length = chars.Length;

        for (; start < length; start++)
            if (!char.IsWhiteSpace(chars[start]))
                break;

        // For all-whitespace input start reaches length, and this loop does not run. "   " gives
        // start 3 and end 2, so the count end - start + 1 is 0 and the result is empty.
        for (; end > start; end--)
            if (!char.IsWhiteSpace(chars[end]))
                break;

        for (int i = start; i <= end; i++)
            if (chars[i] >= 'A' && chars[i] <= 'Z')
                chars[i] = (char)(chars[i] + 0x20);

        return new string(chars, start, end - start + 1);
    }
}
