#pragma warning disable CA1416 // Validate platform compatibility
using DalsaNor.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MissedpunchTabbedPage : TabbedPage
    {
        public MissedpunchTabbedPage()
        {
            // Builds the tab and list from the XAML; it must run before any of them is touched.
            InitializeComponent();
            this.Title = "Missed Punch history";
        }
    }
}
