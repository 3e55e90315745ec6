// Stands in for the app's own server (Models.Methods.URL): every endpoint the app calls, answered
// from the in-memory Data in the shapes the app parses. Controls and most UserMaster calls answer
// a JSON string ("1", "0", a mobile, an OTP), lists answer JSON arrays, objects use the app's
// property names. Routes match case-insensitively; Kestrel also accepts absolute-form request lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace SavingsApi
{
    public sealed class SavingsApiServer : IDisposable
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly JsonSerializerOptions Out = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly JsonNodeOptions Caseless = new JsonNodeOptions { PropertyNameCaseInsensitive = true };
        WebApplication app;
        string stateFile;

        /// <summary>The in-memory state; lock it while changing it under a running server.</summary>
        public Data Data { get; }

        /// <summary>Base URL, ending in "/".</summary>
        public string Url { get; private set; }

        SavingsApiServer(Data data) { Data = data; }

        /// <summary>Starts listening on 127.0.0.1 (port 0 = a free port) and returns once listening.
        /// The seed defaults to seed.json beside the assembly.</summary>
        public static SavingsApiServer Start(string url, string seedFile = null, string stateFile = null)
        {
            var uri = new Uri(url);
            if (uri.Scheme != "http" || (uri.Host != "127.0.0.1" && uri.Host != "localhost"))
                throw new ArgumentException("The server listens on http://127.0.0.1 only.", nameof(url));
            var server = new SavingsApiServer(Data.Load(stateFile != null && File.Exists(stateFile) ? stateFile : seedFile ?? Path.Combine(AppContext.BaseDirectory, "seed.json")));
            server.stateFile = stateFile;
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = Array.Empty<string>(), ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.Services.Configure<ConsoleLifetimeOptions>(o => o.SuppressStatusMessages = true);
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, uri.Port));
            server.app = builder.Build();
            server.MapRoutes();
            server.app.StartAsync().GetAwaiter().GetResult();
            server.Url = server.app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/') + "/";
            return server;
        }

        public void Stop()
        {
            var a = app;
            app = null;
            if (a == null) return;
            a.StopAsync().GetAwaiter().GetResult();
            a.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        public void Dispose() => Stop();

        internal void WaitForStopSignal() => app?.Lifetime.ApplicationStopping.WaitHandle.WaitOne();

        // ---- plumbing ----

        sealed class Req
        {
            public IQueryCollection Query;
            public string Body;
            public string BaseUrl;
            public string Q(string name) => Query.TryGetValue(name, out var v) ? v.ToString().Trim() : "";
            public JsonNode Json() => JsonNode.Parse(Body, Caseless);
        }

        readonly struct Answer
        {
            public readonly int Status; public readonly object Value;
            public Answer(int status, object value) { Status = status; Value = value; }
        }

        static Answer Ok(object value) => new Answer(200, value);
        static Answer Fail(int status, string message) => new Answer(status, message);

        void Map(string verb, string path, Func<Req, Answer> handler)
        {
            app.MapMethods("/" + path, new[] { verb }, (RequestDelegate)(async ctx =>
            {
                var req = new Req
                {
                    Query = ctx.Request.Query,
                    Body = await new StreamReader(ctx.Request.Body).ReadToEndAsync(),
                    BaseUrl = ctx.Request.Scheme + "://" + ctx.Request.Host + ctx.Request.PathBase + "/",
                };
                Answer a;
                try { lock (Data) { a = handler(req); if (stateFile != null && verb != "GET") Data.Save(stateFile); } }
                catch (JsonException) { a = Fail(400, "The body is not the JSON expected"); }
                ctx.Response.StatusCode = a.Status;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                await ctx.Response.WriteAsync(JsonSerializer.Serialize(a.Value, Out));
            }));
        }

        static string Str(JsonNode n, string key)
        {
            if (!(n is JsonObject o) || !o.TryGetPropertyValue(key, out var v) || v == null) return "";
            return v is JsonValue jv && jv.TryGetValue(out string s) ? s.Trim() : v.ToJsonString().Trim();
        }

        static bool TryDec(string s, out decimal d) => decimal.TryParse(s, NumberStyles.Number, Inv, out d);
        static string Money(decimal d) => d.ToString("0.##", Inv);
        static string Money2(decimal d) => d.ToString("0.00", Inv);
        static string Grams(decimal d) => d.ToString("0.000", Inv);
        static bool IsMobile(string s) => s.Length >= 10 && s.Length <= 15 && s.All(char.IsDigit) && s != "0";

        /// <summary>The key a payment keeps for its member: the mobile, or the e-mail when none is on file.</summary>
        static string MemberKey(Member m) => m.HasMobile ? m.MOBILENO : m.EMAILID;

        IEnumerable<Payment> PaymentsOf(Member m) => Data.Payments.Where(p => Data.FindMember(p.MOBILENO) == m);

        string ReceiptOf(Account a, Payment p, int instalment) =>
            a?.Ledger.FirstOrDefault(r => r.INSTALLMENT == instalment && r.TRANID == p.TRANID)?.RECEIPTNO ?? "";

        // ---- routes ----

        void MapRoutes()
        {
            // Controls, company, masters
            Map("GET", "SoftControl/GetSoftControl", r =>
            {
                if (!Data.SoftControls.TryGetValue(r.Q("CTL"), out var v)) return Fail(404, "No such control: " + r.Q("CTL"));
                v = v ?? "";
                return Ok(v.StartsWith("~/") ? r.BaseUrl + v.Substring(2) : v);
            });
            Map("GET", "Company/GetCompany", r => Ok(Data.Company));
            Map("GET", "Company/GetAllCompany", r => Ok(Data.Companies));
            Map("GET", "GetRate/GetRate", r => Ok(Data.Rate));
            Map("GET", "Company/APPVERSION", r => Ok(Data.APPVERSION ?? ""));
            Map("GET", "Company/UPDATEAPPVERSION", r =>
            {
                var v = r.Q("appversion");
                if (v.Length == 0) return Fail(400, "appversion is required");
                Data.APPVERSION = v;
                return Ok(v);
            });
            Map("GET", "Costcentre/GetStateMast", r => Ok(Data.States.Select(s => new { s.STATEID, s.STATENAME })));
            Map("GET", "Company/GetLocation", r => Ok(Data.Branches.Select(b => new
            {
                Label = b.COSTNAME, City = b.CITY, State = Data.StateName(b.STATEID), Address = b.ADDRESS,
                Phone = b.PHONE, Email = b.EMAIL, Latitude = b.LATITUDE, Longitude = b.LONGITUDE,
            })));
            Map("GET", "Offers/GetOffers", r => Ok(Data.Offers));
            Map("GET", "JoinScheme/GetSchemes", r => Ok(Data.Schemes.Select(s => new
            {
                s.SCHEMEID, s.SCHEMENAME, INSTALMENT = s.INSTALMENT.ToString(Inv), s.WEIGHTLEDGER, s.SCHEMETYPE,
                MAXINSPERMONTH = s.MAXINSPERMONTH.ToString(Inv), s.METALTYPE, s.GIFTMININS, s.FREEINS, s.FREEINSNO, s.FREEINSCODE, s.AMOUNT,
            })));

            // Sign-in
            Map("GET", "UserMaster/CheckUname", r => Ok(Data.FindMember(r.Q("Uname")) != null ? "1" : "0"));
            Map("GET", "UserMaster/Login", r =>
            {
                var m = Data.FindMember(r.Q("Uname"));
                return Ok(m != null && m.PWD == r.Query["Pwd"].ToString() ? "1" : "0");
            });
            Map("GET", "UserMaster/Mobileno", r =>
            {
                var m = Data.FindMember(r.Q("Uname"));
                return Ok(m != null && m.PWD == r.Query["Pwd"].ToString() && m.HasMobile ? m.MOBILENO : "0");
            });
            Map("POST", "UserMaster/LoginEntry", r =>
            {
                if (Data.FindMember(r.Q("Mobile")) == null) return Fail(404, "No such member");
                Data.Logins.Add(new LoginEntry { Mobile = r.Q("Mobile"), Datetime = r.Q("Datetime"), At = DateTime.Now });
                return Ok("1");
            });
            Map("PUT", "UserMaster/UpdateUUID", r =>
            {
                var m = Data.FindMember(r.Q("UMOBILENO"));
                if (m == null) return Fail(404, "No such member");
                if (!(r.Json() is JsonObject body)) return Fail(400, "The body must be a JSON object");
                var uuid = Str(body, "UUID");
                if (uuid.Length > 0)
                {
                    // A phone belongs to the member who last signed in on it.
                    foreach (var other in Data.Members.Where(o => o != m && o.UUID == uuid)) other.UUID = "";
                    m.UUID = uuid;
                }
                if (body.ContainsKey("TOKEN")) m.TOKEN = Str(body, "TOKEN");
                return Ok("1");
            });
            Map("GET", "UserMaster/GetMobileUUID", r =>
            {
                var uuid = r.Q("UUID");
                var m = uuid.Length == 0 ? null : Data.Members.FirstOrDefault(x => x.UUID == uuid && x.HasMobile);
                return Ok(m?.MOBILENO ?? "");
            });
            Map("GET", "UserMaster/GetUUID", r =>
            {
                var m = Data.FindMember(r.Q("Mobile"));
                return m == null ? Fail(404, "No such member") : Ok(m.UUID ?? "");
            });

            // OTPs: a new one per request, kept for the mobile and handed back (the app compares it);
            // the SMS it would send is printed.
            Func<Req, Answer> otp = r =>
            {
                var mobile = r.Q("Mobile");
                if (mobile.Length == 0) return Fail(400, "Mobile is required");
                var code = RandomNumberGenerator.GetInt32(100000, 1000000).ToString(Inv);
                Data.Otps[mobile] = code;
                Console.WriteLine("sms to " + mobile + ": your OTP is " + code);
                return Ok(code);
            };
            Map("GET", "UserMaster/SendOTPSMS", otp);
            Map("GET", "UserMaster/OTP", otp);
            Map("GET", "UserMaster/SendOTP", otp);

            // Account changes
            Map("PUT", "UserMaster/UpdateMobileNo", r =>
            {
                var email = r.Q("Email");
                var m = email.Length == 0 ? null : Data.Members.FirstOrDefault(x => string.Equals(x.EMAILID, email, StringComparison.OrdinalIgnoreCase));
                if (m == null) return Fail(404, "No member with that e-mail");
                var mobile = r.Q("Mobile");
                if (!IsMobile(mobile)) return Fail(400, "Mobile must be digits");
                var holder = Data.FindMember(mobile);
                if (holder != null && holder != m) return Fail(409, "That mobile is taken");
                m.MOBILENO = mobile;
                return Ok("1");
            });
            Map("POST", "UserMaster/Signup", r =>
            {
                string mobile = r.Q("Mobile"), email = r.Q("Email"), pwd = r.Query["Pwd"].ToString();
                if (!IsMobile(mobile)) return Fail(400, "Mobile must be digits");
                if (pwd.Length == 0) return Fail(400, "Pwd is required");
                if (Data.FindMember(mobile) != null) return Fail(409, "That mobile is registered");
                if (email.Length > 0 && Data.FindMember(email) != null) return Fail(409, "That e-mail is registered");
                Data.Members.Add(new Member { PNAME = r.Q("Pname"), MOBILENO = mobile, EMAILID = email, PWD = pwd, COSTID = r.Q("COSTID") });
                return Ok("1");
            });
            Map("PUT", "UserMaster/Forget", r =>
            {
                var m = Data.FindMember(r.Q("Mobile"));
                if (m == null) return Fail(404, "No such member");
                var pwd = r.Query["Pwd"].ToString();
                if (pwd.Length == 0) return Fail(400, "Pwd is required");
                m.PWD = pwd;
                return Ok("1");
            });
            Map("GET", "UserMaster/GETNOTIFICATIONLIST", r => Ok(Data.FindMember(r.Q("MOBILENO"))?.Notifications ?? new List<Notification>()));

            // Schemes and payments
            Map("GET", "PayDue/GetLiveSchemes", r =>
            {
                var m = Data.FindMember(r.Q("MobileNo"));
                return Ok(m == null ? new List<object>() : m.Accounts.Select(a => PayDueRow(m, a)).ToList());
            });
            Map("GET", "Ledger/GetLiveSchemes", r =>
            {
                var m = Data.FindMember(r.Q("MobileNo"));
                return Ok(m == null ? new List<object>() : m.Accounts.Select(a => LedgerRowOf(m, a)).ToList());
            });
            Map("GET", "Ledger/GetLedgerDet", r =>
            {
                var a = Data.FindAccount(r.Q("GROUPCODE"), out _);
                if (a == null || (r.Q("REGNO").Length > 0 && r.Q("REGNO") != a.REGNO)) return Fail(404, "No such account");
                decimal totAmount = 0, totWeight = 0;
                return Ok(a.Ledger.OrderBy(x => x.INSTALLMENT).Select(x =>
                {
                    totAmount += x.AMOUNT; totWeight += x.WEIGHT;
                    return new
                    {
                        INSTALLMENT = x.INSTALLMENT.ToString(Inv), x.RECEIPTNO, RDATE = x.RDATE.ToString("dd-MM-yyyy", Inv),
                        RATE = Money2(x.RATE), AMOUNT = Money2(x.AMOUNT), WEIGHT = Grams(x.WEIGHT),
                        TOTAMOUNT = Money2(totAmount), TOTWEIGHT = Grams(totWeight), x.MODEPAY,
                    };
                }).ToList());
            });
            Map("GET", "PaymentVerification/GetCheckData", r =>
            {
                var m = Data.FindMember(r.Q("UMOBILENO"));
                var group = r.Q("GROUPCODE");
                bool unverified = m != null && PaymentsOf(m).Any(p => p.RESULT == "PENDING"
                    && (group.Length == 0 || string.Equals(p.GROUPCODE, group, StringComparison.OrdinalIgnoreCase)));
                return Ok(unverified ? "0" : "1");
            });
            Map("GET", "PayDue/GetallMissingData", r =>
            {
                var a = Data.FindAccount(r.Q("groupcode"), out var owner);
                if (a == null || (r.Q("Umobileno").Length > 0 && Data.FindMember(r.Q("Umobileno")) != owner)) return Fail(404, "No such account for this member");
                var s = Data.FindScheme(a.SCHEMEID);
                var rate = Data.RateOf(s?.METALTYPE);
                var amount = Data.InstalmentAmount(a);
                var payable = a.ACTIVE != "N" && DateTime.Today <= Data.EndDate(a) ? "YES" : "NO";
                var now = DateTime.Now;
                var curdate = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
                return Ok(Data.DueUnpaid(a).Select(i => new
                {
                    a.GROUPCODE, INSDATE = DateTime.SpecifyKind(Data.DueDate(a, i), DateTimeKind.Unspecified), RDATE = "", AMOUNT = amount, RATE = rate, INSTALLMENT = i,
                    LIVEINS = Data.LiveIns(a), WEIGHT = rate > 0 ? Math.Round(amount / rate, 3) : 0m, PAYABLE = payable,
                    SCHTYPE = s?.WEIGHTLEDGER ?? "N", CURDATE = curdate,
                }).ToList());
            });
            Map("GET", "PayDue/PaymentStatusView", r =>
            {
                var m = Data.FindMember(r.Q("Mobileno"));
                if (m == null) return Ok(new List<object>());
                return Ok(PaymentsOf(m).Where(p => p.RESULT.Length > 0).OrderByDescending(p => p.DATE).SelectMany(p =>
                {
                    var a = Data.FindAccount(p.GROUPCODE, out _);
                    return p.Instalments.Select(l => new
                    {
                        DATE = p.DATE.ToString("dd-MM-yyyy HH:mm", Inv), p.GROUPCODE, INS = l.INSTALLMENT.ToString(Inv),
                        p.TRANID, p.PAYMENTID, RECEIPTNO = ReceiptOf(a, p, l.INSTALLMENT), p.RESULT,
                    });
                }).ToList());
            });
            Map("GET", "PayDue/PaymentCostId", r =>
            {
                var a = Data.FindAccount(r.Q("GROUPCODE"), out _);
                var b = a == null ? null : Data.FindBranch(a.COSTID);
                return b == null ? Fail(404, "No such account") : Ok(new { b.COSTID, b.COSTNAME, CONTACT = b.PHONE });
            });
            Map("POST", "PayDue/PaymentOrder", PaymentOrder);
            Map("POST", "PayDue/PaymentResult", PaymentResult);
            Map("POST", "JoinScheme/NewJoin", NewJoin);
        }

        /// <summary>A row of PayDue/GetLiveSchemes (PayDue.LiveScheme). INSAMOUNT, INSWEIGHT and AMOUNT
        /// come before SCHEMETYPE, whose setter reads them.</summary>
        object PayDueRow(Member m, Account a)
        {
            var s = Data.FindScheme(a.SCHEMEID) ?? new Scheme { SCHEMEID = a.SCHEMEID };
            var active = a.ACTIVE == "N" ? "N" : "Y";
            var month = DateTime.Today;
            return new
            {
                AUTHPENDING = active == "N" ? "Awaiting authorisation by " + (Data.FindBranch(a.COSTID)?.COSTNAME ?? "the branch") : "",
                JOINDATE = a.JOINDATE.ToString("yyyy-MM-dd", Inv),
                s.SCHEMEID, s.SCHEMENAME, a.GROUPCODE, a.REGNO,
                PNAME = Holder(m, a, "PNAME"), MOBILENO = m.HasMobile ? m.MOBILENO : "",
                INSAMOUNT = Money(a.INSAMOUNT), INSWEIGHT = Grams(a.INSWEIGHT),
                PAINDINS = Data.PaidIns(a).ToString(Inv), NOOFINS = Data.NoOfIns(a).ToString(Inv),
                AMOUNT = Money(a.Ledger.Sum(x => x.AMOUNT)), WEIGHT = Grams(a.Ledger.Sum(x => x.WEIGHT)),
                s.WEIGHTLEDGER, ACTIVE_ = active == "Y" ? "Active" : "Inactive", FIXEDINS = "Y", ACTIVE = active,
                SCHTYPE = s.SCHEMETYPE == "W" ? "WEIGHT" : "Amount", s.SCHEMETYPE,
                s.MAXINSPERMONTH, PAIDINSMONTH = a.Ledger.Count(x => x.RDATE.Year == month.Year && x.RDATE.Month == month.Month),
            };
        }

        /// <summary>A row of Ledger/GetLiveSchemes (PaymentHistory.LiveScheme).</summary>
        object LedgerRowOf(Member m, Account a)
        {
            var s = Data.FindScheme(a.SCHEMEID) ?? new Scheme { SCHEMEID = a.SCHEMEID };
            var month = DateTime.Today;
            return new
            {
                s.SCHEMEID, s.SCHEMENAME, a.GROUPCODE, a.REGNO, PNAME = Holder(m, a, "PNAME"), MOBILENO = m.HasMobile ? m.MOBILENO : "",
                INSAMOUNT = Money(a.INSAMOUNT), PAINDINS = Data.PaidIns(a).ToString(Inv), NOOFINS = Data.NoOfIns(a).ToString(Inv),
                AMOUNT = Money(a.Ledger.Sum(x => x.AMOUNT)), WEIGHT = Grams(a.Ledger.Sum(x => x.WEIGHT)), s.WEIGHTLEDGER,
                s.MAXINSPERMONTH, PAIDINSMONTH = a.Ledger.Count(x => x.RDATE.Year == month.Year && x.RDATE.Month == month.Month),
            };
        }

        static string Holder(Member m, Account a, string key) =>
            a.Holder.TryGetValue(key, out var v) && !string.IsNullOrEmpty(v) ? v : m.PNAME ?? "";

        // POST PayDue/PaymentOrder?Mobileno=  [App.PayDuesFor…] -> {"TRANID","APPID","SECRETKEY"}
        Answer PaymentOrder(Req r)
        {
            var m = Data.FindMember(r.Q("Mobileno"));
            if (m == null) return Fail(404, "No such member");
            if (!(r.Json() is JsonArray rows) || rows.Count == 0) return Fail(400, "The body must be a non-empty JSON array of dues");
            var groups = rows.Select(x => Str(x, "GROUPCODE")).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            if (groups.Count != 1 || groups[0].Length == 0) return Fail(400, "All dues must name the same GROUPCODE");
            var a = m.Accounts.FirstOrDefault(x => string.Equals(x.GROUPCODE, groups[0], StringComparison.OrdinalIgnoreCase));
            if (a == null) return Fail(404, "The member has no such account");
            if (a.ACTIVE == "N") return Fail(409, "The account awaits authorisation");
            if (DateTime.Today > Data.EndDate(a)) return Fail(409, "The scheme has matured");
            var lines = new List<PaymentLine>();
            foreach (var row in rows)
            {
                if (!int.TryParse(Str(row, "INSTALLMENT"), NumberStyles.Integer, Inv, out var ins) || ins < 1 || ins > Data.NoOfIns(a))
                    return Fail(400, "INSTALLMENT must be between 1 and " + Data.NoOfIns(a));
                if (lines.Any(l => l.INSTALLMENT == ins)) return Fail(400, "Instalment " + ins + " is listed twice");
                if (Data.IsPaid(a, ins)) return Fail(409, "Instalment " + ins + " is already paid");
                lines.Add(new PaymentLine { INSTALLMENT = ins, AMOUNT = Data.InstalmentAmount(a) });
            }
            string tranId;
            do tranId = "SAV" + DateTime.Now.ToString("yyMMddHHmmss", Inv) + RandomNumberGenerator.GetInt32(1000, 10000).ToString(Inv);
            while (Data.Payments.Any(p => p.TRANID == tranId));
            Data.Payments.Add(new Payment
            {
                TRANID = tranId, MOBILENO = MemberKey(m), GROUPCODE = a.GROUPCODE, DATE = DateTime.Now,
                Instalments = lines.OrderBy(l => l.INSTALLMENT).ToList(), TOTAL = lines.Sum(l => l.AMOUNT),
            });
            return Ok(new { TRANID = tranId, Data.PaymentGateway.APPID, Data.PaymentGateway.SECRETKEY });
        }

        // POST PayDue/PaymentResult  {"Result","TranId","PaymentId","PaymentMode"} -> [ChkSchemepg…]
        Answer PaymentResult(Req r)
        {
            if (!(r.Json() is JsonObject body)) return Fail(400, "The body must be a JSON object");
            var p = Data.Payments.FirstOrDefault(x => x.TRANID == Str(body, "TranId"));
            if (p == null) return Fail(404, "No such order");
            var result = Str(body, "Result").ToUpperInvariant();
            if (result.Length == 0) return Fail(400, "Result is required");
            var a = Data.FindAccount(p.GROUPCODE, out _);
            if (!p.PAID)
            {
                p.RESULT = result;
                p.PAYMENTID = Str(body, "PaymentId");
                p.PAYMENTMODE = Str(body, "PaymentMode");
                if (result == "SUCCESS" && a != null)
                {
                    var rate = Data.RateOf(Data.FindScheme(a.SCHEMEID)?.METALTYPE);
                    foreach (var l in p.Instalments.Where(l => !Data.IsPaid(a, l.INSTALLMENT)))
                        a.Ledger.Add(new LedgerRow
                        {
                            INSTALLMENT = l.INSTALLMENT, RECEIPTNO = Data.NextReceiptNo(), RDATE = DateTime.Now, RATE = rate, AMOUNT = l.AMOUNT,
                            WEIGHT = rate > 0 ? Math.Round(l.AMOUNT / rate, 3) : 0m,
                            MODEPAY = p.PAYMENTMODE.Length > 0 ? p.PAYMENTMODE : "ONLINE", TRANID = p.TRANID,
                        });
                    p.PAID = true;
                }
            }
            return Ok(p.Instalments.Select(l => new
            {
                p.TRANID, p.PAYMENTID, RECEIPTNO = ReceiptOf(a, p, l.INSTALLMENT), p.GROUPCODE, l.AMOUNT, l.INSTALLMENT,
            }).ToList());
        }

        static readonly string[] HolderFields = { "PNAME", "ALTERMOBILENO", "EMAILID", "DOORNO", "ADDRESS1", "ADDRESS2", "AREA", "CITY", "PINCODE", "STATE", "COUNTRY" };

        // POST JoinScheme/NewJoin?Mobileno=  {SCHEMEID, AMOUNT, PNAME, …} -> "GROUPCODE"
        Answer NewJoin(Req r)
        {
            var m = Data.FindMember(r.Q("Mobileno"));
            if (m == null) return Fail(404, "No such member");
            if (!(r.Json() is JsonObject body)) return Fail(400, "The body must be a JSON object");
            var s = Data.FindScheme(Str(body, "SCHEMEID"));
            if (s == null) return Fail(404, "No such scheme");
            if (!TryDec(Str(body, "AMOUNT"), out var amount) || amount <= 0) return Fail(400, "AMOUNT must be a positive number");
            if (s.AMOUNT.Count > 0 && !s.AMOUNT.Any(x => TryDec(x, out var offered) && offered == amount))
                return Fail(400, "AMOUNT must be one of " + string.Join(", ", s.AMOUNT));
            var stateKey = Str(body, "STATE");
            var stateId = Data.States.FirstOrDefault(x => x.STATEID == m.COSTID)?.STATEID
                       ?? Data.States.FirstOrDefault(x => x.STATEID == stateKey || string.Equals(x.STATENAME, stateKey, StringComparison.OrdinalIgnoreCase))?.STATEID;
            var branch = Data.Branches.FirstOrDefault(b => b.STATEID == stateId) ?? Data.Branches.FirstOrDefault();
            var regNo = Data.NextRegNo();
            var a = new Account
            {
                GROUPCODE = s.SCHEMEID + "-" + regNo, REGNO = regNo, SCHEMEID = s.SCHEMEID, JOINDATE = DateTime.Today, ACTIVE = "Y",
                COSTID = branch?.COSTID ?? "",
                INSWEIGHT = s.SCHEMETYPE == "W" ? amount : 0m,
                INSAMOUNT = s.SCHEMETYPE == "W" ? Math.Round(amount * Data.RateOf(s.METALTYPE), 0) : amount,
            };
            foreach (var f in HolderFields)
                if (Str(body, f).Length > 0) a.Holder[f] = Str(body, f);
            m.Accounts.Add(a);
            return Ok(a.GROUPCODE);
        }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            string url = "http://127.0.0.1:5080", seed = null, state = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--url" && i + 1 < args.Length) url = args[++i];
                else if (args[i] == "--seed" && i + 1 < args.Length) seed = args[++i];
                else if (args[i] == "--state" && i + 1 < args.Length) state = args[++i];
                else { Console.Error.WriteLine("usage: SavingsApi [--url http://127.0.0.1:5080] [--seed seed.json] [--state state.json]"); return 2; }
            }
            var server = SavingsApiServer.Start(url, seed, state);
            Console.WriteLine(server.Url);
            Console.Out.Flush();
            server.WaitForStopSignal();
            server.Stop();
            return 0;
        }
    }
}
