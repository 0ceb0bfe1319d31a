using System;
using System.Runtime.InteropServices;

namespace ManagedSteamWrapper
{
	public unsafe partial class SteamIdWrapper : IDisposable
	{
		//Houses a pointer to the CSteamID.
		unsafe private CSteamID* Id;

		/// <summary>
		/// False when no CSteamID is held, so it is safe to call on an empty wrapper.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public Boolean IsValid()
		{
			return (Id != null && Id->IsValid());
		}
		
		//Shortcut for just the AccountID in case we don't have valid CSteamID.
		public UInt32 AccountId {
			get {
				unsafe {
					// Reads the first 4 bytes of the CSteamID. Dereferences Id without a null
					// check, so an empty wrapper must not reach here.
					return *(UInt32*)Id;
				}
			}
		}
		
		public UInt64 AccountId64 {
			get {
				unsafe {
					// Reads the whole 8-byte CSteamID value. The same null rule as AccountId
					// applies.
					return *(UInt64*)Id;
				}
			}
		}
		
		//Pass-by-Value constructor for the Managed class. Takes ownership of the passed CSteamID.
		public SteamIdWrapper(CSteamID id)
		{
			SetID(id);
		}
		
		public SteamIdWrapper()
		{
			// An empty wrapper owns nothing, so Dispose has nothing to delete.
			Id = null;
		}

		/// <summary>
		/// Frees any id already held, then holds a copy of id that this wrapper owns.
		/// </summary>
		public void SetID(CSteamID id)
		{
			Cleanup();
			Id = (CSteamID*)Marshal.AllocHGlobal(sizeof(CSteamID));
			*Id = id;
		}

		~SteamIdWrapper()
		{
			Dispose(false);
		}

		private void Destruct ()
		{
			//We need to clean up the CSteamID when we're deleted because we took ownership of it.
			if (Id != null) {
				NativeMethods.Delete(Id);
				// Nulling Id makes a second Dispose or the finalizer a no-op.
				Id = null;
			}
		}

		private void Cleanup()
		{
			if (Id != null) {
				NativeMethods.Delete(Id);
				Id = null;
			}
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(Boolean bDisposing)
		{
			if (bDisposing) {
				//We need to clean up the CSteamID when we're deleted because we took ownership of it.
				if (Id != null) {
					NativeMethods.Delete(Id);
					Id = null;
				}
			} else {
				Cleanup();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// The CSteamID is already freed, so the finalizer must not run again.
			System.GC.SuppressFinalize(this);
		}
	}
} /* End of namespace ManagedSteamWrapper */
