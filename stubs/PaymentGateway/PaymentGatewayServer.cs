// Stands in for the hosted payment gateway: order tokens, UPI order and pay link, and the hosted
// checkout that ends by redirecting to custom-mob-sdk://TransactionResponse#{…}. It is a billing
// stand-in: it answers unpaid (txStatus FAILED) unless a test marks the order paid by calling
// MarkPaid in-process; no HTTP route, start argument, setting or command can.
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
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace PaymentGateway
{
    public sealed class PaymentGatewayServer : IDisposable
    {
        sealed class Merchant { public string AppId, Secret, Name, UpiId; }
        sealed class Order { public string Id, AppId, Currency, CfToken, UpiToken; public decimal Amount; }

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        readonly object gate = new object();
        readonly Dictionary<string, Merchant> merchants;
        readonly Dictionary<string, Order> orders = new Dictionary<string, Order>();
        readonly Dictionary<string, Order> upiTokens = new Dictionary<string, Order>();
        readonly Dictionary<string, string> paid = new Dictionary<string, string>(); // order id -> referenceId
        WebApplication app;

        /// <summary>Base URL, ending in "/".</summary>
        public string Url { get; private set; }

        /// <summary>Raised (on the request's thread) each time an order is created or updated by the
        /// token or UPI-initiate route, with its order id; a test may call MarkPaid from it.</summary>
        public event Action<string> OrderCreated;

        PaymentGatewayServer(Dictionary<string, Merchant> merchants) { this.merchants = merchants; }

        /// <summary>Starts listening on 127.0.0.1 (port 0 = a free port) and returns once listening.</summary>
        public static PaymentGatewayServer Start(string url, string merchantsFile = null)
        {
            var uri = new Uri(url);
            if (uri.Scheme != "http" || (uri.Host != "127.0.0.1" && uri.Host != "localhost"))
                throw new ArgumentException("The gateway listens on http://127.0.0.1 only.", nameof(url));
            var server = new PaymentGatewayServer(LoadMerchants(merchantsFile ?? Path.Combine(AppContext.BaseDirectory, "merchants.json")));
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = Array.Empty<string>(), ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, uri.Port));
            var app = builder.Build();
            app.MapPost("/api/v2/cftoken/order", (RequestDelegate)server.CfToken);
            app.MapPost("/pg/orders", (RequestDelegate)server.UpiInitiate);
            app.MapPost("/pg/orders/pay", (RequestDelegate)server.UpiPay);
            app.MapPost("/billpay/checkout/post/submit", (RequestDelegate)server.Checkout);
            app.MapPost("/checkout/post/submit", (RequestDelegate)server.Checkout);
            app.StartAsync().GetAwaiter().GetResult();
            server.app = app;
            server.Url = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/') + "/";
            return server;
        }

        /// <summary>In-process only: the order's next checkout answers SUCCESS. May be called before the order exists.</summary>
        public void MarkPaid(string orderId)
        {
            if (string.IsNullOrWhiteSpace(orderId)) throw new ArgumentException("An order id is required.", nameof(orderId));
            lock (gate)
                if (!paid.ContainsKey(orderId.Trim())) paid[orderId.Trim()] = RandomNumberGenerator.GetInt32(100000000, int.MaxValue).ToString(Inv);
        }

        public void Stop()
        {
            var a = Interlocked.Exchange(ref app, null);
            if (a == null) return;
            a.StopAsync().GetAwaiter().GetResult();
            a.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        public void Dispose() => Stop();

        internal void WaitForStopSignal() => app?.Lifetime.ApplicationStopping.WaitHandle.WaitOne();

        // POST api/v2/cftoken/order  {"orderId","orderAmount","orderCurrency"} -> {"status":"OK","message":"Token generated","cftoken"}
        async Task CfToken(HttpContext ctx)
        {
            var m = Caller(ctx);
            if (m == null) { await Error(ctx, 401, "Invalid x-client-id or x-client-secret"); return; }
            var body = await ReadJson(ctx);
            if (body == null) { await Error(ctx, 400, "The body must be a JSON object"); return; }
            var error = Open(m, Str(body, "orderId"), Str(body, "orderAmount"), Str(body, "orderCurrency"), false, out var order, out var token);
            if (error != null) { await Error(ctx, error.Item1, error.Item2); return; }
            OrderCreated?.Invoke(order.Id);
            await Send(ctx, 200, new JsonObject { ["status"] = "OK", ["message"] = "Token generated", ["cftoken"] = token });
        }

        // POST pg/orders  {"order_id","order_amount","order_currency","customer_details","order_meta"} -> order with "order_token"
        async Task UpiInitiate(HttpContext ctx)
        {
            var m = Caller(ctx);
            if (m == null) { await Error(ctx, 401, "Invalid x-client-id or x-client-secret"); return; }
            if (string.IsNullOrEmpty(ctx.Request.Headers["x-api-version"])) { await Error(ctx, 400, "x-api-version header is missing"); return; }
            var body = await ReadJson(ctx);
            if (body == null) { await Error(ctx, 400, "The body must be a JSON object"); return; }
            var customer = Get(body, "customer_details") as JsonObject;
            if (customer == null || Str(customer, "customer_id") == null || Str(customer, "customer_phone") == null)
            { await Error(ctx, 400, "customer_details with customer_id and customer_phone is required"); return; }
            var error = Open(m, Str(body, "order_id"), Str(body, "order_amount"), Str(body, "order_currency"), true, out var order, out var token);
            if (error != null) { await Error(ctx, error.Item1, error.Item2); return; }
            OrderCreated?.Invoke(order.Id);
            bool isPaid;
            lock (gate) isPaid = paid.ContainsKey(order.Id);
            await Send(ctx, 200, new JsonObject
            {
                ["order_id"] = order.Id, ["entity"] = "order",
                ["order_amount"] = order.Amount, ["order_currency"] = order.Currency,
                ["order_status"] = isPaid ? "PAID" : "ACTIVE", ["order_token"] = token,
                ["customer_details"] = customer.DeepClone(), ["order_meta"] = Get(body, "order_meta")?.DeepClone(),
            });
        }

        // POST pg/orders/pay  {"order_token","payment_method":{"upi":{"channel":"link"}}} -> UPI deep link
        async Task UpiPay(HttpContext ctx)
        {
            if (string.IsNullOrEmpty(ctx.Request.Headers["x-api-version"])) { await Error(ctx, 400, "x-api-version header is missing"); return; }
            var body = await ReadJson(ctx);
            if (body == null) { await Error(ctx, 400, "The body must be a JSON object"); return; }
            Order order; Merchant m = null;
            lock (gate)
                if (upiTokens.TryGetValue(Str(body, "order_token") ?? "", out order)) m = merchants[order.AppId];
            if (order == null) { await Error(ctx, 404, "order_token not found"); return; }
            var channel = Str(Get(Get(body, "payment_method"), "upi"), "channel");
            if (channel != "link") { await Error(ctx, 400, "payment_method.upi.channel must be \"link\""); return; }
            var link = "upi://pay?pa=" + m.UpiId + "&pn=" + Uri.EscapeDataString(m.Name) + "&am=" + order.Amount.ToString("0.00", Inv)
                     + "&tr=" + Uri.EscapeDataString(order.Id) + "&cu=" + order.Currency;
            await Send(ctx, 200, new JsonObject
            {
                ["payment_method"] = "upi", ["channel"] = "link",
                ["data"] = new JsonObject { ["url"] = null, ["payload"] = new JsonObject { ["default"] = link } },
            });
        }

        // POST billpay/checkout/post/submit and checkout/post/submit (form) -> 302 custom-mob-sdk://TransactionResponse#{…}
        async Task Checkout(HttpContext ctx)
        {
            var form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : FormCollection.Empty;
            string F(string key) => form[key].ToString().Trim();
            string orderId = F("orderId"), amount = F("orderAmount"), appId = F("appId");
            // Unlike a hosted checkout, which takes the payment from the customer before
            // redirecting, this redirects at once and reports FAILED unless MarkPaid already ran
            // for the order id.
            string status = "FAILED", msg, reference = "", mode = "";
            lock (gate)
            {
                orders.TryGetValue(orderId, out var order);
                if (!merchants.ContainsKey(appId)) msg = "Payment failed: appId is not a known merchant";
                else if (order == null) msg = "Payment failed: no order with this orderId";
                else if (order.AppId != appId || order.CfToken == null || order.CfToken != F("tokenData")) msg = "Payment failed: tokenData is not the token issued for this order";
                else if (!TryAmount(amount, out var a) || a != order.Amount) msg = "Payment failed: orderAmount does not match the order";
                else if (!paid.TryGetValue(orderId, out reference)) { reference = ""; msg = "Payment was not completed"; }
                else { status = "SUCCESS"; msg = "Transaction Successful"; mode = Mode(F("paymentModes")); }
            }
            var json = new JsonObject
            {
                ["orderId"] = orderId, ["orderAmount"] = amount, ["referenceId"] = reference, ["txStatus"] = status,
                ["paymentMode"] = mode, ["txMsg"] = msg, ["txTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", Inv),
            }.ToJsonString(Plain);
            // Braces inside values are escaped so that only the outer pair is removed by the library.
            // "#" stays literal: the Location then parses as a URI (host TransactionResponse, the
            // URL-encoded JSON as fragment), and UrlDecode gives the same "#{…}" either way.
            json = "{" + json.Substring(1, json.Length - 2).Replace("{", "\\u007B").Replace("}", "\\u007D") + "}";
            ctx.Response.Redirect("custom-mob-sdk://TransactionResponse#" + Uri.EscapeDataString(json));
        }

        Tuple<int, string> Open(Merchant m, string id, string amount, string currency, bool upi, out Order order, out string token)
        {
            order = null; token = null;
            if (string.IsNullOrEmpty(id)) return Tuple.Create(400, "The order id is missing");
            if (!TryAmount(amount, out var a)) return Tuple.Create(400, "The order amount must be a positive number");
            lock (gate)
            {
                if (orders.TryGetValue(id, out order) && order.AppId != m.AppId) { order = null; return Tuple.Create(409, "The order id belongs to another merchant"); }
                if (order == null) orders[id] = order = new Order { Id = id, AppId = m.AppId };
                order.Amount = a;
                order.Currency = string.IsNullOrEmpty(currency) ? "INR" : currency.ToUpperInvariant();
                token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
                if (!upi) order.CfToken = token;
                else { if (order.UpiToken != null) upiTokens.Remove(order.UpiToken); upiTokens[order.UpiToken = token] = order; }
            }
            return null;
        }

        Merchant Caller(HttpContext ctx) =>
            merchants.TryGetValue(ctx.Request.Headers["x-client-id"].ToString(), out var m) && m.Secret == ctx.Request.Headers["x-client-secret"].ToString() ? m : null;

        static string Mode(string modes) => (modes.Split(',')[0].Trim().ToLowerInvariant()) switch
        {
            "dc" => "DEBIT_CARD", "nb" => "NET_BANKING", "wallet" => "WALLET", "paypal" => "PAYPAL", "upi" => "UPI", _ => "CREDIT_CARD",
        };

        static bool TryAmount(string s, out decimal a) => decimal.TryParse(s, NumberStyles.Number, Inv, out a) && a > 0;

        static JsonNode Get(JsonNode n, string key) => n is JsonObject o && o.TryGetPropertyValue(key, out var v) ? v : null;

        static string Str(JsonNode n, string key) =>
            Get(n, key) is JsonValue v ? (v.TryGetValue(out string s) ? s.Trim() : v.ToJsonString()) : null;

        static async Task<JsonObject> ReadJson(HttpContext ctx)
        {
            try
            {
                var o = JsonNode.Parse(await new StreamReader(ctx.Request.Body).ReadToEndAsync()) as JsonObject;
                _ = o?.Count; // duplicate keys surface here
                return o;
            }
            catch (Exception e) when (e is JsonException || e is ArgumentException) { return null; }
        }

        static Task Error(HttpContext ctx, int status, string message) =>
            Send(ctx, status, new JsonObject { ["status"] = "ERROR", ["message"] = message });

        static Task Send(HttpContext ctx, int status, JsonNode body)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            return ctx.Response.WriteAsync(body.ToJsonString(Plain));
        }

        static Dictionary<string, Merchant> LoadMerchants(string file)
        {
            var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            var list = JsonNode.Parse(File.ReadAllText(file), null, options) as JsonArray
                       ?? throw new InvalidDataException(file + ": expected a JSON array of merchants");
            return list.Select(n => new Merchant { AppId = Str(n, "appId"), Secret = Str(n, "secret"), Name = Str(n, "name") ?? "Merchant", UpiId = Str(n, "upiId") ?? "merchant@upi.example" })
                       .Where(m => !string.IsNullOrEmpty(m.AppId) && !string.IsNullOrEmpty(m.Secret))
                       .ToDictionary(m => m.AppId);
        }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            string url = "http://127.0.0.1:5090", merchants = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--url" && i + 1 < args.Length) url = args[++i];
                else if (args[i] == "--merchants" && i + 1 < args.Length) merchants = args[++i];
                else { Console.Error.WriteLine("usage: PaymentGateway [--url http://127.0.0.1:5090] [--merchants merchants.json]"); return 2; }
            }
            var server = PaymentGatewayServer.Start(url, merchants);
            Console.WriteLine(server.Url);
            server.WaitForStopSignal();
            server.Stop();
            return 0;
        }
    }
}
