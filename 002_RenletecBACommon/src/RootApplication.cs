/*
 * A Burn bootstrapper application base that runs a WPF user interface on the engine's thread. Run
 * first checks a global single-instance guard, then loads BootstrapperApplicationData.xml from
 * beside the assembly. It then checks that file's WixBalCondition entries and AVX2 support, builds
 * the view model and, for full or passive display, the window, before pumping the dispatcher. The
 * loaded XML document and its namespace manager are shared state that the package lookup helpers
 * query later; while they are null, those helpers fall back to defaults. Status carries the exit
 * code handed to Engine.Quit.
 */
using Renletec.BA.Common.Interactivity;
using Renletec.BA.Common.Resources;
using Renletec.BA.Common.ViewModels;
using Renletec.Common.Utility;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Xml;

namespace Renletec.BA.Common
{
    public abstract class RootApplication : BootstrapperApplication
    {
        protected RootApplication()
        {
            // Stays zero unless a startup check fails or other code sets it, and its value at that
            // point is passed to Engine.Quit on every exit path of Run.
            Status = 0;
        }

        /// <summary>
        /// Set in Run to the thread that runs the message loop, so other code can marshal UI work
        /// onto it.
        /// </summary>
        public static Dispatcher Dispatcher
        {
            get;
            private set;
        }

        protected abstract RootViewModel CreateRootViewModel();

        protected abstract Window CreateMainWindow(RootViewModel viewModel);

        protected abstract string GetSingleInstanceID();

        #region WPF View

        public Window View
        {
            get;
            private set;
        }

        #endregion //WPF View

        #region Additional Data

        public int Status { get; set; }

        public string BundleName
        {
            get
            {
                // Read from the engine on each access rather than cached.
                return Engine.StringVariables["WixBundleName"];
            }
        }

        public Version BundleVersion
        {
            get
            {
                return Engine.VersionVariables["WixBundleVersion"];
            }
        }

        public string InstallerCaption
        {
            get;
            private set;
        }

        public string BalFolder
        {
            get;
            private set;
        }

        public string InformationalVersion
        {
            get;
            private set;
        }

        #endregion //Additional Data

        #region Startup

        protected override void Run()
        {
            Engine.Log(LogLevel.Verbose, "Running FIFBA.");
            // This must happen before anything touches the dispatcher, and the synchronization
            // context makes async continuations resume on this thread.
            Dispatcher = Dispatcher.CurrentDispatcher;
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Dispatcher));

            using (var singleGlobalInstance = new SingleGlobalInstance(1000 /* ms timeout */, false /* mutex mustn't be local to session */, GetSingleInstanceID()))
            {
                // A second launch exits only when its Relation is None, and any other relation
                // carries on even while another instance holds the guard.
                if (!singleGlobalInstance.IsSingleInstance && Command.Relation == RelationType.None)
                {
                    Engine.Log(LogLevel.Verbose, "Renletec BA: Another instance is running.");
                    Engine.Quit(Status);
                    return;
                }

                // Must come before EvaluateStartupConditions, which reports a failure when this
                // load left the document null.
                LoadBootstrapXml();

                if (!EvaluateStartupConditions())
                {
                    Engine.Quit(Status);
                    return;
                }

                var specialBuild = Engine.StringVariables["SpecialBuild"];
                if (!string.IsNullOrEmpty(specialBuild))
                {
                    InformationalVersion = string.Format("{0} {1}", BundleVersion.ToString(2), specialBuild);
                }
                else
                {
                    InformationalVersion = BundleVersion.ToString(2);
                }

                InstallerCaption = string.Format("{0} Setup", BundleName);

                var viewModel = CreateRootViewModel();
                // The view model is refreshed before any window exists, so the window starts from
                // populated state; in other display modes no window is made but the loop still
                // runs.
                viewModel.Refresh();

                if (Command.Display == Display.Full
                    || Command.Display == Display.Passive)
                {
                    Engine.Log(LogLevel.Verbose, "Renletec BA: Creating a UI.");
                    View = CreateMainWindow(viewModel);
                    View.Show();
                }

                // Blocks until the dispatcher is shut down, and because it sits inside the using
                // block the instance guard stays held for the whole session.
                Dispatcher.Run();
            }

            // Reached only after the guard has been released; the early failure paths call Quit
            // themselves and return.
            Engine.Quit(Status);
        }

        protected override void OnResolveSource(ResolveSourceEventArgs args)
        {
            // Switches to downloading only when the local file is missing and a download source is
            // given; otherwise the engine's default result stands.
            if (!File.Exists(args.LocalSource)
                && !string.IsNullOrEmpty(args.DownloadSource))
            {
                args.Result = Result.Download;
            }
        }

        private void LoadBootstrapXml()
        {
            // The data file is looked for in the folder of the assembly that contains this code.
            BalFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            var filename = Path.Combine(BalFolder, "BootstrapperApplicationData.xml");
            try
            {
                m_baData = new XmlDocument();
                m_baData.Load(filename);
                // The root's default namespace is bound to the prefix ba because XPath 1.0 cannot
                // match namespaced elements without a prefix, and every query below uses ba:.
                var ns = m_baData.DocumentElement.Attributes.GetNamedItem("xmlns");

                var nsValue = ns != null ? ns.Value : string.Empty;
                m_nsManager = new XmlNamespaceManager(m_baData.NameTable);
                m_nsManager.AddNamespace("ba", nsValue);

                // The path is published to the engine as BALData only when loading succeeded.
                Engine.StringVariables["BALData"] = filename;
            }
            catch (Exception)
            {
                // Any load or parse error leaves both fields null, which EvaluateStartupConditions
                // turns into the corrupt-configuration message.
                m_baData = null;
                m_nsManager = null;
            }
        }

        private bool EvaluateStartupConditions()
        {
            if (m_baData == null)
            {
                MessageBox.Show("The configuration data for this product is corrupt.", BundleName, MessageBoxButton.OK, MessageBoxImage.Error);
                Status = 1610;
                return false;
            }

            const string ConditionExpression = "ba:WixBalCondition";

            try
            {
                // Conditions are checked in document order and the first false one stops startup
                // with its own message, while blank conditions are skipped. A node without a
                // Condition or Message attribute throws and is reported as corrupt configuration.
                foreach (XmlNode node in m_baData.DocumentElement.SelectNodes(ConditionExpression, m_nsManager))
                {
                    var condition = node.Attributes["Condition"].Value;
                    if (!string.IsNullOrWhiteSpace(condition) && !Engine.EvaluateCondition(condition))
                    {
                        var message = node.Attributes["Message"].Value;

                        Status = 1633;
                        MessageBox.Show(message, BundleName, MessageBoxButton.OK, MessageBoxImage.Error);

                        return false;
                    }
                }

                // Checked only after every XML condition has passed.
                if (!SafeNativeMethods.IsAVX2Supported())
                {
                    Status = 1633;
                    MessageBox.Show(
                        string.Format(Messages.ID_E_AVX2, BundleName),
                        BundleName, MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("The configuration data for this product is corrupt.", BundleName, MessageBoxButton.OK, MessageBoxImage.Error);
                Status = 1610;

                return false;
            }

            return true;
        }

        #endregion //Startup

        #region Properties

        public string GetPackageDisplayName(string burnPackageId)
        {
            if (string.IsNullOrEmpty(burnPackageId) || m_baData == null)
            {
                return burnPackageId;
            }

            // For id Core this selects ba:WixPackageProperties[@Package="Core"]/@DisplayName, the
            // attribute node itself, so its Value is the name; with no match the id comes back
            // unchanged.
            string xPathDisplayName = string.Format("ba:WixPackageProperties[@Package=\"{0}\"]/@DisplayName", burnPackageId);
            XmlNode displayNameNode = m_baData.DocumentElement.SelectSingleNode(xPathDisplayName, m_nsManager);

            if (displayNameNode == null)
            {
                return burnPackageId;
            }

            return displayNameNode.Value;
        }

        public Version GetPackageBundleVersion(string burnPackageId)
        {
            if (string.IsNullOrEmpty(burnPackageId) || m_baData == null)
            {
                return BundleVersion;
            }

            string xPathVersion = string.Format("ba:WixPackageProperties[@Package=\"{0}\"]/@Version", burnPackageId);
            XmlNode versionNode = m_baData.DocumentElement.SelectSingleNode(xPathVersion, m_nsManager);
            Version version;
            // A missing attribute and an unparsable one such as "abc" both fall back to the bundle
            // version, while "2.0.1" is returned as parsed.
            if (versionNode == null || !Version.TryParse(versionNode.Value, out version))
            {
                return BundleVersion;
            }

            return version;
        }

        public string GetPackagePath(string burnPackageId)
        {
            if (string.IsNullOrEmpty(burnPackageId) || m_baData == null)
            {
                return null;
            }

            // The payload's Name is joined to the bundle's original source folder, and the result
            // is null when the id, the data or the entry is missing.
            string xPathSourcePath = string.Format("ba:WixPayloadProperties[@Package=\"{0}\"]/@Name", burnPackageId);
            XmlNode sourcePathNode = m_baData.DocumentElement.SelectSingleNode(xPathSourcePath, m_nsManager);

            if (sourcePathNode == null)
            {
                return null;
            }

            return System.IO.Path.Combine(Engine.StringVariables["WixBundleOriginalSourceFolder"], sourcePathNode.Value);
        }

        public bool HasPayload(string payloadName)
        {
            if (m_baData == null
                || string.IsNullOrEmpty(payloadName))
            {
                return false;
            }

            XmlNodeList payloadNames = m_baData.DocumentElement.SelectNodes("ba:WixPayloadProperties/@Name", m_nsManager);
            if (payloadNames == null)
            {
                return false;
            }

            foreach (var nameNode in payloadNames)
            {
                // This is a case-insensitive suffix match, so "setup.msi" matches a Name of
                // "x64\Setup.MSI" and also "mysetup.msi".
                if (((XmlNode)nameNode).Value.EndsWith(payloadName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        public void LaunchUrl(string uri)
        {
            this.BeginWaitingCursor();
            try
            {
                // Shell execution with the open verb lets the system choose the handler for the
                // URL or file, and disposing only releases this Process object.
                using (Process p = new Process())
                {
                    p.StartInfo.FileName = uri;
                    p.StartInfo.UseShellExecute = true;
                    p.StartInfo.Verb = "open";
                    p.Start();
                }
            }
            catch (Exception)
            {
            }
            // Launch failures are swallowed, so the cursor is restored and the caller sees no
            // error.
            this.EndWaitingCursor();
        }

        #endregion //Properties

        #region Privates

        /// <summary>
        /// Null until LoadBootstrapXml succeeds, and each lookup helper checks it before querying.
        /// </summary>
        private XmlDocument m_baData;

        /// <summary>
        /// Supplies the ba prefix, and is set and cleared together with m_baData.
        /// </summary>
        private XmlNamespaceManager m_nsManager;

        #endregion //Privates
    }
}
