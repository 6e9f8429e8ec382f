/*
 * Pairs an offline view with a model of type T.
 */
using Rig.Interop;
using Rig.Interop.Wpf;

namespace Rig.RenderFarm.Core
{
	internal class RenderingResource<T>
		where T : ModelBase
	{
		/// <summary>
		/// Callers compare against this by reference to mark a released resource, so another
		/// instance with null fields is not treated as empty.
		/// </summary>
		public static readonly RenderingResource<T> Empty = new RenderingResource<T>
		{
			View = null,
			Model = null,
		};

		public OfflineView View;

		public T Model;
	}
}
