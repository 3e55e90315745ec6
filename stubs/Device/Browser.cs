// Stand-in for the phone's web view engine: a web view's address is "loaded" (fetched when its
// host is one the DEVICE_HOSTS setting maps to this machine), and an HTML form that submits
// itself is posted as a browser would; each redirect is offered to WebView.Navigating, and the
// final one is followed or left to the app.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using PhoneStandIn;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace DeviceStandIn
{
    public class Browser
    {
        class State { public WebViewSource Source; public string Shows; }

        readonly ConditionalWeakTable<WebView, State> states = new ConditionalWeakTable<WebView, State>();
        readonly Dictionary<string, string> hosts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// The handler follows no redirects, and only a Location answering a form post is offered
        /// to Navigating and loaded. A redirect answering a plain load is reported as a failed
        /// navigation. A real web view follows both kinds.
        /// </summary>
        readonly HttpClient http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        readonly Phone phone;

        public Browser(Phone phone, string deviceHosts)
        {
            this.phone = phone;
            foreach (var pair in (deviceHosts ?? "").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var at = pair.IndexOf('=');
                if (at > 0) hosts[pair.Substring(0, at)] = pair.Substring(at + 1).TrimEnd('/');
            }
            PhonePlatform.Renderer += Render;
        }

        public void Detach() => PhonePlatform.Renderer -= Render;

        public string Describe(WebView web) => states.TryGetValue(web, out var state) ? state.Shows : "(blank)";

        /// <summary>The address on this machine that a web address reaches, or null.</summary>
        string Reach(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != "http" && uri.Scheme != "https")) return null;
            if (hosts.TryGetValue(uri.Host, out var local)) return local + uri.PathAndQuery;
            return uri.IsLoopback ? url : null;
        }

        void Render(Element element)
        {
            if (!(element is WebView web) || web.Source == null) return;
            var state = states.GetOrCreateValue(web);
            if (ReferenceEquals(state.Source, web.Source)) return;
            state.Source = web.Source;
            switch (web.Source)
            {
                case UrlWebViewSource url:
                    state.Shows = url.Url;
                    if (Navigate(web, url.Url)) Load(web, state, url.Url);
                    break;
                case HtmlWebViewSource html:
                    // No script runs, unlike in a real web view. A page posts its form only when
                    // the HTML holds a form with single-quoted name, action and method='post'
                    // attributes in that order, plus a literal document.<name>.submit() call. Any
                    // other HTML just shows its text.
                    var form = Regex.Match(html.Html ?? "", "<form[^>]*name='([^']*)'[^>]*action='([^']*)'[^>]*method='post'[^>]*>(.*?)</form>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    var submits = form.Success && Regex.IsMatch(html.Html, "document\\." + Regex.Escape(form.Groups[1].Value) + "\\.submit\\(\\)");
                    if (!submits) { state.Shows = Text(html.Html); break; }
                    var fields = Regex.Matches(form.Groups[3].Value, "<input[^>]*name='([^']*)'[^>]*value='([^']*)'", RegexOptions.IgnoreCase)
                        .Select(m => new KeyValuePair<string, string>(WebUtility.HtmlDecode(m.Groups[1].Value), WebUtility.HtmlDecode(m.Groups[2].Value))).ToList();
                    Post(web, state, WebUtility.HtmlDecode(form.Groups[2].Value), fields);
                    break;
            }
        }

        /// <summary>Offers an address to the app's Navigating handler; false when the app cancels.</summary>
        bool Navigate(WebView web, string url)
        {
            var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, url);
            web.SendNavigating(args);
            return !args.Cancel;
        }

        void Load(WebView web, State state, string url)
        {
            var local = Reach(url);
            if (local == null)
            {
                state.Shows = url + " (not reachable from this phone)";
                web.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, url, WebNavigationResult.Failure));
                return;
            }
            _ = phone.Looper.Working(() => Task.Run(async () =>
            {
                var response = await http.GetAsync(local);
                var body = await response.Content.ReadAsStringAsync();
                phone.Looper.Post(() =>
                {
                    state.Shows = url + " — " + Text(body);
                    web.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, url,
                        response.IsSuccessStatusCode ? WebNavigationResult.Success : WebNavigationResult.Failure));
                });
            }));
        }

        void Post(WebView web, State state, string action, List<KeyValuePair<string, string>> fields)
        {
            var local = Reach(action);
            state.Shows = "form posted to " + action;
            if (local == null) { state.Shows = "form to " + action + " (not reachable from this phone)"; return; }
            _ = phone.Looper.Working(() => Task.Run(async () =>
            {
                var response = await http.PostAsync(local, new FormUrlEncodedContent(fields));
                var location = response.Headers.Location?.OriginalString;
                var body = await response.Content.ReadAsStringAsync();
                phone.Looper.Post(() =>
                {
                    if (location == null) { state.Shows = action + " — " + Text(body); return; }
                    state.Shows = location;
                    if (Navigate(web, location)) Load(web, state, location);
                });
            }));
        }

        static string Text(string html)
        {
            var text = Regex.Replace(html ?? "", "<(script|style)[^>]*>.*?</\\1>|<[^>]+>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            return Regex.Replace(WebUtility.HtmlDecode(text), "\\s+", " ").Trim();
        }
    }
}
