/*
 * Wraps a native license-information COM interface and turns its raw results into managed values.
 * Each property fetches the interface through GetComInterface and calls it on every read, with
 * nothing cached. Optional values depend on the supported-options bit mask and come back as null
 * when the license lacks them.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


namespace Rig.Interop.Core
{
    public sealed class LicenseInformation : ComObject
    {
        public LicenseInformation()
        {
        }


        public uint DongleNumber
        {
            get
            {
                return GetComInterface<ILicenseInformation>().getDongleNumber();
            }
        }


        /// <summary>
        /// Optionally returns the number of units left in use.
        /// </summary>
        public int? UnitCount
        {
            get
            {
                var comIface = GetComInterface<ILicenseInformation>();
                // Bit 0x1 of the option mask says whether a unit counter exists; when it is clear,
                // the counter is not read at all.
                if ((comIface.getSupportedOptions() & LicenseOptions.kLicenseUnitCount) != 0)
                {
                    return comIface.getUnitCounter();
                }
                return null;
            }
        }


        public uint Features
        {
            get
            {
                return GetComInterface<ILicenseInformation>().getFeatures();
            }
        }


        public string Name
        {
            get
            {
                var strPtr = GetComInterface<ILicenseInformation>().getName();
                // The native pointer is read as a null-terminated UTF-16 string, and a zero
                // pointer gives null.
                return Marshal.PtrToStringUni(strPtr);
            }
        }


        public DateTime? ExpirationDate
        {
            get
            {
                var comIface = GetComInterface<ILicenseInformation>();
                // Bit 0x2 gates the expiration date, the same way bit 0x1 gates the unit counter.
                if ((comIface.getSupportedOptions() & LicenseOptions.kLicenseExpirationDate) != 0)
                {
                    // Only the year through second fields are copied, so any finer part of the
                    // native time is dropped, and the result is marked as local time.
                    var time = comIface.getExpirationDateTime();
                    return new DateTime(
                        time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second,
                        DateTimeKind.Local);
                }
                return null;
            }
        }


        public bool IsLAN
        {
            get
            {
                return GetComInterface<ILicenseInformation>().isLAN();
            }
        }


        /// <summary>
        /// Decrements the number of units left in use if the given license has them.
        /// </summary>
        /// <param name="delta">The number of units by which to decrement the counter.</param>
        public void DecrementUnitCounter(uint delta)
        {
            GetComInterface<ILicenseInformation>().decrementUnitCounter(delta);
        }


        /// <summary>
        /// Methods marked PreserveSig return their native value directly instead of an HRESULT.
        /// decrementUnitCounter lacks that mark, so a failing HRESULT from it surfaces as an
        /// exception.
        /// </summary>
        [Guid("1e6a7e53-749d-4d2f-8ad5-318bcbe2810f")]
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface ILicenseInformation
        {
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]
            uint getDongleNumber();


            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.I4)]
            int getUnitCounter();


            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]
            uint getFeatures();


            [MethodImpl(MethodImplOptions.PreserveSig)]
            System.IntPtr getName();


            [MethodImpl(MethodImplOptions.PreserveSig)]
            SystemTime getExpirationDateTime();


            /// <summary>
            /// I1 marshals the result as a one-byte boolean.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.I1)]
            bool isLAN();


            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.U4)]
            LicenseOptions getSupportedOptions();


            void decrementUnitCounter(uint delta);
        }


        /// <summary>
        /// Bit flags returned by getSupportedOptions; both may be set at once, which gives 0x3.
        /// </summary>
        [Flags]
        private enum LicenseOptions : uint
        {
            kLicenseUnitCount = 0x00000001,
            kLicenseExpirationDate = 0x00000002
        };
    }
}
