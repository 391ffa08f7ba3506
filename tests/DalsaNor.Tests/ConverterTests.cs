/*
 * Checks the value converters directly by calling Convert with the invariant culture. It covers
 * date text formatting, punch status text and its pending-only visibility, calendar status
 * colours, and base64 photo decoding. Each case pairs an input with its expected output.
 */
using System.Globalization;
using DalsaNor.Models;
using Xamarin.Forms;
using Xunit;

namespace DalsaNor.Tests
{
    public class ConverterTests
    {
        /// <summary>
        /// Passes no parameter and the invariant culture, so month names are English, e.g. "Mar".
        /// </summary>
        static object Convert(IValueConverter converter, object value) =>
            converter.Convert(value, typeof(object), null, CultureInfo.InvariantCulture);

        [Theory]
        [InlineData("2026-03-05T09:07:08", "05-Mar-2026", "05-Mar-2026 09:07:08", "09:07")]
        [InlineData("", "", "", "")]
        [InlineData("not a date", "not a date", "not a date", "not a date")]
        public void DateConvertersFormatDatesAndPassOtherTextThrough(string text, string date, string dateTime, string time)
        {
            // "2026-03-05T09:07:08" becomes "05-Mar-2026"; the date-time converter appends
            // "09:07:08" and the time converter keeps "09:07". Empty text and text that is not a
            // date come back unchanged.
            Assert.Equal(date, Convert(new ClsDateToStringConverter(), text));
            Assert.Equal(dateTime, Convert(new ClsDatetimeToStringConverter(), text));
            Assert.Equal(time, Convert(new ClsDateTimeToTimeConverter(), text));
        }

        [Theory]
        [InlineData("N", "Pending", true)]
        [InlineData("Y", "Approved", false)]
        [InlineData("E", "Not Approved", false)]
        [InlineData("X", "X", false)]
        public void StatusTextAndPendingOnlyVisibility(string status, string text, bool visible)
        {
            Assert.Equal(text, Convert(new ClsPunchstatusConverter(), status));
            // The element is visible only for "N", the pending status.
            Assert.Equal(visible, Convert(new ClsVisibilityConverter(), status));
        }

        [Theory]
        [InlineData("P", "DarkGreen")]
        [InlineData("A", "Red")]
        [InlineData("MIS", "LightGreen")]
        [InlineData("WO", "LightBlue")]
        [InlineData("HLD", "Green")]
        [InlineData("H_CL", "Gray")]
        [InlineData("", "Transparent")]
        public void StatusColoursFollowTheCalendar(string status, string colour)
        {
            // Looks up the static Color field named by the case, so "DarkGreen" is compared with
            // Color.DarkGreen; an empty status gives Transparent.
            Assert.Equal(typeof(Color).GetField(colour).GetValue(null), Convert(new ClsColourToStatusConverter(), status));
        }

        [Fact]
        public void Base64PhotoBecomesAnImageAndBadTextNone()
        {
            // Valid base64 gives a StreamImageSource; empty, invalid or null text gives null.
            Assert.IsType<StreamImageSource>(Convert(new clsConverterBase64ImageSource(), "iVBORw0KGgo="));
            Assert.Null(Convert(new clsConverterBase64ImageSource(), ""));
            Assert.Null(Convert(new clsConverterBase64ImageSource(), "%%%"));
            Assert.Null(Convert(new clsConverterBase64ImageSource(), null));
        }
    }
}
