/*
 * Holds one employee record in which every field is a string, dates and flags included. It covers
 * identity, organisation, personal, address, statutory and bank details plus profile data. Nothing
 * here parses or checks a value, so any format is up to the code that fills or reads it.
 */
namespace DalsaNor.Models
{
    public class EmployeeMaster
    {
        public string EMPM_BioID { get; set; }
        public string EMPM_PayCode { get; set; }
        public string EMPM_Name { get; set; }
        public string EMPM_IsAuthorized { get; set; }
        public string EMPM_Is_InOut_Flag { get; set; }
        public string EMPM_DOB { get; set; }
        public string EMPM_ValidUpto { get; set; }
        public string EMDD_UserType { get; set; }
        public string COMA_Name { get; set; }
        public string DEPM_Name { get; set; }
        public string LOCM_Name { get; set; }
        public string DEGM_Name { get; set; }
        public string EMPM_IsActive { get; set; }
        public string EMPM_DOJ { get; set; }
        public string EMPM_BloodGroup { get; set; }
        public string EMPM_Maritalstatus { get; set; }
        public string EMPM_PresentAddress { get; set; }
        public string EMPM_PermanentAddress { get; set; }

        public string EMPM_Sex { get; set; }
        public string EMPM_HolidayGroup { get; set; }
        public string EMPM_DOR { get; set; }

        public string EMDD_PanNo { get; set; }
        public string EMDD_AadharNo { get; set; }
        public string EMDD_PFNo { get; set; }
        public string EMDD_ESICNo { get; set; }
        public string EMDD_BankName { get; set; }
        public string EMDD_AccounNo { get; set; }
        public string EMDD_IFSCCode { get; set; }
        /// <summary>
        /// No encoding or size limit is enforced on this value by the class.
        /// </summary>
        public string EMPM_ProfileData { get; set; }
    }
}
