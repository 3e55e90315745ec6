// Stands in for the app's own server: the in-memory data behind it (company, rates, soft controls,
// states, branches, schemes, members with their scheme accounts and ledgers, payments), loaded
// from seed.json. Dates in the seed may be relative to the day it is loaded ("today-5m+2d").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace SavingsApi
{
    /// <summary>The company profile, as App.CmpProfile reads it.</summary>
    public sealed class CmpProfile
    {
        public string CNAME { get; set; }
        public string CADDRESS1 { get; set; }
        public string CADDRESS2 { get; set; }
        public string CADDRESS3 { get; set; }
        public string CADDRESS4 { get; set; }
        public string CPINCODE { get; set; }
        public string CPHONE { get; set; }
        public string CEMAIL { get; set; }
        public string GSTNO { get; set; }
        public string INSTAID { get; set; }
        public string PLAYSTOREID { get; set; }
        public string WEBSITE { get; set; }
        public string FACEBOOKID { get; set; }
    }

    /// <summary>Today's rates per gram, kept as text as App.Rate reads them.</summary>
    public sealed class Rate
    {
        public string GRate { get; set; }
        public string SRate { get; set; }
        public string PRate { get; set; }
    }

    /// <summary>The gateway pair the server hands out with each order.</summary>
    public sealed class GatewayCredentials
    {
        public string APPID { get; set; }
        public string SECRETKEY { get; set; }
    }

    public sealed class State
    {
        public string STATEID { get; set; }
        public string STATENAME { get; set; }
    }

    /// <summary>A branch (cost centre); STATEID is one of States.</summary>
    public sealed class Branch
    {
        public string COSTID { get; set; }
        public string COSTNAME { get; set; }
        public string STATEID { get; set; }
        public string CITY { get; set; }
        public string ADDRESS { get; set; }
        public string PHONE { get; set; }
        public string EMAIL { get; set; }
        public double LATITUDE { get; set; }
        public double LONGITUDE { get; set; }
    }

    public sealed class Offer
    {
        public string Image { get; set; }
        public string Description { get; set; }
    }

    public sealed class Notification
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Campaign { get; set; }
        public string Message { get; set; }
        public string Image { get; set; }
    }

    /// <summary>A scheme on offer. SCHEMETYPE "A" pays a fixed amount, "W" a fixed weight;
    /// METALTYPE "G", "S" or "P" picks the rate.</summary>
    public sealed class Scheme
    {
        public string SCHEMEID { get; set; }
        public string SCHEMENAME { get; set; }
        public int INSTALMENT { get; set; }
        public string METALTYPE { get; set; } = "G";
        public string SCHEMETYPE { get; set; } = "A";
        public string WEIGHTLEDGER { get; set; } = "N";
        public int MAXINSPERMONTH { get; set; } = 1;
        public string GIFTMININS { get; set; } = "";
        public string FREEINS { get; set; } = "N";
        public string FREEINSNO { get; set; } = "0";
        public string FREEINSCODE { get; set; } = "";
        public List<string> AMOUNT { get; set; } = new List<string>();
    }

    /// <summary>A member; MOBILENO is "0" when none is on file. COSTID is the member's state
    /// (sign-up sends the STATEID).</summary>
    public sealed class Member
    {
        public string PNAME { get; set; }
        public string MOBILENO { get; set; } = "0";
        public string EMAILID { get; set; } = "";
        public string PWD { get; set; }
        public string COSTID { get; set; }
        public string UUID { get; set; } = "";
        public string TOKEN { get; set; } = "";
        public List<Account> Accounts { get; set; } = new List<Account>();
        public List<Notification> Notifications { get; set; } = new List<Notification>();

        [JsonIgnore] public bool HasMobile => !string.IsNullOrEmpty(MOBILENO) && MOBILENO != "0";
    }

    /// <summary>A member's scheme account. PAINDINS is the number of instalments in its ledger;
    /// ACTIVE "N" waits for the branch's authorisation. COSTID is a branch.</summary>
    public sealed class Account
    {
        public string GROUPCODE { get; set; }
        public string REGNO { get; set; }
        public string SCHEMEID { get; set; }
        public DateTime JOINDATE { get; set; }
        public decimal INSAMOUNT { get; set; }
        public decimal INSWEIGHT { get; set; }
        public string ACTIVE { get; set; } = "Y";
        public string COSTID { get; set; }
        /// <summary>The account holder's name and address as given when joining (empty: the member's).</summary>
        public Dictionary<string, string> Holder { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public List<LedgerRow> Ledger { get; set; } = new List<LedgerRow>();
    }

    /// <summary>One paid instalment. TRANID names the online payment that wrote it, if any.</summary>
    public sealed class LedgerRow
    {
        public int INSTALLMENT { get; set; }
        public string RECEIPTNO { get; set; }
        public DateTime RDATE { get; set; }
        public decimal RATE { get; set; }
        public decimal AMOUNT { get; set; }
        public decimal WEIGHT { get; set; }
        public string MODEPAY { get; set; } = "CASH";
        public string TRANID { get; set; } = "";
    }

    /// <summary>An online payment order: opened by PayDue/PaymentOrder, its gateway result recorded
    /// by PayDue/PaymentResult. RESULT is empty until then; PENDING counts as unverified.</summary>
    public sealed class Payment
    {
        public string TRANID { get; set; }
        public string MOBILENO { get; set; }
        public string GROUPCODE { get; set; }
        public DateTime DATE { get; set; }
        public List<PaymentLine> Instalments { get; set; } = new List<PaymentLine>();
        public decimal TOTAL { get; set; }
        public string RESULT { get; set; } = "";
        public string PAYMENTID { get; set; } = "";
        public string PAYMENTMODE { get; set; } = "";
        public bool PAID { get; set; }
    }

    public sealed class PaymentLine
    {
        public int INSTALLMENT { get; set; }
        public decimal AMOUNT { get; set; }
    }

    public sealed class LoginEntry
    {
        public string Mobile { get; set; }
        public string Datetime { get; set; }
        public DateTime At { get; set; }
    }

    /// <summary>All the server's state. Requests lock this object while they read or change it;
    /// a test changing it while the server runs should do the same.</summary>
    public sealed class Data
    {
        public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public string APPVERSION { get; set; } = "1";
        /// <summary>Company/GetAllCompany; the first one is Company/GetCompany.</summary>
        public List<CmpProfile> Companies { get; set; } = new List<CmpProfile>();
        public Rate Rate { get; set; } = new Rate();
        /// <summary>SoftControl/GetSoftControl?CTL=; a value starting with "~/" is an address on
        /// this server, answered as an absolute URL.</summary>
        public Dictionary<string, string> SoftControls { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public GatewayCredentials PaymentGateway { get; set; } = new GatewayCredentials();
        public List<State> States { get; set; } = new List<State>();
        public List<Branch> Branches { get; set; } = new List<Branch>();
        public List<Offer> Offers { get; set; } = new List<Offer>();
        public List<Scheme> Schemes { get; set; } = new List<Scheme>();
        public List<Member> Members { get; set; } = new List<Member>();
        public List<Payment> Payments { get; set; } = new List<Payment>();
        /// <summary>The last OTP sent to each mobile.</summary>
        [JsonIgnore] public Dictionary<string, string> Otps { get; } = new Dictionary<string, string>();
        [JsonIgnore] public List<LoginEntry> Logins { get; } = new List<LoginEntry>();

        [JsonIgnore] public CmpProfile Company => Companies.FirstOrDefault() ?? new CmpProfile();

        // ---- loading ----

        static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            Converters = { new SeedDateConverter() },
        };

        /// <summary>Keeps the state in a file (the --state option), so the next start goes on from it.</summary>
        public void Save(string stateFile) => File.WriteAllText(stateFile, JsonSerializer.Serialize(this, Options));

        public static Data Load(string seedFile)
        {
            var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(seedFile), Options)
                       ?? throw new InvalidDataException(seedFile + ": empty seed");
            data.SoftControls = new Dictionary<string, string>(data.SoftControls ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
            foreach (var a in data.Members.SelectMany(m => m.Accounts))
            {
                a.Holder = new Dictionary<string, string>(a.Holder ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
                foreach (var row in a.Ledger.Where(r => r.WEIGHT == 0 && r.RATE > 0))
                    row.WEIGHT = Math.Round(row.AMOUNT / row.RATE, 3);
            }
            foreach (var p in data.Payments)
            {
                p.RESULT = (p.RESULT ?? "").Trim().ToUpperInvariant();
                p.PAID = p.RESULT == "SUCCESS";
                if (p.TOTAL == 0) p.TOTAL = p.Instalments.Sum(i => i.AMOUNT);
            }
            return data;
        }

        /// <summary>"yyyy-MM-dd[THH:mm[:ss]]", or "today" followed by steps such as "-5m", "+2d",
        /// "-1y" applied in order, optionally with a time ("today-1d 10:30").</summary>
        public static DateTime ParseDate(string text)
        {
            text = (text ?? "").Trim();
            var m = Regex.Match(text, @"^today((?:\s*[+-]\s*\d+\s*[dmy])*)(?:\s+(\d{1,2}:\d{2}(?::\d{2})?))?$", RegexOptions.IgnoreCase);
            if (!m.Success)
                return DateTime.Parse(text, Inv, DateTimeStyles.AllowWhiteSpaces);
            var d = DateTime.Today;
            foreach (Match s in Regex.Matches(m.Groups[1].Value, @"([+-])\s*(\d+)\s*([dmy])", RegexOptions.IgnoreCase))
            {
                int n = int.Parse(s.Groups[2].Value, Inv) * (s.Groups[1].Value == "-" ? -1 : 1);
                switch (char.ToLowerInvariant(s.Groups[3].Value[0]))
                {
                    case 'd': d = d.AddDays(n); break;
                    case 'm': d = d.AddMonths(n); break;
                    default: d = d.AddYears(n); break;
                }
            }
            return m.Groups[2].Success ? d + TimeSpan.Parse(m.Groups[2].Value, Inv) : d;
        }

        sealed class SeedDateConverter : JsonConverter<DateTime>
        {
            public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) => ParseDate(reader.GetString());
            public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options) => writer.WriteStringValue(value.ToString("yyyy-MM-ddTHH:mm:ss", Inv));
        }

        // ---- look-ups ----

        /// <summary>The member with this mobile or e-mail (never matched by the "0" of a missing mobile).</summary>
        public Member FindMember(string mobileOrEmail)
        {
            var key = (mobileOrEmail ?? "").Trim();
            if (key.Length == 0 || key == "0") return null;
            return Members.FirstOrDefault(m => m.HasMobile && m.MOBILENO == key)
                ?? Members.FirstOrDefault(m => !string.IsNullOrEmpty(m.EMAILID) && string.Equals(m.EMAILID, key, StringComparison.OrdinalIgnoreCase));
        }

        public Account FindAccount(string groupcode, out Member owner)
        {
            owner = null;
            var key = (groupcode ?? "").Trim();
            foreach (var m in Members)
                foreach (var a in m.Accounts)
                    if (string.Equals(a.GROUPCODE, key, StringComparison.OrdinalIgnoreCase)) { owner = m; return a; }
            return null;
        }

        public Scheme FindScheme(string schemeId) =>
            Schemes.FirstOrDefault(s => string.Equals(s.SCHEMEID, (schemeId ?? "").Trim(), StringComparison.OrdinalIgnoreCase));

        public Branch FindBranch(string costId) =>
            Branches.FirstOrDefault(b => string.Equals(b.COSTID, costId, StringComparison.OrdinalIgnoreCase));

        public string StateName(string stateId) =>
            States.FirstOrDefault(s => s.STATEID == stateId)?.STATENAME ?? stateId ?? "";

        /// <summary>Today's rate per gram of the metal ("G" gold, "S" silver, "P" platinum).</summary>
        public decimal RateOf(string metal)
        {
            var text = (metal ?? "G").ToUpperInvariant() switch { "S" => Rate.SRate, "P" => Rate.PRate, _ => Rate.GRate };
            return decimal.TryParse(text, NumberStyles.Number, Inv, out var r) ? r : 0m;
        }

        // ---- scheme account arithmetic ----

        public int NoOfIns(Account a) => FindScheme(a.SCHEMEID)?.INSTALMENT ?? 0;
        public int PaidIns(Account a) => a.Ledger.Select(r => r.INSTALLMENT).Distinct().Count();
        public bool IsPaid(Account a, int instalment) => a.Ledger.Any(r => r.INSTALLMENT == instalment);
        /// <summary>The account matures NOOFINS months after joining; it can be paid through that day.</summary>
        public DateTime EndDate(Account a) => a.JOINDATE.Date.AddMonths(NoOfIns(a));
        /// <summary>Instalment n falls due n-1 months after joining.</summary>
        public static DateTime DueDate(Account a, int instalment) => a.JOINDATE.Date.AddMonths(instalment - 1);

        /// <summary>The instalment that falls due this month (at most NOOFINS).</summary>
        public int LiveIns(Account a)
        {
            var t = DateTime.Today;
            int months = (t.Year - a.JOINDATE.Year) * 12 + t.Month - a.JOINDATE.Month;
            return Math.Max(1, Math.Min(NoOfIns(a), months + 1));
        }

        /// <summary>What one instalment costs today: the fixed amount, or the fixed weight at today's rate.</summary>
        public decimal InstalmentAmount(Account a)
        {
            var s = FindScheme(a.SCHEMEID);
            return s != null && s.SCHEMETYPE == "W" ? Math.Round(a.INSWEIGHT * RateOf(s.METALTYPE), 0) : a.INSAMOUNT;
        }

        /// <summary>Unpaid instalments that fell due in or before this month.</summary>
        public List<int> DueUnpaid(Account a)
        {
            var list = new List<int>();
            var t = DateTime.Today;
            for (int i = 1; i <= NoOfIns(a); i++)
            {
                var due = DueDate(a, i);
                if (due.Year * 12 + due.Month > t.Year * 12 + t.Month) break;
                if (!IsPaid(a, i)) list.Add(i);
            }
            return list;
        }

        public string NextReceiptNo() => NextNumber(Members.SelectMany(m => m.Accounts).SelectMany(a => a.Ledger).Select(r => r.RECEIPTNO), 10001);
        public string NextRegNo() => NextNumber(Members.SelectMany(m => m.Accounts).Select(a => a.REGNO), 1001);

        static string NextNumber(IEnumerable<string> used, long first)
        {
            long max = first - 1;
            foreach (var u in used)
                if (long.TryParse(Regex.Match(u ?? "", @"\d+$").Value, NumberStyles.None, Inv, out var n) && n > max) max = n;
            return (max + 1).ToString(Inv);
        }
    }
}
