/*
 * Builds the attendance summary list of the tabbed page in code, with no XAML. It gives the page a
 * new AttendanceViewModel, then assigns SummaryList a row template. The template shows each list
 * item as seven label pairs, a caption on the left and a bound count on the right. The values come
 * from the bindings on each item, so the template depends on property names that the item type
 * must expose.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DalsaNor.Models;
using DalsaNor.ViewModels.ReportPage;

namespace DalsaNor.Views
{
	public partial class ViewAttendanceTabbedPage : TabbedPage
	{
		/// <summary>
		/// Each call replaces the page's view model and the list's template, so any state held by
		/// the previous view model is dropped.
		/// </summary>
		void LoadSummaryTemplate()
		{
            // Clearing the context first detaches every page binding from the old model before the
            // new one is attached.
            BindingContext = null;
            BindingContext = new AttendanceViewModel();



            // The factory runs once per cell the list creates, so every row gets its own grid and
            // labels and no controls are shared between rows.
            var summaryTemplate = new DataTemplate(() =>
            {
                // The star widths split the cell 70/30 by ratio: on a 300-unit-wide row the
                // caption column gets 210 units and the value column 90. Only row 0 is declared,
                // and the Grid adds further rows for children placed at rows 1 to 6.
                Grid grid = new Grid
                {
                    RowDefinitions =
                    {
                            new RowDefinition { Height = GridLength.Auto },
                    },
                    ColumnDefinitions =
                    {
                    new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) }
                    }

                };

                var Label_Present = new Label
                {
                    Text = "Present :",
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    TextColor = Color.DarkGreen
                };
                grid.Children.Add(Label_Present, 0, 0);


                var Label_PresentValue = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    TextColor = Color.DarkGreen
                };
                // Value bindings resolve against the list item carried by the cell, not the page's
                // AttendanceViewModel. The path must match the item's property name exactly, and a
                // path that does not match leaves the label empty.
                Label_PresentValue.SetBinding(Label.TextProperty, new Binding("DCRC_PersentValue"));

                grid.Children.Add(Label_PresentValue, 1, 0);


                var Label_Absent = new Label
                {
                    Text = "Absent :",
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    TextColor = Color.Red
                };
                // The row index passed here sets the vertical order: Present 0, Absent 1, Early
                // Departure 2, Late Arrival 3, Leave 4, Holiday 5, Week Off 6.
                grid.Children.Add(Label_Absent, 0, 1);


                var Label_AbsentValue = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    TextColor = Color.Red
                };
                Label_AbsentValue.SetBinding(Label.TextProperty, new Binding("DCRC_AbsentValue"));

                grid.Children.Add(Label_AbsentValue, 1, 1);


                var Label_ED = new Label
                {
                    Text = "Early Departure :",
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    TextColor = Color.Green
                };
                grid.Children.Add(Label_ED, 0, 2);


                var Label_EDValue = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    TextColor = Color.Green
                };
                // Caption and value share one colour per category, so a category's colour must be
                // changed on both labels.
                Label_EDValue.SetBinding(Label.TextProperty, new Binding("DCRC_EARLYDEPARTURE"));

                grid.Children.Add(Label_EDValue, 1, 2);


                var Label_LateArrival = new Label
                {
                    Text = "Late Arrival :",
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    TextColor = Color.Red
                };
                grid.Children.Add(Label_LateArrival, 0, 3);


                var Label_LateValue = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    TextColor = Color.Red
                };
                Label_LateValue.SetBinding(Label.TextProperty, new Binding("DCRC_LATEARRIVAL"));

                grid.Children.Add(Label_LateValue, 1, 3);


                var Label_Leave = new Label
                {
                    Text = "Leave :",
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    TextColor = Color.Red
                };
                grid.Children.Add(Label_Leave, 0, 4);


                var Label_LeaveValue = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    TextColor = Color.Red
                };
                Label_LeaveValue.SetBinding(Label.TextProperty, new Binding("DCRC_LeaveValue"));

                grid.Children.Add(Label_LeaveValue, 1, 4);


                var Label_Holiday = new Label
                {
                    Text = "Holiday :",
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    TextColor = Color.Green
                };
                grid.Children.Add(Label_Holiday, 0, 5);


                var Label_HolidayValue = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    TextColor = Color.Green
                };
                Label_HolidayValue.SetBinding(Label.TextProperty, new Binding("DCRC_HLDvalue"));
                grid.Children.Add(Label_HolidayValue, 1, 5);


                var Label_WeekOff = new Label
                {
                    Text = "Week Off :",
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    TextColor = Color.LightBlue
                };
                grid.Children.Add(Label_WeekOff, 0, 6);


                var Label_WeekOffValue = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    TextColor = Color.LightBlue
                };
                Label_WeekOffValue.SetBinding(Label.TextProperty, new Binding("DCRC_WOvalue"));
                grid.Children.Add(Label_WeekOffValue, 1, 6);





                // The grid is wrapped in a ViewCell because a ListView item template must produce
                // a Cell, not a bare View.
                var cell = new ViewCell { View = grid };

                return cell;
            });
            // The factory does not run at this point; it only runs when SummaryList renders items
            // from its ItemsSource.
            SummaryList.ItemTemplate = summaryTemplate;




        }
	}
}
