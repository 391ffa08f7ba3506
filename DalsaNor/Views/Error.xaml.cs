/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Error : ContentPage
    {
        public Error()
        {
            // Builds the controls declared in XAML; must run before they are accessed.
            InitializeComponent();
        }
        private void EntryOutlined_OnTextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
