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
        /// Each leave type becomes its own tab through the XAML ItemTemplate.
        /// </summary>
        public LeaveManageTabbedPag()
        {
            // Must run first; it builds the tabs and bindings declared in the XAML.
            InitializeComponent();
        }
    }
}
