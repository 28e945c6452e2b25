/*
 * Holds a contact's name parts, address, phone, mail and web data. Static checks decide whether a
 * phone number or web address is usable, and a helper strips a phone number down to dialable
 * digits. Name joins the non-blank name parts, trimmed, with single spaces.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Gem2Go.Contracts
{
    /// <summary>
    /// Contact of a detail item, handed to the dialer, mail, share and save-contact actions.
    /// </summary>
    public class ContactData
    {
        /// <summary>
        /// Checks shape only: one @ with non-space text before it and a host containing a dot after
        /// it.
        /// </summary>
        public static string emailValidationRegex = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";

        public string TitelVorangestellt { get; set; }
        public string Vorname { get; set; }
        public string Nachname { get; set; }
        public string TitelNachgestellt { get; set; }
        public string Strasse { get; set; }
        public string Hausnummer { get; set; }
        public string Plz { get; set; }
        public string Ort { get; set; }
        public string Telefon1 { get; set; }
        public string Mobile { get; set; }
        public string EMail { get; set; }
        public string Web { get; set; }

        public string Name
        {
            get { return getCombinedName(); }
        }

        public string getCombinedName()
        {
            return string.Join(" ", new[] { TitelVorangestellt, Vorname, Nachname, TitelNachgestellt }.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
        }

        public static bool isTelefonValid(string telefon)
        {
            // Allows an optional leading plus, then digits, spaces, slashes, parentheses and
            // hyphens, with at least one digit somewhere. For example " +1 (0)2/3-4 " passes after
            // trimming, while "abc" and a lone "+" fail.
            return !string.IsNullOrWhiteSpace(telefon) && Regex.IsMatch(telefon.Trim(), @"^\+?[0-9 /()\-]*[0-9][0-9 /()\-]*$");
        }

        public static bool isWebValid(string web)
        {
            if (string.IsNullOrWhiteSpace(web))
                return false;
            string url = web.Trim();
            if (!url.Contains("://"))
                url = "http://" + url;
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) && uri.Host.Contains(".");
        }

        public static string getNormalizedTelefon(string telefon)
        {
            if (string.IsNullOrEmpty(telefon))
                return telefon;
            // Every non-digit is dropped, and the plus survives only at the start. For example "
            // +43 (0)1/234" becomes "+4301234", including the zero in parentheses. Null or empty
            // input is returned as it is.
            string digits = new string(telefon.Where(char.IsDigit).ToArray());
            return telefon.TrimStart().StartsWith("+") ? "+" + digits : digits;
        }
    }
}
