/*
 * Base for file-import dialogs driven by a COM host. runUI lets the user pick one or several
 * files, passes each path to the host's IFileImportDevice on a background task, then signals the
 * end of the measurement. Subclasses supply the start folder through GetDataFolder and may set
 * DialogCaption. UI work such as popups, the waiting cursor and the closing finishMeasurement call
 * is posted to the application dispatcher.
 */
using Renletec.Common.Prism.Services;
using Rig.GeoExchange.Com;
using Rig.GeoExchange.Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;

namespace Rig.GeoExchange
{
    public abstract class FileImportDeviceUI : IFileImportDeviceUI
    {
        private readonly bool m_allowMultiselect;
        private readonly Tuple<string, string>[] m_filters;

        protected FileImportDeviceUI(bool allowMultiselect, string fileFilterName, string fileFilterExtension, IInteractivityService interactivityService) :
            this(allowMultiselect, interactivityService, new Tuple<string, string>(fileFilterName, fileFilterExtension))
        {

        }

        /// <summary>
        /// Throws when interactivityService is null; the filters array is kept as given and reused
        /// for every dialog.
        /// </summary>
        protected FileImportDeviceUI(bool allowMultiselect, IInteractivityService interactivityService, params Tuple<string, string>[] filters)
        {
            if (null == interactivityService)
                throw new ArgumentNullException("InteractivityService");

            m_filters = filters;
            m_allowMultiselect = allowMultiselect;
            InteractivityService = interactivityService;
        }

        protected string DialogCaption { get; set; }

        protected abstract string GetDataFolder();

        public IInteractivityService InteractivityService { get; private set; }

        public virtual void runUI([In, MarshalAs(UnmanagedType.IUnknown)] object host)
        {
            // A host without IFileImportDevice is ignored silently: no dialog opens and
            // finishMeasurement is not called.
            IFileImportDevice importDevice = host as IFileImportDevice;
            if (null == importDevice)
                return;

            IEnumerable<string> paths = m_allowMultiselect ? SelectMultipleFiles(InteractivityService) : SelectSingleFile(InteractivityService);
            // A null result means the dialog was cancelled; the host is still told the measurement
            // is over.
            if (null == paths)
            {
                importDevice.finishMeasurement();
                return;
            }

            InteractivityService.ShowWaitingCursor(true);
            // Captured on the calling thread before Task.Run, so the worker can post UI updates to
            // the application dispatcher.
            var syncCtx = new System.Windows.Threading.DispatcherSynchronizationContext(Application.Current.Dispatcher);
            Task.Run(() =>
            {
                foreach (var x in paths)
                {
                    string message = string.Format(Resources.Strings.ID_HINT_IMPORTING, Path.GetFileName(x));
                    syncCtx.Post(o =>
                    {
                        InteractivityService.ShowPopup(message);
                    }, null);

                    // dataReady runs on the worker thread; if a file's import throws, that file is
                    // skipped and the loop goes on to the next path.
                    try
                    {
                        importDevice.dataReady(x);
                    }
                    catch (Exception )
                    {
                        continue;
                    }
                }

                // Posted once, after every path has been tried, so finishMeasurement and clearing
                // the waiting cursor run on the dispatcher at the end of each run.
                syncCtx.Post(_ =>
                {
                    importDevice.finishMeasurement();
                    InteractivityService.ShowWaitingCursor(false);
                }, null);
            });
        }

        private IEnumerable<string> SelectSingleFile(IInteractivityService uiService)
        {
            // A null or empty DialogCaption falls back to the shared import caption; only the
            // chosen path (Item1) is kept, wrapped as a one-item sequence.
            var result = uiService.OpenFileDialog(m_filters, GetDataFolder(), 1, string.IsNullOrEmpty(DialogCaption) ? Strings.ID_DLG_IMPORT : DialogCaption);
            if (null == result)
                return null;

            return Enumerable.Repeat(result.Item1, 1);
        }
        
        private IEnumerable<string> SelectMultipleFiles(IInteractivityService uiService)
        {
            var result = uiService.OpenMultiFileDialog(m_filters, GetDataFolder(), 1, string.IsNullOrEmpty(DialogCaption) ? Strings.ID_DLG_IMPORT : DialogCaption);
            if (null == result)
                return null;

            return result.Item1;
        }
    }
}
