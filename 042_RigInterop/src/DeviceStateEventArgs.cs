using System;
using Rig.Interop.Com;

namespace Rig.Interop
{
	/// <summary>
	/// Device state changed event arguments.
	/// </summary>
	public class DeviceStateEventArgs : EventArgs
	{
		/// <summary>
		/// Ctor.
		/// </summary>
		public DeviceStateEventArgs(DeviceState state)
		{
			// The state is fixed at construction; the setter is private.
			this.State = state;
		}

		/// <summary>
		/// Device state.
		/// </summary>
		public DeviceState State
		{
			get; private set;
		}
	}
}
