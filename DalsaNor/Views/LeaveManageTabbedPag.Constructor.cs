using DalsaNor.Models;
using DalsaNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeaveManageTabbedPag : TabbedPage
    {
        /// <summary>
        /// The XAML's ItemTemplate is the balance row; the four tabs are built in code.
        /// </summary>
        public LeaveManageTabbedPag()
        {
            // Must run first; it builds the templates declared in the XAML.
            InitializeComponent();
            InitializeTabs();
            radPending.IsChecked = true;
            radReqPending.IsChecked = true;
            GetLeaveBalance();
            GetMyLeavestatus();
            GetReportingLeaveInfo();
        }
    }
}
