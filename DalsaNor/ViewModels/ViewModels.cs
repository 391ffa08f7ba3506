namespace DalsaNor.ViewModels
{
    /// <summary>
    /// The Shell's first binding context; AppShell replaces it with itself.
    /// </summary>
    public class AppShellModel
    {
    }

    /// <summary>
    /// The login page's binding context, and the shape of the older login service's request and
    /// reply.
    /// </summary>
    public class LoginViewModel
    {
        public string CEmail { get; set; }
        public string Pass { get; set; }
        public string Flag { get; set; }
        public string OpMsg { get; set; }
        public string CName { get; set; }
        public string AC_No { get; set; }
        public string AC_Balance { get; set; }
    }
}

namespace DalsaNor.ViewModels.ReportPage
{
    /// <summary>
    /// The attendance page's own binding context; its lists take their items from the service.
    /// </summary>
    public class AttendanceViewModel
    {
    }
}
