using Rig.Interop.Com;

namespace Rig.Interop
{
	/// <summary>
	/// Extension class for MillBlockInstance.
	/// </summary>
	public static class MillBlockInstanceExtensions
	{
		/// <summary>
		/// Checks if the model of a milling block must be updated and calls the update function on the native side if required.
		/// </summary>
		/// <param name="block">MillBlockInstance instance.</param>
		internal static void Update(this MillBlockInstance block)
		{
			// A null block is ignored. The native update runs only when the block reports that it
			// needs one.
			block?.ExecuteInstanceAction((IMillingBlock b) =>
			{
				IUpdatable updatable = b as IUpdatable;
				if ((updatable != null) && updatable.needUpdate())
				{
					updatable.update();
				}
			});
		}
	}
}
