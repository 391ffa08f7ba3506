/*
 * Plain records that carry the service's data between pages. Each member's name is its serialized
 * key, so renaming a member changes what is read or sent. ClsApiSetting.Get builds the base
 * address from the shared ApiUrl, and ItemList holds one fixed name as text.
 */
using System;
using System.Collections.Generic;

namespace DalsaNor.Models
{
    /// <summary>
    /// The service's records, every field a string as in the other models, so each member's name
    /// is its serialized key.
    /// </summary>
    public class EmpLocation
    {
        /// <summary>
        /// The employee's location and its radius arrive as text, so any distance check must parse
        /// them first; nothing here checks that they hold numbers.
        /// </summary>
        public string DCEA_EmpId { get; set; }
        public string LocationId { get; set; }
        public string DCLM_Latitude { get; set; }
        public string DCLM_Longitude { get; set; }
        public string DCLM_Radious { get; set; }
        public string DCLM_LocationName_Mobile { get; set; }
    }
    public class ClsAttCalender
    {
        /// <summary>
        /// The date is text as sent, in the service's own format; nothing here parses or checks it.
        /// </summary>
        public string DCRC_DateOFFICE { get; set; }
        public string DCRC_STATUS { get; set; }
    }
    public class ClsAttSummary
    {
        public string DCRC_PersentValue { get; set; }
        public string DCRC_AbsentValue { get; set; }
        public string DCRC_EARLYDEPARTURE { get; set; }
        public string DCRC_LATEARRIVAL { get; set; }
        public string DCRC_LeaveValue { get; set; }
        public string DCRC_HLDvalue { get; set; }
        public string DCRC_WOvalue { get; set; }
    }
    public class ClsEmpRoster
    {
        public string DCRC_DateOFFICE { get; set; }
        public string DCRC_IN1 { get; set; }
        public string DCRC_OUT1 { get; set; }
        public string DCRC_STATUS { get; set; }
        public string DCRC_HOURSWORKED { get; set; }
        public string DCRC_LATEARRIVAL { get; set; }
        public string DCRC_EARLYDEPARTURE { get; set; }
    }
    public class CalenderDay
    {
        public string DayName { get; set; }
    }
    public class ClsAnnouncement
    {
        public string DCN_CREATEDDATE { get; set; }
        public string DCN_MESSAGE { get; set; }
    }
    public class ClsHoliday
    {
        public string EMPM_BioID { get; set; }
        public string DCHM_date { get; set; }
        /// <summary>
        /// A string here, while ClsAttendCalendar keeps DayOfMonth as an int, so values from the
        /// two cannot be compared without converting one of them.
        /// </summary>
        public string DayOfMonth { get; set; }
        public string DCHM_Reason { get; set; }
    }
    public class ClsPunchPhoto
    {
        public string Paycode { get; set; }
        public string Photostr { get; set; }
    }
    public class ClsAttendCalendar
    {
        /// <summary>
        /// Unlike the other records, these are typed: an unset DayOfMonth reads 0 and an unset Date
        /// reads DateTime.MinValue.
        /// </summary>
        public int DayOfMonth { get; set; }
        public DateTime Date { get; set; }
    }
    /// <summary>
    /// A leave application, and the service's reply to a cancel (AlertText). RAPD_ID is an int
    /// because the cancel button's CommandParameter is cast to int.
    /// </summary>
    public class LeaveManage
    {
        /// <summary>
        /// Reads 0 when a reply omits it, so a cancel sent with that value names no real
        /// application.
        /// </summary>
        public int RAPD_ID { get; set; }
        public string RAPD_BioID { get; set; }
        public string FromDate { get; set; }
        public string ToDate { get; set; }
        public string FromTime { get; set; }
        public string ToTime { get; set; }
        public string NoOfHour { get; set; }
        public string Reason { get; set; }
        public string Status { get; set; }
        public string CreatedDate { get; set; }
        public string LeaveCode { get; set; }
        public string LeaveName { get; set; }
        /// <summary>
        /// Set only in the service's reply to a cancel; a listed application usually leaves it
        /// null.
        /// </summary>
        public string AlertText { get; set; }
    }
    public class ClsApiSetting
    {
        public string Get()
        {
            // Joins ApiUrl and a slash: an ApiUrl of "X" gives "X/", one already ending in "/"
            // gives "X//", and a null ApiUrl gives just "/".
            return GlobalVariables.ApiUrl + "/";
        }
    }
    public static class ItemList
    {
        public static string MyAccount = "MyAccount";
    }
}
