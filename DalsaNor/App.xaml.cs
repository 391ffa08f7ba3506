/*
 * Builds the app from its XAML and shows AppShell as its main page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaNor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            MainPage = new AppShell();
        }
    }
}
