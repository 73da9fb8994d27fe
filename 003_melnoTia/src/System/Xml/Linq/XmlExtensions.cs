/*
 * Reads and writes simple typed values as child elements of an XElement. The readers look up the
 * first child with the given name and return an empty string, zero or a default DateTime when it
 * is missing or its text doesn't parse. Numbers and dates are parsed with the invariant culture.
 * AddElement turns a value into invariant-culture text, round-trip dates or Base64 before
 * appending it as a new child.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml.Linq;

namespace System.Xml.Linq
{
    public static class XmlExtensions
    {
        public static string StringValue(this XElement element, string elementName)
        {
            XElement child = element.Element(elementName);
            if (child == null)
                return string.Empty;
            return child.Value;
        }

        public static DateTime DateTimeValue(this XElement element, string elementName)
        {
            XElement child = element.Element(elementName);
            if (child == null)
                return new DateTime();

            DateTime result;
            // If parsing fails, TryParse leaves result as DateTime.MinValue, the same value a
            // missing element gives, and RoundtripKind keeps the Kind stated in an "o" string.
            DateTime.TryParse(child.Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out result);
            return result;
        }

        public static int IntValue(this XElement element, string elementName)
        {
            XElement child = element.Element(elementName);
            if (child == null)
                return 0;

            int result = 0;
            // A failed parse, such as "12.5" or "abc", leaves result at 0, so bad text looks the
            // same as a missing child.
            int.TryParse(child.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
            return result;
        }

        public static double DoubleValue(this XElement element, string elementName)
        {
            XElement child = element.Element(elementName);
            if (child == null)
                return 0;

            double result = 0;
            double.TryParse(child.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
            return result;
        }

        public static XElement AddElement(this XElement pElement, string pName, object pValue)
        {
            // A null value becomes an empty element instead of throwing.
            if (pValue == null)
                pValue = string.Empty;

            // Types not matched below, such as int or long, keep this ToString, which uses the
            // current culture.
            string lvAdd = pValue.ToString();

            if (pValue is string)
                lvAdd = GetUtf8(pValue.ToString());

            if (pValue is double)
                lvAdd = ((double)pValue).ToString(CultureInfo.InvariantCulture);

            if (pValue is Single)
                lvAdd = ((Single)pValue).ToString(CultureInfo.InvariantCulture);

            if (pValue is Decimal)
                lvAdd = ((Decimal)pValue).ToString(CultureInfo.InvariantCulture);

            // The round-trip "o" form keeps fractions of a second and the Kind, which
            // DateTimeValue reads back.
            if (pValue is DateTime)
                lvAdd = ((DateTime)pValue).ToString("o", CultureInfo.InvariantCulture);

            if (pValue is bool)
                lvAdd = ((bool)pValue).ToString();

            if (pValue is Guid)
                lvAdd = ((Guid)pValue).ToString();

            // Without this, a byte array would be written as its type name.
            if (pValue is byte[])
                lvAdd = Convert.ToBase64String((byte[])pValue);

            XElement newElement = new XElement(pName, lvAdd);
            pElement.Add(newElement);
            return newElement;
        }

        public static string GetUtf8(string value)
        {
            // Encoding and then decoding returns the same text, except that unpaired surrogates
            // become U+FFFD.
            var utf8Encoding = new UTF8Encoding();

            var utf8Bytes = utf8Encoding.GetBytes(value);
            return System.Text.Encoding.UTF8.GetString(utf8Bytes, 0, utf8Bytes.Length);
        }
    }
}
