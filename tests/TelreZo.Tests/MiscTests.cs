/*
 * Pins the exact results of the clsMisc static helpers, the extension methods on strings, objects,
 * longs and dates, the SoundEx coder and the CSVStuff loader. Each case feeds a small input and
 * checks the exact value, including the fallback values for empty, malformed or out-of-range
 * input. Any change to these helpers therefore shows up here. Only two cases go beyond memory: the
 * fraction-of-a-year message answered under Ui, and a temp file that the CSV case deletes at the
 * end.
 */
using System;
using System.IO;
using Misc.Misc;
using Misc.SoundEx;
using Xunit;

namespace TelreZo.Tests
{
    // The rules the jobs rest on: number, price and date clean-up, the string helpers, the address
    // splitting helpers, SoundEx and the suburbs CSV.
    public class MiscTests
    {
        [Theory]
        [InlineData("12.5kg", 12.5)]
        [InlineData("$5", 0)]
        [InlineData("", 0)]
        public void ValKeepsOnlyTheLeadingNumber(string sText, double dExpected)
        {
            // Only a number at the very start counts, so a leading "$" gives 0 and an empty string
            // gives 0.
            Assert.Equal(dExpected, clsMisc.Val(sText));
        }

        [Fact]
        public void ConversionsGoThroughValAndDropFractions()
        {
            Assert.Equal(42, "42 Smith St".ToInt());
            // A fractional text like "12.7", or a negative one like "-3", gives 0 rather than a
            // rounded or signed value.
            Assert.Equal(0, "12.7".ToInt());
            Assert.Equal(0L, "-3".ToLong());
            // null converts to 0.
            Assert.Equal(0.0, ((object)null).ToDouble());
            // A digit char converts to its number value, here 7.
            Assert.Equal(7, clsMisc.Val('7'));
        }

        [Theory]
        [InlineData("$1,234.50", false, 1234.50)]
        [InlineData("(12.50)", false, -12.50)]
        [InlineData("100DB", false, -100)]
        [InlineData("100CR", false, 100)]
        [InlineData("100CR", true, -100)]
        [InlineData("abc", false, 0)]
        [InlineData("  ", false, 0)]
        public void CleanPriceReadsSignsAndMarkers(string sPrice, bool bCRNegative, double dExpected)
        {
            // Commas and "$" are dropped. Brackets or a DB suffix make the value negative, and a
            // CR suffix does so only when bCRNegative is true. Text with no number, or only
            // spaces, gives 0.
            Assert.Equal((decimal)dExpected, clsMisc.CleanPrice(sPrice, bCRNegative));
        }

        [Fact]
        public void DatesConvertBetweenAustralianUsAndLongForms()
        {
            Assert.Equal("03/15/2024", clsMisc.ConvertDateAsStringAUToDateAsStringUSA("15/03/2024 10:30:00 AM"));
            // An impossible day and month give the 01/01/1980 fallback, but text that is not a
            // date at all comes back unchanged.
            Assert.Equal("01/01/1980", clsMisc.ConvertDateAsStringAUToDateAsStringUSA("45/45/2024"));
            Assert.Equal("no date", clsMisc.ConvertDateAsStringAUToDateAsStringUSA("no date"));
            // Day and month are zero-padded to give ten characters.
            Assert.Equal("05/03/2024", clsMisc.ConvertDateAsStringAUToCorrect10Chars("5/3/2024"));
            Assert.Equal("15/03/2024", clsMisc.ConvertDateAsStringInLongFormatToDateAsString("20240315"));
            Assert.Equal("03/15/2024", clsMisc.ConvertDateAsStringInLongFormatToDateAsStringUSA("20240315"));
            Assert.Equal("03/15/2024", 20240315L.ConvertLongToDateStringUSA());
            // A long that is not a yyyymmdd value gives 1/1/1980.
            Assert.Equal(new DateTime(1980, 1, 1), 123L.ConvertLongToDate());
            Assert.Equal(20240315L, new DateTime(2024, 3, 15).ConvertDateToLong());
            // IsDate given the long 20240315 returns false.
            Assert.False(clsMisc.IsDate(20240315L));
        }

        [Fact]
        public void AddExAppliesDaysMonthsHalfMonthsAndWholeYears()
        {
            DateTime dt = new DateTime(2024, 1, 31);
            // One year, one month and one day added to 31/1/2024 end on 1/3/2025.
            Assert.Equal(new DateTime(2025, 3, 1), dt.AddEx(1, 1, 1));
            // Half a month moves 3/3 to 17/3 but 20/3 to 1/4, so it is not a fixed number of days.
            Assert.Equal(new DateTime(2024, 3, 17), new DateTime(2024, 3, 3).AddEx(0, 0.5, 0));
            Assert.Equal(new DateTime(2024, 4, 1), new DateTime(2024, 3, 20).AddEx(0, 0.5, 0));
            // A fraction of a year brings up a message, answered OK.
            using (new Ui())
                Assert.Equal(new DateTime(2026, 3, 20), new DateTime(2024, 3, 20).AddEx(2.5, 0, 0));
        }

        [Fact]
        public void StringExtensionsCutSafely()
        {
            Assert.Equal("AB", "ABCDE".Left(2));
            Assert.Equal("AB", "AB".Left(5));
            // Left and Right return the whole string when asked for more than it holds.
            Assert.Equal("CDE", "ABCDE".Right(3));
            Assert.Equal("AB", "AB".Right(5));
            Assert.Equal("BC", "ABCDE".Mid(1, 2));
            // Mid takes a zero-based start, and a span running past the end gives "".
            Assert.Equal("", "ABCDE".Mid(4, 2));
        }

        [Fact]
        public void CleanAndTestHelpersKeepTheAllowedCharacters()
        {
            // Underscore is kept along with letters and digits; "-", space and "!" are dropped.
            Assert.Equal("A1_b", clsMisc.CleanToAlphaNum_Only("A-1 _b!"));
            // true upper-cases the result.
            Assert.Equal("A1 B", clsMisc.CleanToAlphaNumSpace_Only("a1 b", true));
            Assert.Equal("12/3", clsMisc.CleanToNumExcept("UNIT 12/3", "/"));
            Assert.Equal("A-1b", clsMisc.CleanToAlphaNumExcept("A-1 b", "-"));
            // TestForNumExcept is true when any digit or excepted character appears anywhere in
            // the text.
            Assert.True(clsMisc.TestForNumExcept("SMITH 12", ""));
            Assert.False(clsMisc.TestForNumExcept("SMITH ST", ""));
            Assert.True(clsMisc.TestForNumExcept("UNIT/A", "/"));
            Assert.True(clsMisc.TestForAlphaNumExcept("-", "-"));
            // A space is neither alphanumeric nor the excepted "-".
            Assert.False(clsMisc.TestForAlphaNumExcept(" ", "-"));
        }

        [Fact]
        public void AddressSplittingHelpersFindTheStreetStart()
        {
            // With -1 the result is 5, the first space with no digit after it; with 4 the result
            // is -1.
            Assert.Equal(5, clsMisc.FindFirstSpacePositionInStringWithNoNumbersAfter("AB 12 CD EF", -1));
            Assert.Equal(-1, clsMisc.FindFirstSpacePositionInStringWithNoNumbersAfter("AB 12 CD EF", 4));
            // Positions are zero-based, so the first digit of "LOT12" is at 3.
            Assert.Equal(3, clsMisc.FindFirstDigitPositionInString("LOT12"));
            Assert.Equal("ABC", clsMisc.LeftSTRSetWidth("ABCDEF", 3));
            Assert.Equal("AB", clsMisc.LeftSTRSetWidth("AB", 4));
            // By default a shorter string is left as it is; false pads it with spaces to the
            // width.
            Assert.Equal("AB  ", clsMisc.LeftSTRSetWidth("AB", 4, false));
        }

        [Fact]
        public void SoundExCodesAndComparesNames()
        {
            // Letters with the same code fold together, so two different names share R163.
            Assert.Equal("R163", cSoundEx.SoundEx("Robert"));
            Assert.Equal("R163", cSoundEx.SoundEx("Rupert"));
            Assert.Equal("T522", cSoundEx.SoundEx("Tymczak"));
            // A one-letter name gives an empty code.
            Assert.Equal("", cSoundEx.SoundEx("A"));
            // The second argument sets the code length.
            Assert.Equal("S53", cSoundEx.SoundEx("Smith", 3));
            // Compare returns 0 when both names have the same code.
            Assert.Equal(0, cSoundEx.Compare("Robert", "Rupert"));
            // Difference scores 4 for codes that agree fully and lower for partial agreement, as
            // the 2 for the next pair shows.
            Assert.Equal(4, cSoundEx.Difference("Smith", "Smyth"));
            Assert.Equal(2, cSoundEx.Difference("Anne", "Andrew"));
            Assert.Equal(1, cSoundEx.Difference("A", "Smith"));
        }

        [Fact]
        public void CsvStuffSortsAfterTheHeaderAndFindsIgnoringCase()
        {
            string sFile = Path.GetTempFileName();
            // A header line and four suburbs out of order, with the suburb in column 1.
            File.WriteAllText(sFile, "PostCode,Suburb\r\n6160,FREMANTLE\r\n6000,Perth\r\n6008,SUBIACO\r\n6005,WEST PERTH\r\n");
            CSVStuff cSuburbs = new CSVStuff();
            cSuburbs.LoadCSVFile(sFile);
            // Sort(1) orders the rows by suburb but keeps the header at row 0, giving FREMANTLE at
            // 1, Perth at 2, SUBIACO at 3 and WEST PERTH at 4.
            cSuburbs.Sort(1);
            // Find ignores the spaces around the search text and ignores case.
            Assert.Equal(2, cSuburbs.Find(" perth ", 1, 1));
            Assert.Equal(3, cSuburbs.Find("Subiaco", 1, 1));
            // The header row is never matched, even when searched for by its own text.
            Assert.Equal(-1, cSuburbs.Find("Suburb", 1, 1));
            Assert.Equal(-1, cSuburbs.Find("MOSMAN", 1, 1));
            Assert.Equal(4, cSuburbs.Find("West", 1, 1));
            // A whole first word matches WEST PERTH, but a partial word does not.
            Assert.Equal(-1, cSuburbs.Find("Wes", 1, 1));
            File.Delete(sFile);
        }
    }
}
