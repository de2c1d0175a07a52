/*
 * Finds phone numbers in free text with libphonenumber, skips matches that look like date ranges,
 * and turns the rest into HTML tel links. GatherTelLinks appends a span per kept match to a
 * caller-owned list, in match order. InsertHtmlTelATags then wraps each span of the original text
 * in an anchor.
 */
using System.Collections.Generic;
using PhoneNumbers;
using System.Text.RegularExpressions;
using System.Text;

namespace EventApp;

public class CheckPhoneNo
{
    private static readonly Regex[] phFalsePositives =
    {
        // Phone numbers can be a part of a date range, but not a part of
        // the standard phone number pattern.
        new Regex(@"(?:^|\s)\d\d\.\d\d\s*-\s*\d\d\.\d\d(?:$|\s)")
    };

    public CheckPhoneNo()
    {
    }


    // Gather via the Google PhoneNumberUtils
    public void GatherTelLinks(List<LinkSpec> linkSpecs, string input)
    {
        foreach (PhoneNumberMatch phoneNumberMatch in PhoneNumberUtil.GetInstance().FindNumbers(input, null, PhoneNumberUtil.Leniency.POSSIBLE, long.MaxValue))
        {
            bool foundFalsePositive = false;
            foreach (Regex regex in phFalsePositives)
            {
                if (regex.IsMatch(phoneNumberMatch.RawString))
                {
                    foundFalsePositive = true;
                    break;
                }
            }
            if (!foundFalsePositive)
            {
                string phoneDigitsOnly = PhoneNumberUtil.NormalizeDigitsOnly(phoneNumberMatch.RawString);
                // End is exclusive: Start 10 with raw "555 1234" gives End 18; the URL keeps
                // digits only, "tel:5551234".
                linkSpecs.Add(new LinkSpec { Url = "tel:" + phoneDigitsOnly, Start = phoneNumberMatch.Start, End = phoneNumberMatch.Start + phoneNumberMatch.RawString.Length });
            }
        }
    }

    public string InsertHtmlTelATags(List<LinkSpec> lstPhoneNr, string input)
    {
        StringBuilder inputSb = new StringBuilder(input);
        string closeTagA = "</a>";
        string fmtOpenTagA = "<a href='{0}'>";
        // Inserting from the last span backwards keeps earlier offsets valid, which holds only if
        // the list is ascending and non-overlapping.
        for (int i = lstPhoneNr.Count - 1; i >= 0; --i)
        {
            // The closing tag goes in first so Start still points at unshifted text.
            inputSb.Insert(lstPhoneNr[i].End, closeTagA);
            inputSb.Insert(lstPhoneNr[i].Start, string.Format(fmtOpenTagA, lstPhoneNr[i].Url));
        }
        return inputSb.ToString();
    }


    public class LinkSpec
    {
        public string Url { get; set; }
        public int Start { get; set; }
        public int End { get; set; }

    }

}
