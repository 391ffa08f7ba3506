/*
 * Builds, in code, the list cell for one missed-punch request: a red marker beside a framed stack
 * of labels showing the request's fields, plus a pair of approve and not-approve buttons. Each
 * label binds by property name to whatever item becomes the cell's binding context. Some bindings
 * pass through converters fetched by key with FindConverter. The buttons send the bound RAPD_ID to
 * the Approve and notApprove handlers, and the Status value decides whether they are shown.
 */
using DalsaNor.Models;
using DalsaNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaNor.Views
{
    public partial class MissedpunchTabbedPage : TabbedPage
    {
        /// <summary>
        /// The cell holds no data of its own; values appear once the list sets its binding context
        /// to a request item, so every binding path must match that item's property names exactly,
        /// including case.
        /// </summary>
        private ViewCell CreateMissedPunchCell()
        {
            var marker = new BoxView
            {
                Color = Color.Red,
                WidthRequest = 20d,
                HeightRequest = 50d
            };

            var paycodeLabel = new Label
            {
                FontSize = 22d,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            // If the paycode is numeric, F0 drops decimals, so 1234.6 shows as "Paycode: 1235";
            // for string values the specifier has no effect.
            paycodeLabel.SetBinding(Label.TextProperty, new Binding("empm_paycode", stringFormat: "Paycode: {0:F0}"));

            var nameLabel = new Label
            {
                FontSize = 16d,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding("EMPM_Name", stringFormat: "Name : {0:F0}"));

            var designationLabel = new Label
            {
                FontSize = 16d,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            designationLabel.SetBinding(Label.TextProperty, new Binding("Designation", stringFormat: "Designation : {0:F0}"));

            var punchDateTimeLabel = new Label
            {
                FontSize = 16d,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The converter runs before the string format is applied; if FindConverter returns
            // null, the raw value is formatted instead.
            punchDateTimeLabel.SetBinding(Label.TextProperty, new Binding("RAPD_PunchDateTime",
                converter: FindConverter("DatetimeToStringConverter"),
                stringFormat: "PunchDateTime : {0:F0}"));

            var reasonLabel = new Label
            {
                FontSize = 16d,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            reasonLabel.SetBinding(Label.TextProperty, new Binding("Reason", stringFormat: "Reason : {0:F0}"));

            var statusLabel = new Label
            {
                FontSize = 16d,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            statusLabel.SetBinding(Label.TextProperty, new Binding("Status",
                converter: FindConverter("PunchstatusConverter"),
                stringFormat: "Status : {0:F0}"));

            // Two star columns of equal weight (50 and 50) split the width in half, one button per
            // column.
            var buttonGrid = new Grid();
            buttonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });

            var approveButton = new Button { Text = "Approved" };
            Grid.SetColumn(approveButton, 0);
            Grid.SetRow(approveButton, 0);
            approveButton.Clicked += Approve;
            approveButton.SetBinding(Button.CommandParameterProperty, new Binding("RAPD_ID"));
            // Both buttons bind visibility to Status through the same converter, so they always
            // appear or disappear together.
            approveButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Status", converter: FindConverter("VisibilityConverter")));
            buttonGrid.Children.Add(approveButton);

            var notApproveButton = new Button { Text = "Not Approved" };
            Grid.SetColumn(notApproveButton, 1);
            Grid.SetRow(notApproveButton, 0);
            notApproveButton.Clicked += notApprove;
            notApproveButton.SetBinding(Button.CommandParameterProperty, new Binding("RAPD_ID"));
            notApproveButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Status", converter: FindConverter("VisibilityConverter")));
            buttonGrid.Children.Add(notApproveButton);

            var details = new StackLayout();
            details.Children.Add(paycodeLabel);
            details.Children.Add(nameLabel);
            details.Children.Add(designationLabel);
            details.Children.Add(punchDateTimeLabel);
            details.Children.Add(reasonLabel);
            details.Children.Add(statusLabel);
            details.Children.Add(buttonGrid);

            var row = new StackLayout { Orientation = StackOrientation.Horizontal };
            row.Children.Add(marker);
            row.Children.Add(details);

            var frame = new Frame
            {
                OutlineColor = Color.Accent,
                Padding = new Thickness(10d),
                Content = row
            };

            var container = new ContentView
            {
                Padding = new Thickness(5d),
                Content = frame
            };

            return new ViewCell { View = container };
        }

        /// <summary>
        /// Looks for the key in this page's resources, then in each child page's resources, then in
        /// the application's resources, returning the first match.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                // The cast throws InvalidCastException if the key names a resource that is not a
                // value converter.
                return (IValueConverter)value;
            }
            // A key defined on several child pages resolves to the first child that has it, in tab
            // order.
            foreach (var child in Children)
            {
                if (child.Resources != null && child.Resources.TryGetValue(key, out value))
                {
                    return (IValueConverter)value;
                }
            }
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value))
            {
                return (IValueConverter)value;
            }
            // A null converter leaves the binding in place, but the value is then shown
            // unconverted.
            return null;
        }
    }
}
