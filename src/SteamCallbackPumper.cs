/*
 * Drives native callback dispatch: a timer calls RunCallbacks repeatedly, and after Dispose each
 * call does nothing.
 */
using System;

namespace ManagedSteamWrapper
{
	public class SteamCallbackPumper : IDisposable
	{
		Boolean bIsConnected;
		public SteamCallbackPumper ()
		{
			bIsConnected = true;
		}

		/// <summary>
		/// The State argument is ignored; it exists only to match TimerCallback.
		/// </summary>
		public void RunCallbacks(Object State)
		{
			if (bIsConnected) {
				NativeMethods.SteamAPI_RunCallbacks();
			}
		}

		protected virtual void Dispose(Boolean bDisposing)
		{
			if (bDisposing) {
				// Clearing the flag turns any timer tick still in flight into a no-op.
				bIsConnected = false;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
	}
} /* End of namespace ManagedSteamWrapper */
