/*
 * Builds the leave page's four tabs in code (Application, Balance, Status and Request) and talks
 * to the service rooted at GlobalVariables.ApiUrl. InitializeTabs has to run before
 * GetLeaveBalance, GetMyLeavestatus and GetReportingLeaveInfo, because those read the pickers and
 * radio buttons it creates and fill the lists it attaches. The three loaders each post a JSON
 * model with a new HttpClient and put the deserialized reply into a ListView's ItemsSource.
 * Posting a leave and approving or rejecting one use GlobalVariables.strRES as scratch space for
 * the reply, parse it by splitting on colons, and clear it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DalsaNor.Models;
using Newtonsoft.Json;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaNor.Views
{
    public partial class LeaveManageTabbedPag : TabbedPage
    {
        /// <summary>
        /// These controls are created in InitializeTabs and stay null until it runs, so any handler
        /// or loader called earlier would throw.
        /// </summary>
        private ToolbarItem Logout;
        /// <summary>
        /// Each end picker's MinimumDate is bound to its start picker's Date, so an end date cannot
        /// be picked earlier than its start date.
        /// </summary>
        private DatePicker FromDatePicker, ToDatePicker, startDatePicker, endDatePicker, startReqDatePicker, endReqDatePicker;
        private Editor Reason;
        private Button btnLeavepost, btnSearch, btnReqSearch;
        private ListView MyLeaveBalList, LvStatusList, PunchRequestList;
        /// <summary>
        /// The first four filter the Status tab and the Req four filter the Request tab.
        /// GetMyLeavestatus and GetReportingLeaveInfo read them to build the status code they send.
        /// </summary>
        private RadioButton radPending, radApproved, radNotApproved, radAll, radReqPending, radReqApproved, radReqNotApproved, radReqAll;
        private ContentPage LeaveRequest;

        /// <summary>
        /// Builds all four tabs in code; templates need their parent chain assigned before use.
        /// </summary>
        private void InitializeTabs()
        {
            // OnCurrentPageChanged later replaces this with the selected tab's title.
            Title = "Leave Management";

            Logout = new ToolbarItem { IconImageSource = "logout.png" };
            Logout.Clicked += Logout_Clicked;
            ToolbarItems.Add(Logout);

            // Application tab
            FromDatePicker = new DatePicker { Format = "dd-MMM-yyyy", Margin = new Thickness(0, 0, 0, 0) };
            // OnDateSelected is attached to every picker but has an empty body, so the chosen
            // dates are only read when a request is built.
            FromDatePicker.DateSelected += OnDateSelected;

            ToDatePicker = new DatePicker { Format = "dd-MMM-yyyy", Margin = new Thickness(0, 0, 0, 0) };
            // The binding source is FromDatePicker itself, so MinimumDate follows it without any
            // binding context.
            ToDatePicker.SetBinding(DatePicker.MinimumDateProperty, new Binding("Date", source: FromDatePicker));
            ToDatePicker.DateSelected += OnDateSelected;

            Reason = new Editor
            {
                Placeholder = "Enter Reason for Leave Application.",
                HeightRequest = 100,
                WidthRequest = 300
            };

            // Four auto-height rows hold From, To, Duration and Reason; the two star columns split
            // the width equally between labels and inputs.
            var applicationGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            // The overload Add(view, left, top) takes the column first and then the row, so (0, 0)
            // is the first column of the first row.
            applicationGrid.Children.Add(new Label
            {
                Text = "From Date:",
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            }, 0, 0);
            applicationGrid.Children.Add(FromDatePicker, 1, 0);
            applicationGrid.Children.Add(new Label
            {
                Text = "To Date:",
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            }, 0, 1);
            applicationGrid.Children.Add(ToDatePicker, 1, 1);
            applicationGrid.Children.Add(new Label
            {
                Text = "Leave Duration :",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = Color.Blue,
                FontAttributes = FontAttributes.Bold
            }, 0, 2);
            applicationGrid.Children.Add(new Label
            {
                Text = "Reason :",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = Color.Blue,
                FontAttributes = FontAttributes.Bold
            }, 0, 3);
            applicationGrid.Children.Add(Reason, 1, 3);

            btnLeavepost = new Button
            {
                Text = "Leave Post",
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.Purple,
                TextColor = Color.White,
                CornerRadius = 10,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button))
            };
            // The button sends the picked dates and the Reason text to SaveLeaveApplication.
            btnLeavepost.Clicked += btnLeavepost_clicked;

            var applicationStack = new StackLayout();
            applicationStack.Children.Add(applicationGrid);
            applicationStack.Children.Add(btnLeavepost);

            var applicationFrame = new Frame
            {
                CornerRadius = 10,
                BackgroundColor = Color.LightYellow,
                BorderColor = Color.Black,
                Padding = new Thickness(10),
                Content = applicationStack
            };

            var applicationPage = new ContentPage
            {
                Title = "Application",
                Content = applicationFrame
            };
            // The order of Children.Add sets the tab indexes: Application 0, Balance 1, Status 2
            // and Request 3. Code that switches tabs by index depends on this order.
            Children.Add(applicationPage);

            // Balance tab
            MyLeaveBalList = new ListView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.Default
            };

            var balanceStack = new StackLayout();
            var balanceFrame = new Frame
            {
                CornerRadius = 10,
                BackgroundColor = Color.LightYellow,
                BorderColor = Color.Black,
                Padding = new Thickness(10)
            };
            var balancePage = new ContentPage { Title = "Balance" };

            // root must be set before the list builds a row, because LoadDataTemplate reads
            // root.ItemTemplate.
            var balanceTemplateLoader = new LeaveBalanceTemplate { root = this };
            // DataTemplate calls LoadDataTemplate each time it creates a row, so every row gets
            // its own content.
            var balanceTemplate = new DataTemplate(balanceTemplateLoader.LoadDataTemplate);
            MyLeaveBalList.ItemTemplate = balanceTemplate;

            balanceStack.Children.Add(MyLeaveBalList);
            balanceFrame.Content = balanceStack;
            balancePage.Content = balanceFrame;
            Children.Add(balancePage);

            // Status tab
            var statusPage = new ContentPage
            {
                Title = "Status",
                Resources = new ResourceDictionary
                {
                    { "DatetimeToStringConverter", new ClsDatetimeToStringConverter() },
                    { "PunchstatusConverter", new ClsPunchstatusConverter() },
                    { "VisibilityConverter", new ClsVisibilityConverter() }
                }
            };

            // The checked radio is turned into the status code N, Y, E or ALL when the list is
            // loaded.
            radPending = new RadioButton { GroupName = "LvStatus", Content = "Pending" };
            radApproved = new RadioButton { GroupName = "LvStatus", Content = "Approved" };
            radNotApproved = new RadioButton { GroupName = "LvStatus", Content = "Not Approved" };
            radAll = new RadioButton { GroupName = "LvStatus", Content = "All" };

            startDatePicker = new DatePicker { Format = "dd-MMM-yyyy", Margin = new Thickness(0, 0, 0, 0) };
            startDatePicker.DateSelected += OnDateSelected;

            endDatePicker = new DatePicker { Format = "dd-MMM-yyyy", Margin = new Thickness(0, 0, 0, 0) };
            // This binding makes startDatePicker's Date the lowest end date that can be picked.
            endDatePicker.SetBinding(DatePicker.MinimumDateProperty, new Binding("Date", source: startDatePicker));
            endDatePicker.DateSelected += OnDateSelected;

            // The first two rows hold the four radios as a two-by-two block, and the last two rows
            // hold the date labels and pickers.
            var statusFilterGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) }
                }
            };
            statusFilterGrid.Children.Add(radPending, 0, 0);
            statusFilterGrid.Children.Add(radApproved, 1, 0);
            statusFilterGrid.Children.Add(radNotApproved, 0, 1);
            statusFilterGrid.Children.Add(radAll, 1, 1);
            statusFilterGrid.Children.Add(new Label
            {
                Text = "Start Date:",
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            }, 0, 2);
            statusFilterGrid.Children.Add(startDatePicker, 1, 2);
            statusFilterGrid.Children.Add(new Label
            {
                Text = "End Date:",
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            }, 0, 3);
            statusFilterGrid.Children.Add(endDatePicker, 1, 3);

            btnSearch = new Button
            {
                CornerRadius = 20,
                Text = "View",
                BackgroundColor = Color.Purple,
                TextColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                WidthRequest = 50
            };
            // View reloads the Status list with the current radio and date filter.
            btnSearch.Clicked += btnSearch_Clicked;

            // The button sits in the left column of two equal columns, so it fills half the row
            // width.
            var statusButtonGrid = new Grid
            {
                Padding = new Thickness(10, 0, 10, 0),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(50) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) }
                }
            };
            statusButtonGrid.Children.Add(btnSearch, 0, 0);

            var statusFilterStack = new StackLayout();
            statusFilterStack.Children.Add(statusFilterGrid);
            statusFilterStack.Children.Add(statusButtonGrid);

            var statusFilterFrame = new Frame
            {
                CornerRadius = 10,
                BackgroundColor = Color.LightYellow,
                BorderColor = Color.Black,
                Padding = new Thickness(10),
                Content = statusFilterStack
            };

            var statusStack = new StackLayout();
            statusStack.Children.Add(statusFilterFrame);

            // The list is hidden whenever the last load returned no rows.
            LvStatusList = new ListView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None
            };

            var statusListStack = new StackLayout();
            var statusListFrame = new Frame
            {
                CornerRadius = 10,
                BackgroundColor = Color.LightYellow,
                BorderColor = Color.Black,
                Padding = new Thickness(10)
            };

            // Each row comes from CreateLeaveRequestCell, which wires its Cancel button to
            // LvCancel. That needs root set here first.
            var statusTemplateLoader = new LeaveStatusTemplate { root = this };
            var statusTemplate = new DataTemplate(statusTemplateLoader.LoadDataTemplate);
            LvStatusList.ItemTemplate = statusTemplate;

            statusListStack.Children.Add(LvStatusList);
            statusListFrame.Content = statusListStack;
            statusStack.Children.Add(statusListFrame);
            statusPage.Content = statusStack;
            Children.Add(statusPage);

            // Request tab
            LeaveRequest = new ContentPage
            {
                Title = "Request",
                Resources = new ResourceDictionary
                {
                    { "DatetimeToStringConverter", new ClsDatetimeToStringConverter() },
                    { "PunchstatusConverter", new ClsPunchstatusConverter() },
                    { "VisibilityConverter", new ClsVisibilityConverter() }
                }
            };

            // These use the same group name as the Status tab's radios.
            radReqPending = new RadioButton { GroupName = "LvStatus", Content = "Pending" };
            radReqApproved = new RadioButton { GroupName = "LvStatus", Content = "Approved" };
            radReqNotApproved = new RadioButton { GroupName = "LvStatus", Content = "Not Approved" };
            radReqAll = new RadioButton { GroupName = "LvStatus", Content = "All" };

            startReqDatePicker = new DatePicker { Format = "dd-MMM-yyyy", Margin = new Thickness(0, 0, 0, 0) };
            startReqDatePicker.DateSelected += OnDateSelected;

            endReqDatePicker = new DatePicker { Format = "dd-MMM-yyyy", Margin = new Thickness(0, 0, 0, 0) };
            // This keeps the Request tab's end date from being earlier than its start date.
            endReqDatePicker.SetBinding(DatePicker.MinimumDateProperty, new Binding("Date", source: startReqDatePicker));
            endReqDatePicker.DateSelected += OnDateSelected;

            var requestFilterGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) }
                }
            };
            requestFilterGrid.Children.Add(radReqPending, 0, 0);
            requestFilterGrid.Children.Add(radReqApproved, 1, 0);
            requestFilterGrid.Children.Add(radReqNotApproved, 0, 1);
            requestFilterGrid.Children.Add(radReqAll, 1, 1);
            requestFilterGrid.Children.Add(new Label
            {
                Text = "Start Date:",
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            }, 0, 2);
            requestFilterGrid.Children.Add(startReqDatePicker, 1, 2);
            requestFilterGrid.Children.Add(new Label
            {
                Text = "End Date:",
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            }, 0, 3);
            requestFilterGrid.Children.Add(endReqDatePicker, 1, 3);

            btnReqSearch = new Button
            {
                CornerRadius = 20,
                Text = "View",
                BackgroundColor = Color.Purple,
                TextColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                WidthRequest = 50
            };
            // View reloads the Request list with the current Req radio and date filter.
            btnReqSearch.Clicked += btnReqSearch_Clicked;

            var requestButtonGrid = new Grid
            {
                Padding = new Thickness(10, 0, 10, 0),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(50) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) }
                }
            };
            requestButtonGrid.Children.Add(btnReqSearch, 0, 0);

            var requestFilterStack = new StackLayout();
            requestFilterStack.Children.Add(requestFilterGrid);
            requestFilterStack.Children.Add(requestButtonGrid);

            var requestFilterFrame = new Frame
            {
                CornerRadius = 10,
                BackgroundColor = Color.LightYellow,
                BorderColor = Color.Black,
                Padding = new Thickness(10),
                Content = requestFilterStack
            };

            var requestStack = new StackLayout();
            requestStack.Children.Add(requestFilterFrame);

            PunchRequestList = new ListView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None
            };

            var requestListStack = new StackLayout();
            var requestListFrame = new Frame
            {
                CornerRadius = 10,
                BackgroundColor = Color.LightYellow,
                BorderColor = Color.Black,
                Padding = new Thickness(10)
            };
            // This outer frame wraps the whole Request stack, so the filter frame and the list
            // frame both sit inside a second bordered frame.
            var requestOuterFrame = new Frame
            {
                CornerRadius = 10,
                BackgroundColor = Color.LightYellow,
                BorderColor = Color.Black,
                Padding = new Thickness(10)
            };

            // Request rows attach root.Approve and root.notApprove, so root has to be assigned
            // before the template is first used.
            var requestTemplateLoader = new PunchRequestTemplate { root = this };
            var requestTemplate = new DataTemplate(requestTemplateLoader.LoadDataTemplate);
            PunchRequestList.ItemTemplate = requestTemplate;

            requestListStack.Children.Add(PunchRequestList);
            requestListFrame.Content = requestListStack;
            requestStack.Children.Add(requestListFrame);
            requestOuterFrame.Content = requestStack;
            LeaveRequest.Content = requestOuterFrame;
            // The Request tab is added last, which makes it index 3.
            Children.Add(LeaveRequest);
        }

        private async void Logout_Clicked(object sender, EventArgs e)
        {
            // Nothing is changed unless the user confirms.
            var result = await DisplayAlert("Warning", "Are you sure you want to logout this application", "Yes", "No");
            if (result == true)
            {
                // File.Delete does nothing for a file that does not exist, but it throws
                // ArgumentNullException when the path is null.
                File.Delete(GlobalVariables.FileUser);
                File.Delete(GlobalVariables.FilePwd);
                // The new shell is installed before navigating, so Shell.Current refers to it when
                // GoToAsync runs.
                Application.Current.MainPage = new AppShell();
                await Shell.Current.GoToAsync("//LoginPage");
            }
        }

        void OnDateSelected(object sender, DateChangedEventArgs args)
        {
        }

        public async void btnLeavepost_clicked(object sender, EventArgs e)
        {
            try
            {
                // Whitespace-only reasons are rejected before any request is sent.
                if (string.IsNullOrWhiteSpace(Reason.Text))
                {
                    await DisplayAlert("Info", "Enter valid reason to leave post !", "OK");
                    return;
                }
                // No culture is passed to ToString, so the year and month follow the current
                // culture's calendar.
                LeaveManage _LeaveInfo = new LeaveManage()
                {
                    RAPD_BioID = GlobalVariables.UserPaycode,
                    FromDate = FromDatePicker.Date.ToString("yyyy-MM-dd"),
                    ToDate = ToDatePicker.Date.ToString("yyyy-MM-dd"),
                    Reason = Reason.Text
                };
                string oLeave = JsonConvert.SerializeObject(_LeaveInfo);
                string strLeave = string.Format("\"{0}\"", @"leave");
                // This wraps the model under a "leave" key, giving {"leave":{...model fields...}}.
                oLeave = "{" + strLeave + ":" + oLeave + "}";
                var contentLeave = new StringContent(oLeave, System.Text.Encoding.UTF8, "application/json");
                HttpClient client1 = new HttpClient();
                // PostAsync does not throw on an error status, so an error body is read and parsed
                // like a normal reply.
                GlobalVariables.strRES = await (await client1.PostAsync(GlobalVariables.ApiUrl + "/SaveLeaveApplication", contentLeave)).Content.ReadAsStringAsync();
                // With the braces and quotes removed, a reply of K1:V1, K2:V2 and K3:V3 becomes
                // K1:V1,K2:V2,K3:V3.
                GlobalVariables.strRES = GlobalVariables.strRES.Replace("{", "");
                GlobalVariables.strRES = GlobalVariables.strRES.Replace("}", "");
                GlobalVariables.strRES = GlobalVariables.strRES.Replace("\"", string.Empty);
                // Splitting that on ':' gives [K1, "V1,K2", "V2,K3", V3]. Index 3 is the third
                // value, which must be "Yes" for success. A reply with fewer than three colons
                // makes GetValue throw, and the catch below shows that error. A colon inside any
                // value shifts the indexes.
                if (GlobalVariables.strRES.Split(':').GetValue(3).ToString() != "Yes")
                {
                    // Index 2 is "V2,K3", and splitting it on ',' keeps V2, the second value, as
                    // the error text.
                    await DisplayAlert("RalriTorAttApp", "Leave Not Post ! Error - " + GlobalVariables.strRES.Split(':').GetValue(2).ToString().Split(',').GetValue(0).ToString(), "OK");
                }
                else
                {
                    await DisplayAlert("RalriTorAttApp", "Leave Post Successfully!", "OK");
                }
                // The shared reply text is cleared so that no other page reads a stale reply.
                GlobalVariables.strRES = string.Empty;
                // The Status list is reloaded with its current filter, so the new application
                // appears only if that filter includes it.
                GetMyLeavestatus();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Info", ex.Message.ToString(), "OK");
            }
        }

        public void btnSearch_Clicked(object sender, EventArgs e)
        {
            GetMyLeavestatus();
        }

        public void btnReqSearch_Clicked(object sender, EventArgs e)
        {
            GetReportingLeaveInfo();
        }

        /// <summary>
        /// Only the paycode is filled in the EmployeeMaster body.
        /// </summary>
        public async void GetLeaveBalance()
        {
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(new EmployeeMaster() { EMPM_PayCode = GlobalVariables.UserPaycode }), System.Text.Encoding.UTF8, "application/json");
                HttpClient client = new HttpClient();
                // A reply that is not a JSON array throws during deserialization, and the catch
                // shows it as an alert.
                List<LeaveManage> BalanceList = JsonConvert.DeserializeObject<List<LeaveManage>>(await (await client.PostAsync(GlobalVariables.ApiUrl + "/GetLeaveBalance", content)).Content.ReadAsStringAsync());
                // The lifted comparison is false for both a null list and an empty one, so either
                // case hides the list.
                if (BalanceList?.Count > 0)
                {
                    MyLeaveBalList.ItemsSource = BalanceList;
                    MyLeaveBalList.IsVisible = true;
                }
                else
                {
                    // The earlier ItemsSource is left in place; only the visibility changes.
                    MyLeaveBalList.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Info", ex.Message.ToString(), "OK");
            }
        }

        public async void GetMyLeavestatus()
        {
            try
            {
                // The radio state is mapped to a status code: N pending, Y approved, E not approved,
                // ALL everything. If no radio is checked, it falls back to N.
                string validateStatus = "N";
                if (radPending.IsChecked == true)
                { validateStatus = "N"; }
                else if (radApproved.IsChecked == true)
                { validateStatus = "Y"; }
                else if (radNotApproved.IsChecked == true)
                { validateStatus = "E"; }
                else if (radAll.IsChecked == true)
                { validateStatus = "ALL"; }
                // Only the paycode, the two picked dates as yyyy-MM-dd text, and the status code
                // are sent.
                var content = new StringContent(JsonConvert.SerializeObject(new PunchStatus() { RAPD_BioID = GlobalVariables.UserPaycode, fromdate = startDatePicker.Date.ToString("yyyy-MM-dd"), Todate = endDatePicker.Date.ToString("yyyy-MM-dd"), Status = validateStatus }), System.Text.Encoding.UTF8, "application/json");
                HttpClient client = new HttpClient();
                List<LeaveManage> LeaveList = JsonConvert.DeserializeObject<List<LeaveManage>>(await (await client.PostAsync(GlobalVariables.ApiUrl + "/GetMyLeaveStatus", content)).Content.ReadAsStringAsync());
                if (LeaveList?.Count > 0)
                {
                    LvStatusList.ItemsSource = LeaveList;
                    LvStatusList.IsVisible = true;
                }
                else
                {
                    // An empty or null reply hides the list but leaves the earlier rows assigned.
                    LvStatusList.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Info", ex.Message.ToString(), "OK");
            }
        }

        public async void GetReportingLeaveInfo()
        {
            try
            {
                // The mapping matches GetMyLeavestatus but reads the Req radios. If no Req radio
                // is checked, it also falls back to N.
                string validateStatus = "N";
                if (radReqPending.IsChecked == true)
                { validateStatus = "N"; }
                else if (radReqApproved.IsChecked == true)
                { validateStatus = "Y"; }
                else if (radReqNotApproved.IsChecked == true)
                { validateStatus = "E"; }
                else if (radReqAll.IsChecked == true)
                { validateStatus = "ALL"; }
                // The request and each reply row are both ReprotingPunch, whose fields the Request
                // row template binds to, such as empm_paycode and RAPD_PunchDateTime.
                var content = new StringContent(JsonConvert.SerializeObject(new ReprotingPunch() { RAPD_BioID = GlobalVariables.UserPaycode, fromdate = startReqDatePicker.Date.ToString("yyyy-MM-dd"), Todate = endReqDatePicker.Date.ToString("yyyy-MM-dd"), Status = validateStatus }), System.Text.Encoding.UTF8, "application/json");
                HttpClient client = new HttpClient();
                // The posted filter is the same kind as for the Status tab, but the endpoint is
                // GetRequestLeaveStatus.
                List<ReprotingPunch> LeaveList = JsonConvert.DeserializeObject<List<ReprotingPunch>>(await (await client.PostAsync(GlobalVariables.ApiUrl + "/GetRequestLeaveStatus", content)).Content.ReadAsStringAsync());
                if (LeaveList?.Count > 0)
                {
                    PunchRequestList.ItemsSource = LeaveList;
                    PunchRequestList.IsVisible = true;
                }
                else
                {
                    PunchRequestList.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Info", ex.Message.ToString(), "OK");
            }
        }

        public void Approve(object Sender, EventArgs args)
        {
            // Y marks the leave as approved. After conversion, Y shows as Approved on the row.
            SaveLeaveStatus(Sender, "Y", "Approve", "Approved");
        }

        public void notApprove(object Sender, EventArgs args)
        {
            // E marks the leave as not approved and shows as Not Approved.
            SaveLeaveStatus(Sender, "E", "NotApprove", "Not Approved");
        }

        /// <summary>
        /// Approve and not approve post the same body to /SaveLeaveStatus and differ only in
        /// Field5: "Y" approves and "E" rejects.
        /// </summary>
        private async void SaveLeaveStatus(object Sender, string field5, string verb, string done)
        {
            // If the user answers No, nothing is sent.
            var result = await DisplayAlert("Warning", "Are you sure to " + verb + " this Leave", "Yes", "No");
            if (result == true)
            {
                try
                {
                    // The sender must be a Button, and its CommandParameter comes from the row's
                    // RAPD_ID binding. A sender of another type or a null parameter throws here,
                    // and the catch below shows the error.
                    var id = ((Button)Sender).CommandParameter.ToString();
                    // The device's current local time is sent as RAPD_PunchDateTime.
                    string oLeave = JsonConvert.SerializeObject(new PunchDataInfo() { RAPD_ID = id, RAPD_BioID = GlobalVariables.UserPaycode, RAPD_PunchDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), RAPD_Field5 = field5 });
                    string strLeave = string.Format("\"{0}\"", @"punchinfo");
                    // The body is wrapped as {"punchinfo":{...}}, the same way the leave post
                    // wraps its body under "leave".
                    oLeave = "{" + strLeave + ":" + oLeave + "}";
                    var contentLeave = new StringContent(oLeave, System.Text.Encoding.UTF8, "application/json");
                    HttpClient client1 = new HttpClient();
                    GlobalVariables.strRES = await (await client1.PostAsync(GlobalVariables.ApiUrl + "/SaveLeaveStatus", contentLeave)).Content.ReadAsStringAsync();
                    GlobalVariables.strRES = GlobalVariables.strRES.Replace("{", "");
                    GlobalVariables.strRES = GlobalVariables.strRES.Replace("}", "");
                    GlobalVariables.strRES = GlobalVariables.strRES.Replace("\"", string.Empty);
                    // The reply is parsed exactly as in btnLeavepost_clicked: the third value must
                    // be "Yes", and the second value is shown as the error.
                    if (GlobalVariables.strRES.Split(':').GetValue(3).ToString() != "Yes")
                    {
                        await DisplayAlert("RalriTorAttApp", "Leave " + done + " ! Error - " + GlobalVariables.strRES.Split(':').GetValue(2).ToString().Split(',').GetValue(0).ToString(), "OK");
                    }
                    else
                    {
                        await DisplayAlert("RalriTorAttApp", "Leave " + done + " Successfully!", "OK");
                        // The Request list is reloaded only on success, so the row's buttons hide
                        // once its Status is no longer N.
                        GetReportingLeaveInfo();
                    }
                    // The shared reply text is cleared on both success and error.
                    GlobalVariables.strRES = string.Empty;
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Info", ex.Message.ToString(), "OK");
                }
            }
        }

        /// <summary>
        /// This static field is shared by every instance of the page, so the last cancelled id is
        /// kept across instances.
        /// </summary>
        private static class cwShow
        {
            public static int selectedLV;
        }

        /// <summary>
        /// These static fields are shared by all instances. The two pickers are created once, when
        /// the class is first used, and are never added to any tab built here.
        /// </summary>
        private static class cwUpDate
        {
            public static int selectedLV;
            public static DatePicker LV_FromDate = new DatePicker(), LV_ToDate = new DatePicker();
            public static string LV_FromTime, LV_ToTime, LV_Duration, LV_ReasonIndex;
        }

        /// <summary>
        /// The balance row is the ItemTemplate declared in LeaveManageTabbedPag.xaml.
        /// </summary>
        private sealed class LeaveBalanceTemplate
        {
            /// <summary>
            /// This must be set before LoadDataTemplate runs.
            /// </summary>
            internal LeaveManageTabbedPag root;

            internal object LoadDataTemplate()
            {
                // CreateContent builds new content from the page's ItemTemplate on each call. If
                // ItemTemplate is null, this throws a NullReferenceException.
                return root.ItemTemplate.CreateContent();
            }
        }

        /// <summary>
        /// The row of the user's own leaves, with Cancel.
        /// </summary>
        private sealed class LeaveStatusTemplate
        {
            internal LeaveManageTabbedPag root;

            internal object LoadDataTemplate()
            {
                // Every call returns a new cell, so each row has its own labels and Cancel button.
                return root.CreateLeaveRequestCell();
            }
        }
    }
}
