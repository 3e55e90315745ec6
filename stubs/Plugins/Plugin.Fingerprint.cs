// Stand-in for Plugin.Fingerprint: the phone's fingerprint sensor (present and enrolled); an
// authentication waits for the person to touch the sensor.
using System.Threading.Tasks;
using PhoneStandIn;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static FingerprintImplementation Current { get; } = new FingerprintImplementation();
    }

    public sealed class FingerprintImplementation
    {
        // The phone's sensor is built in and has a finger enrolled.
        public Task<FingerprintAvailability> GetAvailabilityAsync() => Task.FromResult(FingerprintAvailability.Available);

        public async Task<FingerprintAuthenticationResult> AuthenticateAsync(string reason)
        {
            var ok = await Phone.Current.WaitForFinger(reason).ConfigureAwait(false);
            return new FingerprintAuthenticationResult(ok);
        }
    }
}

namespace Plugin.Fingerprint.Abstractions
{
    public enum FingerprintAvailability { Available, NoSensor, NoFingerprint, Denied, Unknown }

    public sealed class FingerprintAuthenticationResult
    {
        internal FingerprintAuthenticationResult(bool authenticated) { Authenticated = authenticated; }
        public bool Authenticated { get; }
    }
}
