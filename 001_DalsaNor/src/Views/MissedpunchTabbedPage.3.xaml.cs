using DalsaNor.Models;
using DalsaNor.ViewModels;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Plugin.Media;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace DalsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MissedpunchTabbedPage : TabbedPage
    {
        /// <summary>
        /// Tab pages are declared in the XAML; this constructor only loads that markup.
        /// </summary>
        public MissedpunchTabbedPage()
        {
            // Must run first, since it builds the child pages from the compiled XAML.
            InitializeComponent();

        }
    }
}
