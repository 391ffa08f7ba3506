/*
 * Builds in code the list cell for one attendance record: a coloured status bar beside a grid of
 * labels bound to the record's DCRC_ properties, wrapped in a frame and a padded view.
 * LoadDataTemplate creates new controls on each call and gets its value converters through
 * FindResource. FindResource searches parentValues in order and then the application resources.
 * parentValues has to be assigned before LoadDataTemplate runs, because FindResource iterates it
 * directly.
 */
using Xamarin.Forms;

namespace DalsaNor.Views
{
	public partial class ViewAttendanceTabbedPage
	{
		private sealed partial class AttendanceDetailTemplate
		{
			/// <summary>
			/// The elements whose resources hold the row's converters, nearest first.
			/// </summary>
			internal object[] parentValues;

			internal object LoadDataTemplate()
			{
				var statusBox = new BoxView
				{
					WidthRequest = 30d,
					HeightRequest = 50d
				};
				// The bar's colour comes from DCRC_STATUS through the converter. If no resource
				// holds the key, the cast of null gives a binding with no converter.
				statusBox.SetBinding(BoxView.ColorProperty, new Binding("DCRC_STATUS", converter: (IValueConverter)FindResource("ColourToStatusConverter")));

				var grid = new Grid();
				// Only row 0 is defined here; the Grid supplies the rows 1 to 3 that the labels
				// below use.
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				// The two equal star widths split the row evenly, so each column gets half the
				// width.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });

				var dateLabel = new Label { FontSize = 16d, VerticalOptions = LayoutOptions.CenterAndExpand };
				Grid.SetColumn(dateLabel, 0);
				Grid.SetRow(dateLabel, 0);
				dateLabel.SetBinding(Label.TextProperty, new Binding("DCRC_DateOFFICE", converter: (IValueConverter)FindResource("DateToStringConverter"), stringFormat: "Date : {0:F0}"));
				grid.Children.Add(dateLabel);

				var inLabel = new Label { FontSize = 16d, VerticalOptions = LayoutOptions.StartAndExpand };
				Grid.SetColumn(inLabel, 0);
				Grid.SetRow(inLabel, 1);
				inLabel.SetBinding(Label.TextProperty, new Binding("DCRC_IN1", converter: (IValueConverter)FindResource("DateTotimeConverter"), stringFormat: "IN: {0:F0}"));
				grid.Children.Add(inLabel);

				var outLabel = new Label { FontSize = 16d, VerticalOptions = LayoutOptions.CenterAndExpand };
				Grid.SetColumn(outLabel, 1);
				Grid.SetRow(outLabel, 1);
				outLabel.SetBinding(Label.TextProperty, new Binding("DCRC_OUT1", converter: (IValueConverter)FindResource("DateTotimeConverter"), stringFormat: "OUT : {0:F0}"));
				grid.Children.Add(outLabel);

				var statusLabel = new Label { FontSize = 16d, VerticalOptions = LayoutOptions.CenterAndExpand };
				Grid.SetColumn(statusLabel, 0);
				Grid.SetRow(statusLabel, 2);
				statusLabel.SetBinding(Label.TextProperty, new Binding("DCRC_STATUS", stringFormat: "Status : {0:F0}"));
				grid.Children.Add(statusLabel);

				var hoursLabel = new Label { FontSize = 16d, VerticalOptions = LayoutOptions.CenterAndExpand };
				Grid.SetColumn(hoursLabel, 1);
				Grid.SetRow(hoursLabel, 2);
				// The F0 format only changes numbers: a value of 7.6 would show as "Work Hours :
				// 8". Strings coming from the converters pass through unchanged.
				hoursLabel.SetBinding(Label.TextProperty, new Binding("DCRC_HOURSWORKED", stringFormat: "Work Hours : {0:F0}"));
				grid.Children.Add(hoursLabel);

				var lateLabel = new Label { FontSize = 12d, VerticalOptions = LayoutOptions.CenterAndExpand };
				Grid.SetColumn(lateLabel, 0);
				Grid.SetRow(lateLabel, 3);
				lateLabel.SetBinding(Label.TextProperty, new Binding("DCRC_LATEARRIVAL", stringFormat: "Late Arrival: {0:F0}"));
				grid.Children.Add(lateLabel);

				var earlyLabel = new Label { FontSize = 12d, VerticalOptions = LayoutOptions.CenterAndExpand };
				Grid.SetColumn(earlyLabel, 1);
				Grid.SetRow(earlyLabel, 3);
				earlyLabel.SetBinding(Label.TextProperty, new Binding("DCRC_EARLYDEPARTURE", stringFormat: "Early Departure: {0:F0}"));
				grid.Children.Add(earlyLabel);

				var innerStack = new StackLayout();
				innerStack.Children.Add(grid);

				var outerStack = new StackLayout { Orientation = StackOrientation.Horizontal };
				outerStack.Children.Add(statusBox);
				outerStack.Children.Add(innerStack);

				var frame = new Frame
				{
					OutlineColor = Color.Accent,
					Padding = new Thickness(10d),
					Content = outerStack
				};

				var contentView = new ContentView
				{
					Padding = new Thickness(5d),
					Content = frame
				};

				// The whole tree is built again on each call, so rows never share controls.
				return new ViewCell { View = contentView };
			}

			/// <summary>
			/// The first match wins, so a nearer element's resource shadows the same key further
			/// out. Entries that are not VisualElements are skipped.
			/// </summary>
			private object FindResource(string key)
			{
				foreach (var parent in parentValues)
				{
					if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
						return value;
				}
				// If Application.Current or its Resources is null, or the key is missing, appValue
				// stays null and null is returned.
				object appValue = null;
				Application.Current?.Resources?.TryGetValue(key, out appValue);
				return appValue;
			}
		}
	}
}
