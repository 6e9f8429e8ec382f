/*
 * Acts as the process-wide receiver of AxProtector messages, created lazily on first access and
 * remembering the synchronization context current at that moment. Errors are translated into
 * localized text and shown at once in a modal ActivationDialog on that context. Warnings are
 * instead queued in BootstrapWarnings under SyncRoot, to be read once startup has finished. The
 * returned DialogResult tells the caller whether the application may start. Setting
 * IsApplicationStarted to true suppresses further error dialogs and makes error handling return
 * OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Renletec.Activator.Resources;
using Renletec.Cml;

namespace Renletec.Activator
{
    public class BootstrapActivator
    {
        #region --Singleton Stuff--

        /// <summary>
        /// Captured once in the constructor, so the thread that first reads Current decides where
        /// dialogs appear; if it is null, dialogs open on the calling thread.
        /// </summary>
        private readonly SynchronizationContext m_syncCtx;
        /// <summary>
        /// Modified only inside lock (SyncRoot) by HandleAxProtectorWarning.
        /// </summary>
        private readonly List<KeyValuePair<BootstrapWarningType, object>> m_bootstrapWarnings = new List<KeyValuePair<BootstrapWarningType, object>>();

        private static BootstrapActivator               m_instance     = null;
        private static object                           m_instanceLock = new object();
        private readonly object                         m_syncRoot     = new object();


        /// <summary>
        /// With no access modifier this constructor is private, so Current is the only way to
        /// create the instance.
        /// </summary>
        BootstrapActivator()
        {
            m_syncCtx = SynchronizationContext.Current;
            IsApplicationStarted = false;
        }


        /// <summary>
        /// Get the singleton instance.
        /// </summary>
        public static BootstrapActivator Current
        {
            get
            {
                // The lock guarantees that a single instance is created, even when the first
                // accesses come from several threads.
                lock (m_instanceLock)
                {
                    if (m_instance == null)
                        m_instance = new BootstrapActivator();
                    return m_instance;
                }
            }
        }


        public static bool HasWarnings 
        {
            get
            {             
                lock (m_instanceLock)
                {
                    // Reading this never creates the instance; it reports false until Current has
                    // been used.
                    return m_instance != null ? m_instance.BootstrapWarnings.Count != 0 : false;
                }
            }
        }

        #endregion


        /// <summary>
        /// Warnings acquired while initializing and showing the splash screen.
        /// </summary>
        public ICollection<KeyValuePair<BootstrapWarningType, object>> BootstrapWarnings
        {
            // Returns the live list rather than a copy, so callers that enumerate it while
            // warnings may still arrive should hold SyncRoot.
            get { return m_bootstrapWarnings; }
        }


        public object SyncRoot
        {
            get { return m_syncRoot; }
        }


        /// <summary>
        /// True, if the bootstrap process has completed
        /// </summary>
        public bool IsApplicationStarted { get; set; }


        #region --Public--

        /// <summary>
        /// Handle a single error or warning from AxProtector.        
        /// </summary>
        /// <param name="axError" />
        /// <param name="axParams" />
        /// <returns>
        /// DialogResult.Cancel - Terminate the application
        /// DialogResult.OK     - Startup the application
        /// </returns>        
        public DialogResult HandleAxProtectorMessage(int axError, Dictionary<string, object> axParams)
        {
            DialogResult res;
            // IsError is the complement of IsWarning, so each code takes exactly one of the two
            // paths.
            if (AxProtectorHelper.IsError(axError))
            {
                res = HandleAxProtectorError(axError, axParams);
            }
            else
            {
                res = HandleAxProtectorWarning(axError, axParams);
            }
            return res;
        }

        #endregion


        #region --Private--

        /// <summary>
        /// Handle an error message from AxProtector.
        /// </summary>
        /// <param name="axError" />
        /// <param name="axParams" />
        /// <returns />
        private DialogResult HandleAxProtectorError(int axError, Dictionary<string, object> axParams)
        {
            UserMessage.Trace.TraceInformation("Handling error {0}", axError);

            //防止启动界面显示后启动程序发生错误时的反复提示
            if (IsApplicationStarted)
                return DialogResult.OK;

            // A version error is reported from the installed version, protection system and
            // required version alone, without looking at any license entry.
            if (axError == AxProtectorHelper.E_AX_VERSION_TOO_OLD)
            {
                // 文件版本太低
                string message = string.Format(Strings.FMT_ERROR_VERSION_TOO_OLD, axParams.GetInstalledVersion(), axParams.GetProtectionSystem(), axParams.GetRequiredVersion());
                ShowActivationDialog(message);
            }
            else
            {
                // Only licenses carrying RENLETEC_FIRM_CODE are considered, and the first one for
                // RENLETEC_MAIN_PIO or RALMELOR_PIO is chosen; if none matches, the error is
                // ignored and startup continues with OK.
                var license = GetReportingLicense(FilterLicense(axParams.GetLicenseList()));
                if (license == null)
                    return DialogResult.OK;

                string message;
                switch (axError)
                {
                    case AxProtectorHelper.E_AX_NOLICENSE:
                        // For a missing license, the chosen license's own ErrorCode selects the
                        // text, e.g. 35 and 37 both map to ID_ERROR_EXPIRED, and any unlisted code
                        // maps to the generic message.
                        switch (license.ErrorCode)
                        {
                            case 200:
                                message = Strings.ID_ERROR_NO_KEY;
                                break;
                            case 35:
                            case 37:
                                message = Strings.ID_ERROR_EXPIRED;
                                break;
                            case 212:
                                message = Strings.ID_ERROR_USAGE_LIMIT;
                                break;
                            default:
                                message = Strings.ID_ERROR_LICENSE_GENERIC;
                                break;
                        }
                        break;
                    case AxProtectorHelper.E_AX_CERTIFIEDTIME:
                        message = Strings.ID_ERROR_CERT_TIME;
                        break;
                    case AxProtectorHelper.E_AX_TIMEDIFFERENCE:
                        message = Strings.ID_ERROR_SYSTEM_TIME;
                        break;
                    case AxProtectorHelper.E_AX_GENERAL_ERROR:
                    case AxProtectorHelper.E_AX_RUNTUMECHECK:
                        message = string.Format(Strings.FMT_ERROR_GENERAL, axParams.GetProtectionSystem());
                        break;
                    default:
                        // Codes without a specific message get the numeric axError inserted into
                        // the unknown-error text.
                        message = string.Format(Strings.ID_ERROR_UNKNOWN, axError);
                        break;
                }
                // The call blocks until the dialog is closed; afterwards, for example,
                // E_AX_CERTIFIEDTIME still returns OK, while E_AX_NOLICENSE returns Cancel.
                ShowActivationDialog(message);
            }

            // 如果应用程序未开始启动，根据错误类型确定返回值；如果应用程序已经启动，返回 OK。
            return IsApplicationStarted ? DialogResult.OK : AxProtectorHelper.GetDefaultResult(axError);
        }


        /// <summary>
        /// Handle a warning message from AxProtector.
        /// Warnings are not shown until the application has started and are queued instead.
        /// </summary>
        /// <param name="axError" />
        /// <param name="axParams" />
        /// <returns />
        private DialogResult HandleAxProtectorWarning(int axError, Dictionary<string, object> axParams)
        {
            UserMessage.Trace.TraceInformation("Handling warning {0}", axError);

            // The value is boxed with its warning type so later readers can cast it back, e.g. a
            // DateTime for ExpirationTime or an int for UnitCounter.
            lock (SyncRoot)
            {
                if (axError == AxProtectorHelper.S_AX_EXPIRATION_WARNING)
                {
                   m_bootstrapWarnings.Add(new KeyValuePair<BootstrapWarningType, object>(BootstrapWarningType.ExpirationTime, axParams.GetExpirationTime()));
                }
                else if (axError == AxProtectorHelper.S_AX_COUNTER_WARNING)
                {
                  m_bootstrapWarnings.Add(new KeyValuePair<BootstrapWarningType, object>(BootstrapWarningType.UnitCounter, axParams.GetUnitCounter()));
                }
                else if (axError == AxProtectorHelper.S_AX_CERTIFIEDTIME_WARNING)
                {
                   m_bootstrapWarnings.Add(new KeyValuePair<BootstrapWarningType, object>(BootstrapWarningType.CertifiedTime, axParams.GetCertifiedTime()));
                }
            }

            // Only warning codes reach this method, and GetDefaultResult returns OK for every
            // warning, so warnings never stop startup; S_AX_USAGEPERIOD_WARNING returns OK without
            // adding an entry.
            return AxProtectorHelper.GetDefaultResult(axError);
        }


        private void ShowActivationDialog(string message)
        {
            if (m_syncCtx != null)
            {
                // Send runs the delegate synchronously on the captured context, so the calling
                // thread waits until the modal dialog is closed.
                m_syncCtx.Send(_ =>
                    {
                        var dialog = new ActivationDialog (message);
                        dialog.ShowDialog();
                    }, null);
            }
            else
            {
            var dialog = new ActivationDialog(message);
            dialog.ShowDialog();
            }
        }


        private static AxLicense GetReportingLicense(IEnumerable<AxLicense> list)
        {
            // Returns null when no entry qualifies, which HandleAxProtectorError treats as nothing
            // to report.
            return list.Where(lic => IsReportingLicense(lic)).FirstOrDefault();
        }


        private static IEnumerable<AxLicense> FilterLicense(IEnumerable<AxLicense> list)
        {
            return list.Where(lic => lic.FirmCode == LicenseConstants.RENLETEC_FIRM_CODE);
        }


        private static bool IsReportingLicense(AxLicense lic)
        {
            // Re-checks the firm code as well, so the result does not depend on FilterLicense
            // having run first.
            return LicenseConstants.RENLETEC_FIRM_CODE == lic.FirmCode
                && (LicenseConstants.RENLETEC_MAIN_PIO   == lic.ProductCode ||
                    LicenseConstants.RALMELOR_PIO     == lic.ProductCode);
        }
        #endregion
    }
}
