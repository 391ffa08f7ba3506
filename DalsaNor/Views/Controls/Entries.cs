/*
 * Two Entry subclasses that hold border settings as bindable properties, so XAML can set or bind
 * them. Each CLR property only forwards to GetValue and SetValue; nothing here draws.
 */
using Xamarin.Forms;

namespace DalsaNor
{
    /// <summary>
    /// An Entry whose rounded border its renderer draws from these properties.
    /// </summary>
    public class CustomEntry : Entry
    {
        /// <summary>
        /// Defaults: a radius of 0 with curved corners on, so corners look square until
        /// CornerRadius is set.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(CustomEntry), 0);
        public static readonly BindableProperty IsCurvedCornersEnabledProperty =
            BindableProperty.Create(nameof(IsCurvedCornersEnabled), typeof(bool), typeof(CustomEntry), true);
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CustomEntry), Color.Gray);
        /// <summary>
        /// Width is a whole number, with a default of 1.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(CustomEntry), 1);

        public int CornerRadius
        {
            get => (int)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
        public bool IsCurvedCornersEnabled
        {
            get => (bool)GetValue(IsCurvedCornersEnabledProperty);
            set => SetValue(IsCurvedCornersEnabledProperty, value);
        }
        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }
        public int BorderWidth
        {
            get => (int)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }
    }
}

namespace DalsaNor.Views.Controls
{
    /// <summary>
    /// An Entry drawn with an outline of BorderColor by its renderer.
    /// </summary>
    public class EntryOutlined : Entry
    {
        /// <summary>
        /// Registered separately from CustomEntry's BorderColor, with blue rather than gray as its
        /// default, so a style set on one class does not reach the other.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(EntryOutlined), Color.Blue);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }
    }
}
