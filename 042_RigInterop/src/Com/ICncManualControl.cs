using System;
using System.Runtime.InteropServices;


namespace Rig.Interop.Com
{
	/// <summary>
	/// CNC manual control interface.
	/// </summary>
	[ComImport]
	[Guid("712FF5B9-B6E7-40B4-AE1F-460429118A5A")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface ICncManualControl
	{
		/// <summary>
		/// Manual control management.
		/// </summary>
		void enableManualMode([In, MarshalAs(UnmanagedType.I1)]bool enable);


		/// <summary>
		/// Move any dierction on mm distance. Capable to syncronous and ayncronous operation.
		/// </summary>
		/// <remarks>
		/// Only absolute distance is supported.
		/// Stamps: DEVICE_SYNC_TIMEOUT_MS, UNDEFINED_COORD.
		/// </remarks>
		void moveAxis([In]ref vec3 mmDistance, [In, MarshalAs(UnmanagedType.I1)]bool fastMove);

		/// <summary>
		/// Move to any dierction with mm/msec speed ahsynchrnously.
		/// </summary>
		/// <remarks>
		/// Differenced vector may take values from [0;1] range.
		/// Speed vector represent a direction and a move distance per interval with resoultion 100 mili-seconds.
		/// </remarks>
		void startMoveAxis([In]ref vec3 direction, [In, MarshalAs(UnmanagedType.I1)]bool fastMove);

		/// <summary>
		/// Stops any axis drives.
		/// </summary>
		/// <remarks>
		/// Waits synchrnously drive and power-down break switch (if any) on.
		/// </remarks>
		void stopAxis();


		/// <summary>
		/// Force axis position update.
		/// </summary>
		void updateAxisPosition();
	};
}
