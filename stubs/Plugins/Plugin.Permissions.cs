// Stand-in for Plugin.Permissions: runtime permissions, answered from the phone's grants and,
// when a request is made, from the phone's own permission dialog.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PhoneStandIn;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }

    public sealed class PermissionsImplementation
    {
        // The Android permission the phone's dialog asks for.
        static string Name(Permission permission) => permission == Permission.Location
            ? "android.permission.ACCESS_FINE_LOCATION"
            : throw new ArgumentOutOfRangeException(nameof(permission));

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
            Task.FromResult(Phone.Current.IsGranted(Name(permission)) ? PermissionStatus.Granted : PermissionStatus.Denied);

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) =>
            Task.FromResult(Phone.Current.WasRefused(Name(permission)));

        public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
            {
                if (results.ContainsKey(permission)) continue;
                // Resolves at once when already granted; otherwise the person answers the dialog.
                var allowed = await Phone.Current.AskPermission(Name(permission)).ConfigureAwait(false);
                results[permission] = allowed ? PermissionStatus.Granted : PermissionStatus.Denied;
            }
            return results;
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Location }

    public enum PermissionStatus { Denied, Granted, Unknown }
}
