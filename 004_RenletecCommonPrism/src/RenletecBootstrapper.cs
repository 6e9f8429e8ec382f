/*
 * Turns module manager progress and load-completion events into overridable hooks, and gathers
 * load failures into LoadErrors. A successful load reaches OnModuleLoaded. A failed load is marked
 * handled so the module manager does not rethrow it.
 */
namespace Renletec.Common.Prism;

using System;
using System.Collections.Generic;
using System.Windows;
using global::Prism.Ioc;
using global::Prism.Modularity;
using Renletec.Common.Prism.Modularity;
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility.Windows;

/// <summary>
/// Obsolete class used for a basic setup of the application as per Prism recommendations.
/// </summary>
[Obsolete("", true)]
public abstract class RenletecBootstrapper
{
    /// <summary>
    /// Backs LoadErrors, which exposes this same list, so callers can read the errors and also add
    /// or clear them.
    /// </summary>
    private readonly List<ModuleLoadErrorInfo> m_loadErrors = new();

    private void ModuleManager_ModuleDownloadProgressChanged(object sender, ModuleDownloadProgressChangedEventArgs e)
    {
        OnModuleLoading(e.ModuleInfo);
    }

    private void ModuleManager_LoadModuleCompleted(object sender, LoadModuleCompletedEventArgs e)
    {
        if (e.Error is not null)
        {
            // ModuleInitializeException failures are marked handled but not recorded. Every other
            // error becomes a ModuleLoadErrorInfo entry.
            if (e.Error is not ModuleInitializeException)
            {
                m_loadErrors.Add(new ModuleLoadErrorInfo(e));
            }
            e.IsErrorHandled = true;
        }
        else
        {
            OnModuleLoaded(e.ModuleInfo);
        }
    }

    protected virtual void OnModuleLoading(IModuleInfo moduleInfo) { }

    protected virtual void OnModuleLoaded(IModuleInfo moduleInfo) { }

    /// <value>The load errors.</value>
    public ICollection<ModuleLoadErrorInfo> LoadErrors => m_loadErrors;
}
