namespace DalsaNor
{
    /// <summary>
    /// State shared by the pages: the service address, the signed-in user, the saved files and the
    /// last reply or location read.
    /// </summary>
    public static class GlobalVariables
    {
        public static string ApiUrl;
        public static string UserPaycode;
        public static string UserID;
        public static string strRES;
        public static string str;
        public static string AuthPunch;
        public static string LocNameCurr;
        public static string LocID;
        public static string IsGeoFencingCheck;
        public static string FileUser;
        public static string FilePwd;
        public static string FileApiUrl;
    }
}
