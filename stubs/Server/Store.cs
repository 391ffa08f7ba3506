// Stand-in for the company's HR web service: its data (read from data.json, then kept in memory) and the
// work behind each route: passwords, punches, missed-punch and leave applications with the managers'
// decisions, authorised locations, and the calendar, summary and roster computed from them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DalsaNor.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalsaNor.Server
{
    public class Employee
    {
        public EmployeeMaster Master;
        public string ReportingTo, ShiftStart, ShiftEnd;
        public List<LeaveManage> LeaveTypes = new List<LeaveManage>();
    }

    public class Holiday
    {
        public string Group, Date, Reason;
    }

    public class Announcement : ClsAnnouncement
    {
        public string Until { get; set; }
    }

    public class Store
    {
        const string DayFormat = "yyyy-MM-dd", TimeFormat = "yyyy-MM-dd HH:mm:ss";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public string RegisteredRadius;
        public List<Logindata> Users = new List<Logindata>();
        public List<Employee> Employees = new List<Employee>();
        public List<EmpLocation> Locations = new List<EmpLocation>();
        public List<Holiday> Holidays = new List<Holiday>();
        public List<Announcement> Announcements = new List<Announcement>();
        public List<PunchDataInfo> Punches = new List<PunchDataInfo>();
        public List<PunchStatus> ManualPunches = new List<PunchStatus>();
        public List<LeaveManage> Leaves = new List<LeaveManage>();
        public List<JObject> Distances = new List<JObject>();
        public List<JObject> PasswordRequests = new List<JObject>();

        public static Store Load(string path)
        {
            return JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
        }

        /// <summary>The save reply; error null means saved. The app splits it on ':' and ',', so those go from the text.</summary>
        public static JObject Reply(string name, string error)
        {
            return new JObject
            {
                [name + "Result"] = new JObject
                {
                    ["Error"] = Regex.Replace(error ?? "", "[:,{}\"]", ""),
                    ["Status"] = error == null ? "Yes" : "No"
                }
            };
        }

        static DateTime? When(string text)
        {
            return DateTime.TryParse(text, Inv, DateTimeStyles.AllowWhiteSpaces, out DateTime d) ? d : (DateTime?)null;
        }

        static string Next(IEnumerable<string> ids)
        {
            return (ids.Select(i => int.TryParse(i, out int n) ? n : 0).DefaultIfEmpty(0).Max() + 1).ToString();
        }

        Employee Emp(string paycode)
        {
            return Employees.FirstOrDefault(e => string.Equals(e.Master.EMPM_PayCode, paycode?.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The employee of a paycode or of a user name (the app sends either as an id).</summary>
        Employee EmpOfUser(string id)
        {
            return Emp(id) ?? Emp(Users.FirstOrDefault(u => string.Equals(u.USMA_UserName, id?.Trim(), StringComparison.OrdinalIgnoreCase))?.USMA_Paycode);
        }

        static bool IsStatus(string wanted, string status)
        {
            return string.IsNullOrEmpty(wanted) || wanted == "ALL" || wanted == status;
        }

        /// <summary>In the range when the dates applied for overlap it or the application was made in it.</summary>
        static bool InRange(string fromdate, string todate, string start, string end, string created)
        {
            DateTime lo = When(fromdate)?.Date ?? DateTime.MinValue, hi = When(todate)?.Date ?? DateTime.MaxValue.Date;
            return (When(start)?.Date <= hi && When(end)?.Date >= lo) || (When(created)?.Date >= lo && When(created)?.Date <= hi);
        }

        // ---- users and employees ----

        public object Login(Logindata l)
        {
            Logindata u = Users.FirstOrDefault(x => string.Equals(x.USMA_UserName, l.USMA_UserName?.Trim(), StringComparison.OrdinalIgnoreCase));
            bool ok = u != null && u.USMA_UserPassword == l.USMA_UserPassword && Emp(u.USMA_Paycode)?.Master.EMPM_IsActive == "1";
            return new[] { ok ? new Logindata { status = "Yes", USMA_UserId = u.USMA_UserId, USMA_UserName = u.USMA_UserName, USMA_UserType = u.USMA_UserType, USMA_Paycode = u.USMA_Paycode } : new Logindata { status = "No", USMA_UserName = l.USMA_UserName } };
        }

        public object GetEmployee(EmployeeMaster m)
        {
            Employee e = Emp(m.EMPM_PayCode);
            return e == null ? new EmployeeMaster[0] : new[] { e.Master };
        }

        public string UpdatePassword(Logindata l)
        {
            Logindata u = Users.FirstOrDefault(x => x.USMA_Paycode == l?.USMA_Paycode?.Trim());
            if (u == null)
                return "User not found";
            if (string.IsNullOrWhiteSpace(l.USMA_UserPassword))
                return "Password is empty";
            u.USMA_UserPassword = l.USMA_UserPassword;
            return null;
        }

        /// <summary>Records the request for HR to send the user a new password.</summary>
        public string ForgetPassword(Logindata l)
        {
            Logindata u = Users.FirstOrDefault(x => string.Equals(x.USMA_UserName, l?.USMA_UserName?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (u == null)
                return "User name not found";
            if (Emp(u.USMA_Paycode)?.Master.EMPM_IsActive != "1")
                return "User is inactive";
            PasswordRequests.Add(new JObject { ["UserName"] = u.USMA_UserName, ["RequestedAt"] = DateTime.Now.ToString(TimeFormat) });
            return null;
        }

        public object GetAnnouncement()
        {
            return Announcements.Where(a => When(a.DCN_CREATEDDATE) <= DateTime.Today && DateTime.Today <= When(a.Until))
                .OrderByDescending(a => When(a.DCN_CREATEDDATE))
                .Select(a => new ClsAnnouncement { DCN_CREATEDDATE = a.DCN_CREATEDDATE, DCN_MESSAGE = a.DCN_MESSAGE }).ToList();
        }

        /// <summary>This year's holidays of the employee's holiday group.</summary>
        public object GetHolidays(ClsHoliday h)
        {
            Employee e = Emp(h.EMPM_BioID);
            return Holidays.Where(x => e != null && x.Group == e.Master.EMPM_HolidayGroup && When(x.Date)?.Year == DateTime.Today.Year)
                .OrderBy(x => When(x.Date))
                .Select(x => new ClsHoliday { EMPM_BioID = e.Master.EMPM_PayCode, DCHM_date = When(x.Date).Value.ToString("dd-MMM-yyyy", Inv), DayOfMonth = When(x.Date).Value.DayOfWeek.ToString(), DCHM_Reason = x.Reason }).ToList();
        }

        // ---- locations and punches ----

        public object GetLocations(EmpLocation l)
        {
            Employee e = EmpOfUser(l.DCEA_EmpId);
            return Locations.Where(x => e != null && x.DCEA_EmpId == e.Master.EMPM_PayCode).ToList();
        }

        /// <summary>Adds the posted position to the user's authorised locations, with the data's radius.</summary>
        public string RegisterLocation(JObject l)
        {
            Employee e = EmpOfUser((string)l?["Userid"]);
            if (e == null)
                return "Employee not found";
            if (!double.TryParse((string)l["latitude"], NumberStyles.Float, Inv, out double lat) || !double.TryParse((string)l["longitude"], NumberStyles.Float, Inv, out double lon) || Math.Abs(lat) > 90 || Math.Abs(lon) > 180)
                return "Invalid latitude or longitude";
            DateTime at = When((string)l["PDateTime"]) ?? DateTime.Now;
            Locations.Add(new EmpLocation
            {
                DCEA_EmpId = e.Master.EMPM_PayCode,
                LocationId = Next(Locations.Select(x => x.LocationId)),
                DCLM_Latitude = lat.ToString(Inv),
                DCLM_Longitude = lon.ToString(Inv),
                DCLM_Radious = RegisteredRadius,
                DCLM_LocationName_Mobile = "Registered " + at.ToString("dd-MMM-yyyy HH:mm", Inv)
            });
            return null;
        }

        public string SaveDistance(JObject d)
        {
            if (Emp((string)d?["Paycode"]) == null)
                return "Employee not found";
            Distances.Add(d);
            return null;
        }

        /// <summary>Stores a punch from the phone; one posted to the unauthorised route is marked so and counts in no attendance.</summary>
        public string SavePunch(PunchDataInfo p, bool unauthorised)
        {
            Employee e = Emp(p?.RAPD_BioID);
            if (e == null)
                return "Employee not found";
            DateTime? at = When(p.RAPD_PunchDateTime);
            if (at == null)
                return "Invalid punch date time";
            p.RAPD_ID = Next(Punches.Select(x => x.RAPD_ID));
            p.RAPD_BioID = e.Master.EMPM_PayCode;
            p.RAPD_PunchDateTime = at.Value.ToString(TimeFormat, Inv);
            p.RAPD_CreatedDate = DateTime.Now.ToString(TimeFormat, Inv);
            p.RAPD_Field3 = unauthorised ? "UNAuthorised" : string.IsNullOrEmpty(p.RAPD_Field3) ? "Authorised" : p.RAPD_Field3;
            Punches.Add(p);
            return null;
        }

        /// <summary>All the punches posted for that day (unauthorised ones included, marked in RAPD_Field3).</summary>
        public object GetPunches(PunchDataInfo p)
        {
            DateTime day = When(p.RAPD_PunchDateTime)?.Date ?? DateTime.Today;
            return Punches.Where(x => x.RAPD_BioID == Emp(p.RAPD_BioID)?.Master.EMPM_PayCode && When(x.RAPD_PunchDateTime)?.Date == day)
                .OrderBy(x => When(x.RAPD_PunchDateTime)).ToList();
        }

        // ---- missed (manual) punch applications ----

        public string SaveManualPunch(PunchDataInfo p)
        {
            Employee e = Emp(p?.RAPD_BioID);
            if (e == null)
                return "Employee not found";
            DateTime? at = When(p.RAPD_PunchDateTime);
            if (at == null)
                return "Invalid punch date time";
            if (ManualPunches.Any(m => m.RAPD_BioID == e.Master.EMPM_PayCode && When(m.RAPD_PunchDateTime) == at))
                return "Cannot insert duplicate key value in object ManualPunch";
            ManualPunches.Add(new PunchStatus
            {
                RAPD_ID = Next(ManualPunches.Select(m => m.RAPD_ID)),
                RAPD_BioID = e.Master.EMPM_PayCode,
                RAPD_PunchDateTime = at.Value.ToString(TimeFormat, Inv),
                Reason = p.Remark,
                Status = "N",
                CreatedDate = DateTime.Now.ToString(TimeFormat, Inv)
            });
            return null;
        }

        public object MyPunchStatus(PunchStatus q)
        {
            return ManualPunches.Where(m => m.RAPD_BioID == Emp(q.RAPD_BioID)?.Master.EMPM_PayCode && IsStatus(q.Status, m.Status)
                    && InRange(q.fromdate, q.Todate, m.RAPD_PunchDateTime, m.RAPD_PunchDateTime, m.CreatedDate))
                .OrderByDescending(m => When(m.CreatedDate))
                .Select(m => new PunchStatus { RAPD_ID = m.RAPD_ID, RAPD_BioID = m.RAPD_BioID, empm_paycode = m.RAPD_BioID, EMPM_Name = Emp(m.RAPD_BioID).Master.EMPM_Name, RAPD_PunchDateTime = m.RAPD_PunchDateTime, Reason = m.Reason, Status = m.Status, CreatedDate = m.CreatedDate }).ToList();
        }

        /// <summary>Applications of the employees who report to the manager.</summary>
        public object RequestPunchStatus(ReprotingPunch q)
        {
            return ManualPunches.Where(m => IsReportOf(q.RAPD_BioID, m.RAPD_BioID) && IsStatus(q.Status, m.Status)
                    && InRange(q.fromdate, q.Todate, m.RAPD_PunchDateTime, m.RAPD_PunchDateTime, m.CreatedDate))
                .OrderByDescending(m => When(m.CreatedDate))
                .Select(m => Request(m.RAPD_ID, m.RAPD_BioID, m.RAPD_PunchDateTime, m.Reason, m.Status, m.CreatedDate)).ToList();
        }

        public string CancelManualPunch(PunchDataInfo p)
        {
            PunchStatus m = ManualPunches.FirstOrDefault(x => x.RAPD_ID == p?.RAPD_ID?.Trim());
            if (m == null)
                return "Application not found";
            if (m.RAPD_BioID != Emp(p.RAPD_BioID)?.Master.EMPM_PayCode)
                return "Not your application";
            if (m.Status != "N")
                return "Only a pending application can be cancelled";
            ManualPunches.Remove(m);
            return null;
        }

        public string DecideManualPunch(PunchDataInfo p)
        {
            PunchStatus m = ManualPunches.FirstOrDefault(x => x.RAPD_ID == p?.RAPD_ID?.Trim());
            return m == null ? "Application not found" : Decide(p, m.RAPD_BioID, m.Status, d => m.Status = d);
        }

        bool IsReportOf(string manager, string paycode)
        {
            Employee boss = Emp(manager);
            return boss != null && Emp(paycode)?.ReportingTo == boss.Master.EMPM_PayCode;
        }

        string Decide(PunchDataInfo p, string owner, string status, Action<string> set)
        {
            if (!IsReportOf(p.RAPD_BioID, owner))
                return "Not an application of your reporting employees";
            if (status != "N")
                return "Application already decided";
            if (p.RAPD_Field5 != "Y" && p.RAPD_Field5 != "E")
                return "Decision must be Y or E";
            set(p.RAPD_Field5);
            return null;
        }

        ReprotingPunch Request(string id, string paycode, string when, string reason, string status, string created)
        {
            EmployeeMaster e = Emp(paycode).Master;
            return new ReprotingPunch { RAPD_ID = id, RAPD_BioID = paycode, empm_paycode = paycode, EMPM_Name = e.EMPM_Name, Designation = e.DEGM_Name, RAPD_PunchDateTime = when, Reason = reason, Status = status, CreatedDate = created };
        }

        // ---- leave applications ----

        public object LeaveBalance(EmployeeMaster m)
        {
            return Emp(m.EMPM_PayCode)?.LeaveTypes.Select(t => new LeaveManage { LeaveCode = t.LeaveCode, LeaveName = t.LeaveName }).ToList() ?? new List<LeaveManage>();
        }

        /// <summary>A leave of the given type (LeaveCode), or of the employee's first type when none is sent.</summary>
        public string SaveLeave(LeaveManage l)
        {
            Employee e = Emp(l?.RAPD_BioID);
            if (e == null)
                return "Employee not found";
            DateTime? from = When(l.FromDate), to = When(l.ToDate);
            if (from == null || to == null)
                return "Invalid leave dates";
            if (to.Value.Date < from.Value.Date)
                return "To date is before from date";
            LeaveManage type = string.IsNullOrEmpty(l.LeaveCode) ? e.LeaveTypes.FirstOrDefault() : e.LeaveTypes.FirstOrDefault(t => t.LeaveCode == l.LeaveCode);
            if (type == null)
                return "Leave type not found";
            l.RAPD_ID = Leaves.Select(x => x.RAPD_ID).DefaultIfEmpty(0).Max() + 1;
            l.RAPD_BioID = e.Master.EMPM_PayCode;
            l.FromDate = from.Value.ToString(DayFormat, Inv);
            l.ToDate = to.Value.ToString(DayFormat, Inv);
            l.LeaveCode = type.LeaveCode;
            l.LeaveName = type.LeaveName;
            l.Status = "N";
            l.CreatedDate = DateTime.Now.ToString(TimeFormat, Inv);
            l.AlertText = null;
            Leaves.Add(l);
            return null;
        }

        public object MyLeaveStatus(PunchStatus q)
        {
            return Leaves.Where(l => l.RAPD_BioID == Emp(q.RAPD_BioID)?.Master.EMPM_PayCode && IsStatus(q.Status, l.Status)
                    && InRange(q.fromdate, q.Todate, l.FromDate, l.ToDate, l.CreatedDate))
                .OrderByDescending(l => When(l.CreatedDate)).ToList();
        }

        public object RequestLeaveStatus(ReprotingPunch q)
        {
            return Leaves.Where(l => IsReportOf(q.RAPD_BioID, l.RAPD_BioID) && IsStatus(q.Status, l.Status)
                    && InRange(q.fromdate, q.Todate, l.FromDate, l.ToDate, l.CreatedDate))
                .OrderByDescending(l => When(l.CreatedDate))
                .Select(l => Request(l.RAPD_ID.ToString(), l.RAPD_BioID, l.FromDate == l.ToDate ? l.FromDate : l.FromDate + " to " + l.ToDate, l.LeaveCode + " " + l.Reason, l.Status, l.CreatedDate)).ToList();
        }

        /// <summary>Cancels a pending leave; when the account (user name or paycode) is sent it must be the applicant's.</summary>
        public object CancelLeave(string account, string selectedLV)
        {
            LeaveManage l = Leaves.FirstOrDefault(x => x.RAPD_ID.ToString() == selectedLV?.Trim());
            string text = l == null ? "Leave application not found"
                : !string.IsNullOrWhiteSpace(account) && EmpOfUser(account)?.Master.EMPM_PayCode != l.RAPD_BioID ? "Not your leave application"
                : l.Status != "N" ? "Only a pending leave can be cancelled"
                : null;
            if (text == null)
            {
                Leaves.Remove(l);
            }
            return new LeaveManage { RAPD_ID = l?.RAPD_ID ?? 0, AlertText = text ?? "Leave application cancelled" };
        }

        public string DecideLeave(PunchDataInfo p)
        {
            LeaveManage l = Leaves.FirstOrDefault(x => x.RAPD_ID.ToString() == p?.RAPD_ID?.Trim());
            return l == null ? "Leave application not found" : Decide(p, l.RAPD_BioID, l.Status, d => l.Status = d);
        }

        // ---- attendance computed from punches, holidays, Sundays, approved leaves and the shift ----

        class Day
        {
            public DateTime Date;
            public string Status;
            public DateTime? In, Out;
            public TimeSpan Late, Early;
        }

        List<Day> Month(Myclass m, out Employee e)
        {
            e = Emp(m.DCRC_PayCode);
            DateTime asked = When(m.DCRC_DateOFFICE) ?? DateTime.Today;
            List<Day> days = new List<Day>();
            for (DateTime d = new DateTime(asked.Year, asked.Month, 1); e != null && d.Month == asked.Month; d = d.AddDays(1))
            {
                days.Add(Compute(e, d));
            }
            return days;
        }

        Day Compute(Employee e, DateTime d)
        {
            Day day = new Day { Date = d, Status = "" };
            if (d > DateTime.Today)
                return day;
            string code = e.Master.EMPM_PayCode;
            List<DateTime> times = Punches.Where(p => p.RAPD_BioID == code && p.RAPD_Field3 != "UNAuthorised").Select(p => When(p.RAPD_PunchDateTime))
                .Concat(ManualPunches.Where(p => p.RAPD_BioID == code && p.Status == "Y").Select(p => When(p.RAPD_PunchDateTime)))
                .Where(t => t?.Date == d).Select(t => t.Value).OrderBy(t => t).ToList();
            bool holiday = Holidays.Any(h => h.Group == e.Master.EMPM_HolidayGroup && When(h.Date)?.Date == d);
            LeaveManage leave = Leaves.FirstOrDefault(l => l.RAPD_BioID == code && l.Status == "Y" && When(l.FromDate)?.Date <= d && d <= When(l.ToDate)?.Date);
            day.In = times.Count > 0 ? times[0] : (DateTime?)null;
            day.Out = times.Count > 1 ? times[times.Count - 1] : (DateTime?)null;
            day.Status = holiday ? (times.Count > 0 ? "POH" : "HLD")
                : d.DayOfWeek == DayOfWeek.Sunday ? (times.Count > 0 ? "POW" : "WO")
                : leave != null ? leave.LeaveCode
                : times.Count > 1 ? "P" : times.Count == 1 ? "MIS" : "A";
            if (day.Status == "P" || day.Status == "MIS")
            {
                TimeSpan start = TimeSpan.Parse(e.ShiftStart, Inv), end = TimeSpan.Parse(e.ShiftEnd, Inv);
                day.Late = day.In.Value.TimeOfDay > start ? day.In.Value.TimeOfDay - start : TimeSpan.Zero;
                day.Early = day.Out?.TimeOfDay < end ? end - day.Out.Value.TimeOfDay : TimeSpan.Zero;
            }
            return day;
        }

        /// <summary>One entry a day of the month; days after today have an empty status.</summary>
        public object Calendar(Myclass m)
        {
            return Month(m, out _).Select(d => new ClsAttCalender { DCRC_DateOFFICE = d.Date.ToString(DayFormat, Inv), DCRC_STATUS = d.Status }).ToList();
        }

        /// <summary>The month's counts: present (P, POW, POH), absent (A), late and early days, leave, holidays, weekly offs. MIS is in neither present nor absent.</summary>
        public object Summary(Myclass m)
        {
            List<Day> days = Month(m, out Employee e);
            if (e == null)
                return new ClsAttSummary[0];
            string Count(Func<Day, bool> f) => days.Count(f).ToString();
            return new[]
            {
                new ClsAttSummary
                {
                    DCRC_PersentValue = Count(d => d.Status == "P" || d.Status == "POW" || d.Status == "POH"),
                    DCRC_AbsentValue = Count(d => d.Status == "A"),
                    DCRC_LATEARRIVAL = Count(d => d.Late > TimeSpan.Zero),
                    DCRC_EARLYDEPARTURE = Count(d => d.Early > TimeSpan.Zero),
                    DCRC_LeaveValue = Count(d => e.LeaveTypes.Any(t => t.LeaveCode == d.Status)),
                    DCRC_HLDvalue = Count(d => d.Status == "HLD"),
                    DCRC_WOvalue = Count(d => d.Status == "WO")
                }
            };
        }

        /// <summary>The month's days up to today: first and last punch, hours between, late arrival and early departure against the shift.</summary>
        public object Roster(Myclass m)
        {
            return Month(m, out _).Where(d => d.Date <= DateTime.Today).Select(d => new ClsEmpRoster
            {
                DCRC_DateOFFICE = d.Date.ToString(DayFormat, Inv),
                DCRC_IN1 = d.In?.ToString(TimeFormat, Inv) ?? "",
                DCRC_OUT1 = d.Out?.ToString(TimeFormat, Inv) ?? "",
                DCRC_STATUS = d.Status,
                DCRC_HOURSWORKED = (d.Out - d.In ?? TimeSpan.Zero).ToString(@"hh\:mm", Inv),
                DCRC_LATEARRIVAL = d.Late.ToString(@"hh\:mm", Inv),
                DCRC_EARLYDEPARTURE = d.Early.ToString(@"hh\:mm", Inv)
            }).ToList();
        }
    }
}
