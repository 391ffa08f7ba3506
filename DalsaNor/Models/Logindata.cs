/*
 * Carries one login record as strings: user identifiers, name, password, type, logo, paycode, a
 * token and a status, with no validation.
 */
namespace DalsaNor.Models
{
    public class Logindata
    {
        public string USMA_SECM_ID { get; set; }
        public string USMA_UserId { get; set; }
        public string USMA_UserName { get; set; }
        public string USMA_UserPassword { get; set; }
        public string USMA_UserType { get; set; }
        public string USMA_CompanyLogo { get; set; }
        public string USMA_Paycode { get; set; }
        public string tokenid { get; set; }
        public string status { get; set; }
    }
}
