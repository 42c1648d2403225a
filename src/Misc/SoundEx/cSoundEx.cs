using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Linq.Expressions;

using C1.Win.C1Ribbon;
using C1.C1Zip;

using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;

namespace Misc.SoundEx
{
    /// <summary>
    /// A class to implement the SOUNDEX algorithm. There are variants of the SOUNDEX
    /// algorithm; this class implements one of them.
    /// An additional comparison function has been added to this implementation.
    /// Comparisons are based on a sequential scan as opposed to direct comparisons
    /// of end keys, and this allows you to specify the length of string against which
    /// to compare.
    /// This class requires no additional instantiation. You can use the SoundEx function
    /// by calling it directly:
    ///    cSoundEx.SoundEx("Soundex");
    ///    cSoundEx.SoundEx("Soundex", 5);
    /// </summary>
    public class cSoundEx
    {

        private const int DEFAULT_LENGTH = 4;
        private const string VALUES = "01230120022455012623010202";

        /// <summary>
        /// Returns the soundex for the specified word.
        /// </summary>
        /// <param name="s">A value to calculate the soundex of.</param>
        /// <returns>The soundex for string s.</returns>
        public static string SoundEx(string s)
        {
            return SoundEx(s, DEFAULT_LENGTH);
        }

        /// <summary>
        /// Returns the soundex for the specified word, with the specified length.
        /// </summary>
        /// <param name="s">A value to calculate the soundex of.</param>
        /// <param name="length">The length of the string to use in the calculation.</param>
        /// <returns>A soundex string against which to compare.</returns>
        public static string SoundEx(string s, int length)
        {
            // Null or one-character input gives "" rather than a zero-padded code, so all such
            // inputs compare equal to each other.
            if (s == null || s.Length < 2)
                return "";
            StringBuilder builder = new StringBuilder(s.Length);
            string data = s.ToUpper();
            Boolean first = true;
            char last = ' ';
            foreach (char c in data)
            {
                int index = c - 'A';
                // Non-letters are skipped without resetting last. Letters sharing a code with the
                // previous letter collapse into one, and vowels (code '0') update last without
                // being written. The first letter is kept as itself.
                if (index >= 0 && index < 26 && VALUES[index] != last)
                {
                    last = VALUES[index];
                    if (first)
                    {
                        builder.Append(c);
                        first = false;
                    }
                    else if (last != '0')
                        builder.Append(last);
                    // Stops once the code reaches the requested length, e.g. 4 chars for the
                    // default.
                    if (builder.Length == length)
                        break;
                }
            }
            // Short codes are padded with '0' to the requested length.
            while (builder.Length < length)
                builder.Append('0');
            return builder.ToString();
        }

        /// <summary>
        /// Compares two strings and returns a number based on the soundex comparison at
        /// 4, the default length.
        /// </summary>
        /// <param name="s1">A string to compare.</param>
        /// <param name="s2">A string to compare.</param>
        /// <returns>-1 if the soundex of s1 is has less value than the soundex of s2.
        /// 0 if the soundex of s1 is equal to the soundex of s2. +1 if the soundex
        /// of s1 is greater than the soundex of s2.</returns>
        public static int Compare(string s1, string s2)
        {
            return String.Compare(SoundEx(s1), SoundEx(s2));
        }

        /// <summary>
        /// Compares two strings and returns a number based on the soundex comparison at
        /// the specified length.
        /// </summary>
        /// <param name="s1">A string to compare.</param>
        /// <param name="s2">A string to compare.</param>
        /// <param name="length">The length of the strings to use in the comparison.</param>
        /// <returns>-1 if the soundex of s1 is has less value than the soundex of s2.
        /// 0 if the soundex of s1 is equal to the soundex of s2. +1 if the soundex
        /// of s1 is greater than the soundex of s2.</returns>
        public static int Compare(string s1, string s2, int length)
        {
            return String.Compare(SoundEx(s1, length), SoundEx(s2, length));
        }

        /// <summary>
        /// Compares two strings and returns a 1-4 value based on how many characters
        /// of the soundex of the respective strings match.
        /// </summary>
        /// <param name="data1">The first string to compare.</param>
        /// <param name="data2">The second string to compare.</param>
        /// <returns>A 1-4 indicating how many characters of the respective soundex
        /// strings match.</returns>
        public static int Difference( string data1, string data2 )
	    {
		    int diff = 0;
		    string s1 = SoundEx(data1);
		    string s2 = SoundEx(data2);
		    // The score runs from 1 to 4: equal codes give 4, and matching substrings of the first
		    // code's digits are scored against the second code. An empty code (null or one-character
		    // word) matches no other.
		    if ( s1 == s2 )
			    diff = 4;
		    else if ( s1.Length > 0 && s2.Length > 0 )
		    {
			    string s1_4 = s1.Substring(1,3);
			    string s1_5 = s1.Substring(2,2);
			    string s1_3 = s1.Substring(1,2);
			    string s1_1 = s1.Substring(1,1);
			    string s1_2 = s1.Substring(2,1);
			    string s1_6 = s1.Substring(3,1);
    			
			    if( s2.IndexOf(s1_4) > -1 )
				    diff = 3;
			    else if( s2.IndexOf(s1_5) > -1 )
				    diff = 2;
			    else if( s2.IndexOf(s1_3) > -1 )
				    diff = 2;
			    else
			    {
				    if ( s2.IndexOf(s1_1) > -1 )
					    diff++;
				    if ( s2.IndexOf(s1_2) > -1 )
					    diff++;
				    if ( s2.IndexOf(s1_6) > -1 )
					    diff++;
			    }
			    // A matching first letter adds one on top of the digit score.
			    if( s1.Substring(0,1) == s2.Substring(0,1) )
				    diff++;
		    }
		    // A total of 0 is reported as 1, so the result is never 0.
		    return ((diff==0) ? 1:diff);
	    }


    }
}
