// Stand-in for Plugin.Share: the phone's share sheet. What is shared is recorded among the
// things the phone was asked to open.
using System.Threading.Tasks;
using PhoneStandIn;
using Plugin.Share.Abstractions;

namespace Plugin.Share
{
    public static class CrossShare
    {
        public static ShareImplementation Current { get; } = new ShareImplementation();
    }

    public sealed class ShareImplementation
    {
        public Task<bool> Share(ShareMessage message)
        {
            var opened = Phone.Current.Opened;
            lock (opened) opened.Add(("share: " + message.Text + " " + message.Url).Trim());
            return Task.FromResult(true);
        }
    }
}

namespace Plugin.Share.Abstractions
{
    public sealed class ShareMessage
    {
        public string Text { get; set; }
        public string Url { get; set; }
    }
}
