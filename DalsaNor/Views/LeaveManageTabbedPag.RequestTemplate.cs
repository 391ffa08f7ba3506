/*
 * Builds the list cell used to show one punch request: labels bound to the request's fields, and a
 * pair of buttons that route clicks to the owning page's Approve and notApprove handlers. The cell
 * is built in code rather than XAML, and converters are looked up by key, first in the page's
 * resources and then in the application's. The root field must be assigned before LoadDataTemplate
 * runs, because the button handlers are taken from it.
 */
using DalsaNor.Models;
using System;
using Xamarin.Forms;

namespace DalsaNor.Views
{
    public partial class LeaveManageTabbedPag : TabbedPage
    {
        private sealed partial class PunchRequestTemplate
        {
            /// <summary>
            /// Owning page; supplies the click handlers and the first resource dictionary searched
            /// by FindConverter. It must be set before LoadDataTemplate is called.
            /// </summary>
            internal LeaveManageTabbedPag root;

            /// <summary>
            /// Builds a fresh cell each time it is called; every control binds to the cell's
            /// BindingContext, so one template serves every item in the list.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var paycodeLabel = new Label
                {
                    FontSize = 22,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                // The F0 specifier only changes numeric values (rounding them to whole numbers, so
                // 123.6 shows as "Paycode: 124"); a string value is inserted unchanged.
                paycodeLabel.SetBinding(Label.TextProperty, new Binding("empm_paycode", stringFormat: "Paycode: {0:F0}"));

                var nameLabel = new Label
                {
                    FontSize = 16,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("EMPM_Name", stringFormat: "Name : {0:F0}"));

                var designationLabel = new Label
                {
                    FontSize = 16,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                designationLabel.SetBinding(Label.TextProperty, new Binding("Designation", stringFormat: "Designation : {0:F0}"));

                var punchDateTimeLabel = new Label
                {
                    FontSize = 16,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The converter runs before StringFormat, so the date is first turned into text
                // and the F0 specifier then has no effect on it.
                punchDateTimeLabel.SetBinding(Label.TextProperty, new Binding("RAPD_PunchDateTime", converter: FindConverter("DatetimeToStringConverter"), stringFormat: "PunchDateTime : {0:F0}"));

                var reasonLabel = new Label
                {
                    FontSize = 16,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                reasonLabel.SetBinding(Label.TextProperty, new Binding("Reason", stringFormat: "Reason : {0:F0}"));

                var statusLabel = new Label
                {
                    FontSize = 16,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Status is shown through a converter rather than raw, so the label shows the
                // converted text, not the stored value.
                statusLabel.SetBinding(Label.TextProperty, new Binding("Status", converter: FindConverter("PunchstatusConverter"), stringFormat: "Status : {0:F0}"));

                var approveButton = new Button
                {
                    Text = "Approved"
                };
                Grid.SetColumn(approveButton, 0);
                Grid.SetRow(approveButton, 0);
                // Both buttons share the same CommandParameter binding below, so the handlers can
                // read the request's RAPD_ID from the sender button instead of from the list
                // selection.
                approveButton.Clicked += new EventHandler(root.Approve);
                approveButton.SetBinding(Button.CommandParameterProperty, new Binding("RAPD_ID"));
                // Visibility depends on Status through VisibilityConverter, so both buttons show
                // or hide together for a given request.
                approveButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Status", converter: FindConverter("VisibilityConverter")));

                var notApproveButton = new Button
                {
                    Text = "Not Approved"
                };
                Grid.SetColumn(notApproveButton, 1);
                Grid.SetRow(notApproveButton, 0);
                notApproveButton.Clicked += new EventHandler(root.notApprove);
                notApproveButton.SetBinding(Button.CommandParameterProperty, new Binding("RAPD_ID"));
                notApproveButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Status", converter: FindConverter("VisibilityConverter")));

                var buttonGrid = new Grid
                {
                    RowDefinitions = {
                        new RowDefinition
                        {
                            // Auto height lets the row size itself to the buttons.
                            Height = GridLength.Auto
                        }
                    },
                    ColumnDefinitions = {
                        new ColumnDefinition
                        {
                            // Equal star weights of 50 and 50 split the width in half; a hidden
                            // button still leaves its column in place.
                            Width = new GridLength(50, GridUnitType.Star)
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(50, GridUnitType.Star)
                        }
                    },
                    Children = {
                        approveButton,
                        notApproveButton
                    }
                };

                // Padding on the outer ContentView separates neighbouring cells, while the Frame's
                // padding spaces the content inside its outline.
                return new ViewCell
                {
                    View = new ContentView
                    {
                        Padding = 5,
                        Content = new Frame
                        {
                            OutlineColor = Color.Accent,
                            Padding = 10,

                            Content = new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Children = {
                                    new BoxView
                                    {
                                        // A fixed red strip of 20 by 50 marks the left edge of
                                        // every cell, whatever the request's status.
                                        Color = Color.Red,
                                        WidthRequest = 20,
                                        HeightRequest = 50
                                    },
                                    new StackLayout
                                    {
                                        Children = {
                                            paycodeLabel,
                                            nameLabel,
                                            designationLabel,
                                            punchDateTimeLabel,
                                            reasonLabel,
                                            statusLabel,
                                            buttonGrid
                                        }
                                    }
                                }
                            }
                        }
                    }
                };
            }

            /// <summary>
            /// Lets a page-level resource override an application-level one with the same key.
            /// </summary>
            private IValueConverter FindConverter(string key)
            {
                // TryGetValue avoids an exception when the page does not define the key, so the
                // search can fall through.
                if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out object value))
                {
                    // The cast throws InvalidCastException if the resource under this key is not
                    // an IValueConverter.
                    return (IValueConverter)value;
                }
                // The ResourceDictionary indexer throws KeyNotFoundException if the key is also
                // missing at application level.
                return (IValueConverter)Application.Current.Resources[key];
            }
        }
    }
}
