/*
 * Holds a remote control URI paired with a target device URI as a value whose equality and hash
 * ignore letter case, so two registrations differing only in case count as one key.
 */
using System;

namespace Renletec.Module.RemoteControl.Services
{
    public class RemoteRegistration : IEquatable<RemoteRegistration>
    {
        public RemoteRegistration(string remoteControlUri, string targetDeviceUri)
        {
            // An empty string is refused just like null, and both cases throw
            // ArgumentNullException.
            if (string.IsNullOrEmpty(remoteControlUri))
            {
                throw new ArgumentNullException("Remote control URI");
            }
            if (string.IsNullOrEmpty(targetDeviceUri))
            {
                throw new ArgumentNullException("Target device URI");
            }
            RemoteControlUri = remoteControlUri;
            TargetDeviceUri = targetDeviceUri;
        }

        public string RemoteControlUri { get; set; }
        public string TargetDeviceUri { get; set; }

        public override string ToString()
        {
            // The escaped backslash yields one backslash, so URIs "a" and "b" print as RC:a\T:b.
            return string.Format("RC:{0}\\T:{1}", RemoteControlUri, TargetDeviceUri);
        }

        public override int GetHashCode()
        {
            // The XOR of case-insensitive hashes keeps this consistent with Equals; swapping the
            // two URIs gives the same hash, although Equals tells such pairs apart.
            int hashCode = 0;
            if (!string.IsNullOrEmpty(RemoteControlUri))
            {
                hashCode ^= StringComparer.OrdinalIgnoreCase.GetHashCode(RemoteControlUri);
            }
            if (!string.IsNullOrEmpty(TargetDeviceUri))
            {
                hashCode ^= StringComparer.OrdinalIgnoreCase.GetHashCode(TargetDeviceUri);
            }
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            // A non-RemoteRegistration argument becomes null through the cast and so compares
            // unequal.
            return this.Equals(obj as RemoteRegistration);
        }

        public bool Equals(RemoteRegistration other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (other == null)
            {
                return false;
            }
            return string.Equals(RemoteControlUri, other.RemoteControlUri, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(TargetDeviceUri, other.TargetDeviceUri, StringComparison.OrdinalIgnoreCase);
        }
    }
}
