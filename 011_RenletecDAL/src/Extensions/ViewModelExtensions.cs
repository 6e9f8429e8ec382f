/*
 * Null-tolerant wrappers that start and stop an ObservableViewModel instance; a null model is
 * ignored.
 */
using Renletec.DAL.Models;

namespace Renletec.DAL.Extensions
{
	public static class ViewModelExtensions
	{
		#region Public API

		public static void InitializeViewModelInstance(this ObservableViewModel model)
		{
			model?.InitInstance();
		}

		public static void ShutdownViewModelInstance(this ObservableViewModel model)
		{
			model?.ShutdownInstance();
		}

		#endregion
	}
}
