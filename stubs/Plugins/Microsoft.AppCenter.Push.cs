// Stand-in for Microsoft.AppCenter.Push: the push service type handed to AppCenter.Start.
namespace Microsoft.AppCenter.Push
{
    public sealed class Push
    {
        Push() { }
    }
}
