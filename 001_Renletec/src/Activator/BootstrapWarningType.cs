/*
 * Lists the kinds of startup warning; BootstrapActivator queues only UnitCounter, ExpirationTime
 * and CertifiedTime.
 */
using System;

namespace Renletec.Activator
{
    public enum BootstrapWarningType 
    {
        UnitCounter,
        ExpirationTime,
        CertifiedTime,
        UsagePeriod,
        ProtectionError
    }
}
