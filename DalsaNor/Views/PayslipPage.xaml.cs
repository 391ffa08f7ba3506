/*
 * Payslip page code-behind that only loads its XAML-defined layout and holds no logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayslipPage : ContentPage
    {
        public PayslipPage()
        {
            InitializeComponent();
        }
    }
}
