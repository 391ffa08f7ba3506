/*
 * Turns the service's text fields into display values for bindings: dates are reformatted, a
 * base64 photo becomes an image, status codes become words, a visibility flag or a calendar
 * colour. The shared base casts the bound value to a string, turns null or non-string values into
 * an empty string, and hands that to the subclass's one-argument Convert. ConvertBack always
 * throws, so these converters only work in one-way bindings. FormatDate parses with the invariant
 * culture and formats the result the same way.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace DalsaNor.Models
{
    /// <summary>
    /// Converters for the service's text fields. Each converts one way; text that is empty or not
    /// of the expected kind is shown as it came.
    /// </summary>
    public abstract class ClsTextConverter : IValueConverter
    {
        /// <summary>
        /// Implementations always receive a non-null string.
        /// </summary>
        protected abstract object Convert(string text);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a string, such as a boxed DateTime, arrives as an empty string
            // rather than as its ToString text.
            return Convert(value as string ?? string.Empty);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        protected static string FormatDate(string text, string format)
        {
            // For example, a parsed time of 14:07:09 comes out as 14:07 with the HH:mm format,
            // while unparseable text is returned unchanged.
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date)
                ? date.ToString(format, CultureInfo.InvariantCulture) : text;
        }
    }
    /// <summary>
    /// A base64 photo to an image; no photo or bad text gives no image.
    /// </summary>
    public class clsConverterBase64ImageSource : ClsTextConverter
    {
        protected override object Convert(string text)
        {
            try
            {
                // An empty string decodes to an empty array, and that case returns null on the
                // next line.
                byte[] bytes = System.Convert.FromBase64String(text);
                // The stream factory captures the decoded bytes, so each time the image is loaded
                // it reads a fresh MemoryStream over the same array.
                return bytes.Length == 0 ? null : ImageSource.FromStream(() => new MemoryStream(bytes));
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
    public class ClsDateToStringConverter : ClsTextConverter
    {
        protected override object Convert(string text) => FormatDate(text, "dd-MMM-yyyy");
    }
    public class ClsDatetimeToStringConverter : ClsTextConverter
    {
        protected override object Convert(string text) => FormatDate(text, "dd-MMM-yyyy HH:mm:ss");
    }
    public class ClsDateTimeToTimeConverter : ClsTextConverter
    {
        protected override object Convert(string text) => FormatDate(text, "HH:mm");
    }
    public class ClsPunchstatusConverter : ClsTextConverter
    {
        protected override object Convert(string text)
        {
            // Trimming lets codes padded with spaces match, but an unmatched value is returned
            // untrimmed.
            switch (text.Trim())
            {
                case "N": return "Pending";
                case "Y": return "Approved";
                case "E": return "Not Approved";
                default: return text;
            }
        }
    }
    /// <summary>
    /// Cancel and approve act on pending applications only.
    /// </summary>
    public class ClsVisibilityConverter : ClsTextConverter
    {
        /// <summary>
        /// The result is a bool. Empty text and every code other than N give false.
        /// </summary>
        protected override object Convert(string text) => text.Trim() == "N";
    }
    /// <summary>
    /// A day's status to the colour the attendance calendar gives it.
    /// </summary>
    public class ClsColourToStatusConverter : ClsTextConverter
    {
        protected override object Convert(string text)
        {
            // The exact matches are checked before the Contains test on the same status.
            string status = text.Trim();
            if (status == "MIS")
                return Color.LightGreen;
            if (status == "A")
                return Color.Red;
            if (status == "P" || status == "POW" || status == "POH")
                return Color.DarkGreen;
            if (status == "WO" || status == "OD" || status == "H_OD")
                return Color.LightBlue;
            if (status == "STR")
                return Color.OrangeRed;
            if (status == "HLD")
                return Color.Green;
            // Because of that order, H_OD stays LightBlue, and only other codes containing H_ (a
            // case-sensitive match) turn gray.
            if (status.Contains("H_"))
                return Color.Gray;
            // Empty text and unknown codes give no visible colour.
            return Color.Transparent;
        }
    }
}
