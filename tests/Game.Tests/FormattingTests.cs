/*
 * Pins the client's text formatting: grouped and shortened money, times built from second counts,
 * a culture-dependent day and month, parsing of translation lines, and the MD5 hex of a password.
 */
using System.Reflection;
using Xunit;

public class FormattingTests
{
    [Theory]
    [InlineData(1234567L, "1\u00A0234\u00A0567")]
    [InlineData(12345L, "12\u00A0345")]
    [InlineData(999L, "999")]
    public void MoneyIsGroupedInThrees(long money, string shown)
    {
        Assert.Equal(shown, Utilities.FormatMoneyDelimiter(money));
    }

    [Theory]
    [InlineData(1250000L, "1.2M")]
    [InlineData(3000L, "3K")]
    [InlineData(950L, "950")]
    public void MoneyIsShortenedWithOneTruncatedDecimal(long money, string shown)
    {
        Assert.Equal(shown, Utilities.FormatMoneyShort(money));
    }

    [Fact]
    public void TimesAreFormattedFromSeconds()
    {
        // 90061 s = 25 h 1 m 1 s, and hours are not folded into days. 3725 s = 1 h 2 m 5 s, shown
        // without its seconds. The significant-parts form keeps the two largest non-zero units,
        // for example 1d 1h for 90061.
        Assert.Equal("25:01:01", TimeUtils.ConvertTimestampToDateFormat(90061));
        Assert.Equal("01:02", TimeUtils.ConvertTimestampToHoursAndMinutes(3725));
        Assert.Equal("1h 2m", TimeUtils.ConvertTimestampToSignificantParts(3725));
        Assert.Equal("59s", TimeUtils.ConvertTimestampToSignificantParts(59));
        Assert.Equal("1d 1h", TimeUtils.ConvertTimestampToSignificantParts(90061));
    }

    [Fact]
    public void DayAndMonthKeepTheCulturesDots()
    {
        // A German device; the German texts are not here, so the language is set as its setter
        // would set it.
        var language = typeof(LocalizationManager).GetField("_currentLanguage", BindingFlags.NonPublic | BindingFlags.Static);
        object before = language.GetValue(null);
        try
        {
            language.SetValue(null, "de");
            Assert.Equal("05.12", TimeUtils.GetDayMonthDate(new System.DateTime(2024, 12, 5)));
        }
        finally
        {
            language.SetValue(null, before);
        }
    }

    [Fact]
    public void TranslationParsesKeyTextLines()
    {
        var translation = new Translation();
        // Value "a=b" shows that a line splits at its first '='. Lines starting with '#' and lines
        // without '=' are skipped. A literal \n becomes a newline. When IDS_B repeats, the first
        // value is kept.
        translation.Parse("# comment\nIDS_A=a=b\nno key here\nIDS_B=first\\nline\nIDS_B=second");

        Assert.Equal("a=b", translation.GetTranslation("IDS_A"));
        Assert.Equal("first\nline", translation.GetTranslation("IDS_B"));
        // A missing key comes back as the key itself.
        Assert.Equal("IDS_MISSING", translation.GetTranslation("IDS_MISSING"));
    }

    [Fact]
    public void PasswordHashIsLowercaseMd5Hex()
    {
        // The expected value is 32 lowercase hex digits, with no dashes or upper case.
        Assert.Equal("5f933566e6a228758725650790720349", Crypto.GetMD5String("password"));
    }
}
