using System;
using System.Globalization;
using System.Text.RegularExpressions;

/// <summary>
/// Checks of what the user types into the account forms.
/// </summary>
public class RegexUtilities
{
    private static readonly TimeSpan MatchTimeout = TimeSpan.FromMilliseconds(250);

    private const string EMAIL_PATTERN =
        @"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*" +
        @"@([a-z0-9]([a-z0-9-]*[a-z0-9])?\.)+[a-z0-9]([a-z0-9-]*[a-z0-9])?$";

    /// <summary>
    /// An address "local@domain.tld": a dot-separated local part, and a domain of at least two
    /// labels. International domain names are checked in their ASCII form.
    /// </summary>
    public bool IsValidEmail(string email)
    {
        if (string.IsNullOrWhiteSpace(email))
        {
            return false;
        }

        try
        {
            email = Regex.Replace(email, @"(@)(.+)$", ToAsciiDomain, RegexOptions.None, MatchTimeout);
            return Regex.IsMatch(email, EMAIL_PATTERN, RegexOptions.IgnoreCase, MatchTimeout);
        }
        catch (RegexMatchTimeoutException)
        {
            return false;
        }
        catch (ArgumentException)
        {
            return false;
        }
    }

    private static string ToAsciiDomain(Match match)
    {
        // Throws ArgumentException for a domain that is not a valid name.
        return match.Groups[1].Value + new IdnMapping().GetAscii(match.Groups[2].Value);
    }
}
