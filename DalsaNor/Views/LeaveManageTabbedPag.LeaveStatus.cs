/*
 * Builds and drives the leave-management tabs. Tapping a leave item copies its values into the
 * cwUpDate fields and switches to the second tab. The cancel handler sends the stored account and
 * the chosen leave id to the API, shows the returned alert text, and may push a fresh copy of this
 * page. CreateLeaveRequestCell builds a list cell in code, wiring its cancel button to LvCancel
 * with the row's RAPD_ID as the parameter.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Essentials;

using DalsaNor.Services;
using DalsaNor.Models;
using static DalsaNor.Models.ItemList;

using Xamarin.Forms.Xaml;
using Newtonsoft.Json;



namespace DalsaNor.Views
{
    public partial class LeaveManageTabbedPag : TabbedPage
    {
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected async override void OnCurrentPageChanged()
        {
                      // The page title follows the selected tab's title, so the bar shows which
                      // tab is open.
                      Title = CurrentPage.Title; // optional

            base.OnCurrentPageChanged();
        }

        public async void LvReqView_Reflash(object sender, ItemTappedEventArgs e)
        {
            // The item is read as dynamic, so RAPD_ID, FromDate and the other members are looked
            // up at run time, and a missing member throws inside this handler.
            dynamic t = e.Item;
            cwUpDate.selectedLV = t.RAPD_ID;

            cwUpDate.LV_FromDate.Date = t.FromDate;
            cwUpDate.LV_FromTime = t.FromTime;
            cwUpDate.LV_ToDate.Date = t.ToDate;
            cwUpDate.LV_ToTime = t.ToTime;
            cwUpDate.LV_Duration = t.NoOfHour;
            cwUpDate.LV_ReasonIndex = t.Reason;

            // Index 1 is the second child page, so Children must hold at least two pages or this
            // line throws.
            TbPgLeaveManage.CurrentPage = TbPgLeaveManage.Children[1];
        }

        public async void LvCancel(object sender, EventArgs e)
        {
            try
            {
                // The parameter is taken from either a Button or a MenuItem. Any other sender
                // gives null, so the int cast below throws and the catch block shows the message.
                var commandParameter = (sender as Button)?.CommandParameter ?? (sender as MenuItem)?.CommandParameter;
                cwShow.selectedLV = (int)commandParameter;

                string account = await SecureStorage.GetAsync(ItemList.MyAccount);
                List<System.Collections.Generic.KeyValuePair<string, string>> kvList = new List<System.Collections.Generic.KeyValuePair<string, string>>();
                // Because nameof is used, the keys sent are "account" and "selectedLV". Renaming
                // either variable changes the request keys.
                kvList.Add(new System.Collections.Generic.KeyValuePair<string, string>(nameof(account), account));
                kvList.Add(new System.Collections.Generic.KeyValuePair<string, string>(nameof(cwShow.selectedLV), cwShow.selectedLV.ToString()));

                ApiServices apiServices = new ApiServices();
                var mascontent = await apiServices.GetDataFromAPI("CancleLeaveByUser", kvList);

                // The response body is parsed as LeaveManage, and only its AlertText is used here.
                LeaveManage autoString = JsonConvert.DeserializeObject<LeaveManage>(mascontent.Content);

                await DisplayAlert("ระบบแจ้งเตือน", autoString.AlertText, "ปิด");

                // Under the Shell the stack's root slot is null, so this page stands in for it there.
                var r = Navigation.NavigationStack.Last() ?? this;
                // This compares the top page's ToString output with this type's full name. When
                // they match, a new instance is pushed so the list is rebuilt after the cancel.
                if (r.ToString() == "DalsaNor.Views.LeaveManageTabbedPag")
                {
                    LeaveManageTabbedPag Contact = new LeaveManageTabbedPag();
                    await this.Navigation.PushAsync(Contact);
                }
            }
            catch (Exception ex)
            {
                // Cast, storage, network and JSON failures all end here, and only the exception
                // message is shown.
                await DisplayAlert("Info", ex.Message.ToString(), "OK");
            }
        }

        /// <summary>
        /// The page's own resources are searched before the application's, so a page key shadows an
        /// app key. A missing key, or a value that is not a converter, gives null, and the bindings
        /// then use raw values.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }

        private Label CreateLeaveLabel(Binding textBinding)
        {
            var label = new Label
            {
                FontSize = 16,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Text is bound rather than set, so each label reads from the cell's BindingContext.
            label.SetBinding(Label.TextProperty, textBinding);
            return label;
        }

        private ViewCell CreateLeaveRequestCell()
        {
            // This one lookup serves all three date bindings below.
            var dateConverter = FindConverter("DatetimeToStringConverter");

            var details = new StackLayout();
            details.Children.Add(CreateLeaveLabel(new Binding("CreatedDate", converter: dateConverter, stringFormat: "Apply Date : {0:F0}")));
            details.Children.Add(CreateLeaveLabel(new Binding("FromDate", converter: dateConverter, stringFormat: "FromDate : {0:F0}")));
            details.Children.Add(CreateLeaveLabel(new Binding("ToDate", converter: dateConverter, stringFormat: "ToDate : {0:F0}")));
            // Reason feeds both this Leave line and the Reason line further down.
            details.Children.Add(CreateLeaveLabel(new Binding("Reason", stringFormat: "Leave : {0:F0}")));
            details.Children.Add(CreateLeaveLabel(new Binding("NoOfHour", stringFormat: "Duration : {0:F0}")));
            details.Children.Add(CreateLeaveLabel(new Binding("Reason", stringFormat: "Reason : {0:F0}")));

            var cancelButton = new Button { Text = "Cancle" };
            Grid.SetColumn(cancelButton, 1);
            Grid.SetRow(cancelButton, 0);
            cancelButton.Clicked += LvCancel;
            // The row's RAPD_ID becomes the CommandParameter, which LvCancel casts to int.
            cancelButton.SetBinding(Button.CommandParameterProperty, new Binding("RAPD_ID"));
            // Status is passed through VisibilityConverter to decide whether the cancel button
            // shows for this row.
            cancelButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Status", converter: FindConverter("VisibilityConverter")));

            var buttonGrid = new Grid();
            buttonGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            // There is one 50-unit row and two equal star columns, and the button sits in column
            // 1, the right half.
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            buttonGrid.Children.Add(cancelButton);
            details.Children.Add(buttonGrid);

            var row = new StackLayout { Orientation = StackOrientation.Horizontal };
            row.Children.Add(new BoxView { Color = Color.Green, WidthRequest = 20, HeightRequest = 50 });
            row.Children.Add(details);

            var frame = new Frame
            {
                OutlineColor = Color.Accent,
                Padding = new Thickness(10),
                Content = row
            };

            // The 5-unit ContentView padding keeps the framed cells apart in the list.
            return new ViewCell
            {
                View = new ContentView
                {
                    Padding = new Thickness(5),
                    Content = frame
                }
            };
        }



    }
}
