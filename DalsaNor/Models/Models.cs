/*
 * Groups the data shapes for punch records, distance checks, raw punch rows, error entries,
 * unauthorised punches and location samples, plus one Xamarin.Forms trigger action. Most types are
 * property bags with no behaviour. Classes declared without an access modifier are internal, so
 * only this assembly can use them. ShowPasswordTriggerAction holds the only logic: it keeps a hide
 * flag, swaps a button image from that flag and raises PropertyChanged so bindings can follow the
 * new state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DalsaNor.Models
{
    /// <summary>
    /// Punch entry with a status and reason; fromdate and Todate are kept as strings alongside the
    /// punch time.
    /// </summary>
    public class PunchStatus
    {
        public string RAPD_ID { get; set; }
        public string RAPD_BioID { get; set; }
        public string EMPM_Name { get; set; }
        public string RAPD_PunchDateTime { get; set; }
        public string empm_paycode { get; set; }
        public string Status { get; set; }
        public string Reason { get; set; }
        public string fromdate { get; set; }
        public string Todate { get; set; }
        public string CreatedDate { get; set; }
    }
    public class Product
    {
        public string Name { get; set; }
    }
    /// <summary>
    /// One punch with its device, mode, match score, finger quality, coordinates, photo, five
    /// generic fields and a manual-punch marker, every value a string.
    /// </summary>
    public class PunchDataInfo
    {
        public string RAPD_BioID { get; set; }
        public string RAPD_PunchDateTime { get; set; }
        public string RAPD_DeviceId { get; set; }
        public string RAPD_DeviceUniqueID { get; set; }
        public string RAPD_PunchMode { get; set; }
        public string RAPD_MatchScore { get; set; }
        public string RAPD_FingerQuality { get; set; }
        public string RAPD_CreatedDate { get; set; }
        public string RAPD_IsProcessed { get; set; }
        public string RAPD_latitude { get; set; }
        public string RAPD_longitude { get; set; }
        public string RAPD_PhotoFileName { get; set; }
        public string RAPD_Field1 { get; set; }
        public string RAPD_Field2 { get; set; }
        public string RAPD_Field3 { get; set; }
        public string RAPD_Field4 { get; set; }
        public string RAPD_Field5 { get; set; }
        public string Remark { get; set; }
        public string RAPD_PunchImage { get; set; }
        public string RAPD_manualpunch { get; set; }
        public string RAPD_ID { get; set; }
    }
    public class Myclass
    {
        public string DCRC_PayCode { get; set; }
        public string DCRC_DateOFFICE { get; set; }
    }
	/// <summary>
	/// Pairs two coordinate sets, suffixed O and N, with a flag and a computed distance for one
	/// paycode and punch time.
	/// </summary>
	class Mob_Att_Distance
	{
		public string Paycode { get; set; }
		public string Loc_ID { get; set; }
		public string Latitude_O { get; set; }
		public string Longitude_O { get; set; }
		public string Latitude_N { get; set; }
		public string Longitude_N { get; set; }
		public string DifFlag { get; set; }
		/// <summary>
		/// Nullable, so a distance that was never set stays distinct from a real distance of zero.
		/// </summary>
		public double? Distance { get; set; }
		public System.DateTime OFFICEPUNCH { get; set; }

	}
	/// <summary>
	/// Unlike most shapes here, the punch time is a non-nullable DateTime while the created date
	/// and machine id may be null.
	/// </summary>
	class RawData
	{
		public string CARDNO { get; set; }
		public System.DateTime OFFICEPUNCH { get; set; }
		public string P_DAY { get; set; }
		public string ReasonCode { get; set; }
		public string ERROR_CODE { get; set; }
		public string Id_No { get; set; }
		public string PROCESS { get; set; }
		public string DOOR_TIME { get; set; }
		public string Inout { get; set; }
		public string sss { get; set; }
		public string lcode { get; set; }
		public System.DateTime? Created_Date { get; set; }
		public string FName { get; set; }
		public int? MachineID { get; set; }
		public string MachineType { get; set; }
	}
	/// <summary>
	/// Same fields as PunchStatus plus Designation.
	/// </summary>
	public class ReprotingPunch
    {
        public string RAPD_ID { get; set; }
        public string RAPD_BioID { get; set; }
        public string EMPM_Name { get; set; }
        public string RAPD_PunchDateTime { get; set; }
        public string empm_paycode { get; set; }
        public string Designation { get; set; }

        public  string Reason { get; set; }

        public string Status { get; set; }
        public string fromdate { get; set; }
        public string Todate { get; set; }
        public string CreatedDate { get; set; }
    }

    /// <summary>
    /// Wrapper whose lower-case data property holds the results. Newtonsoft serializes a property
    /// under its own name by default, so the key is written as data.
    /// </summary>
    public class ResultList
    {
        public List<SaveAtt_DistanceResult> data { get; set; }
    }

    public class SaveAtt_DistanceResult
    {
        public string Error { get; set; }
        public string Status { get; set; }
    }
    /// <summary>
    /// Attached to an ImageButton; implementing INotifyPropertyChanged lets bindings observe
    /// HidePassword when it flips.
    /// </summary>
    public class ShowPasswordTriggerAction : TriggerAction<ImageButton>, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts true, so the first tap shows ShowIcon and then marks the password as visible.
        /// </summary>
        private bool _hidePassword = true;

        public string ShowIcon { get; set; }
        public string HideIcon { get; set; }

        public bool HidePassword
        {
            get { return _hidePassword; }
            set
            {
                // The event fires only on a real change, so setting the same value twice notifies
                // nobody.
                if (_hidePassword != value)
                {
                    _hidePassword = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HidePassword)));
                }
            }
        }

        /// <summary>
        /// The icon is picked from the state before the flip. With HidePassword true the source
        /// becomes ShowIcon and the flag turns false; the next tap sets HideIcon and turns it true
        /// again. Flipping first would show the opposite icon.
        /// </summary>
        protected override void Invoke(ImageButton sender)
        {
            // The strings convert implicitly to an ImageSource when assigned.
            sender.Source = HidePassword ? ShowIcon : HideIcon;
            HidePassword = !HidePassword;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
	/// <summary>
	/// Error log entry with an id, the function name, a description and an optional creation time.
	/// </summary>
	class Mob_Att_Error
	{
		public long AutoID { get; set; }
		public string FuncName { get; set; }
		public string ErrorDesc { get; set; }
		public DateTime? CreatedDate { get; set; }
	}
	/// <summary>
	/// Punch recorded with its location id and coordinates, plus created and updated audit fields
	/// that may be null.
	/// </summary>
	class UNAuth_Punches
	{
		public string Paycode { get; set; }
		public System.DateTime OFFICEPUNCH { get; set; }
		public int? Punch_LocID { get; set; }
		public string Latitude { get; set; }
		public string Longitude { get; set; }
		public string CreatedBy { get; set; }
		public System.DateTime? CreatedDate { get; set; }
		public string updatedBy { get; set; }
		public System.DateTime? updatedDate { get; set; }
	}
	/// <summary>
	/// One location sample for a user at a given time, with an optional Eid.
	/// </summary>
	class MyLocation
	{
		public long ID { get; set; }
		public string Userid { get; set; }
		public string latitude { get; set; }
		public string longitude { get; set; }
		public string Altitude { get; set; }
		public System.DateTime PDateTime { get; set; }
		public int? Eid { get; set; }

	}
}
