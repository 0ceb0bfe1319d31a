using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Security;

namespace ManagedSteamWrapper
{
	public enum StatRequestResult : int
	{
		Successful = 0,
		NoSteam,
		NotLoggedOn,
		RequestFailed,
		InternalFailure
	};

	/// <summary>
	/// Thrown when an operation needs a live connection to the platform.
	/// </summary>
	public class NotConnectedToSteamException: Exception
	{
		public NotConnectedToSteamException(String msg)
			:base (msg)
		{
		}

		public NotConnectedToSteamException ()
		{
		}
	}

	/// <summary>
	/// Owns the platform connection, callback timer, pinned delegate handles and the native
	/// callback bridge. Dispose tears all of these down.
	/// </summary>
	public class SteamWrapper : IDisposable
	{
		public StatsReceivedDelegate StatsDelegates;
		public LobbyListReceivedDelegate LobbyListDelegates;
		public AchievementIconReceivedDelegate AchievementIconDelegates;

		/// <summary>
		/// Set false by ShutdownSteam; guards the API shutdown call so it runs once.
		/// </summary>
		Boolean bIsConnected;
		//Bool that signals if the game needs a restart to function.
		Boolean bNeedsRestart;

		unsafe CallbackBridge* callbackBridge;
		System.Threading.Timer callbackTimer;
		object callbackTimerState;

		SteamCallbackPumper steamCallbackPumper;

		/// <summary>
		/// These handles keep the delegates given to native code alive. They are freed only after
		/// the timer has stopped.
		/// </summary>
		GCHandle statsGcHandle;
		GCHandle lobbyListGcHandle;
		GCHandle achievementIconGcHandle;

		String AchievementIdString;
		List<String> AchievementIdList;

		public SteamWrapper(String achievementIdStr, List<String> AchievementIdList)
		{
			AchievementIdString = achievementIdStr;
			this.AchievementIdList = AchievementIdList;
		}

		~SteamWrapper()
		{
			Dispose(false);
		}

		private void Destruct()
		{
			unsafe {
				//Dispose timer
				System.Threading.Timer timer = callbackTimer;
				if (timer != null) {
					timer.Dispose ();
				}
	
				if (statsGcHandle.IsAllocated) {
					statsGcHandle.Free ();
				}
	
				if (lobbyListGcHandle.IsAllocated) {
					lobbyListGcHandle.Free ();
				}
	
				if (achievementIconGcHandle.IsAllocated) {
					achievementIconGcHandle.Free ();
				}

				// callbackBridge is not set to null afterwards, so running this twice would free
				// the same bridge twice.
				CallbackBridge* callbackBridgeCopy = callbackBridge;
				if (callbackBridgeCopy != null) {
					CallbackBridge* cb = callbackBridgeCopy;
					NativeMethods.DestroyCallbackBridge(cb);
					NativeMethods.Delete(cb);
				}
	
				// Runs last, after the bridge is gone, so no callback can arrive after the API
				// shutdown.
				ShutdownSteam ();
			}
		}

		private void Cleanup()
		{
			unsafe {
				CallbackBridge* callbackBridgeCopy = callbackBridge;
				if (callbackBridgeCopy != null) {
					CallbackBridge* cb = callbackBridgeCopy;
					NativeMethods.DestroyCallbackBridge(cb);
					NativeMethods.Delete(cb);
				}
			}
		}

		public void ShutdownSteam()
		{
			if (bIsConnected) {
				//If we didn't shutdown the steam callback thread already, shut it down now.
				if (steamCallbackPumper != null) {

					// The timer is stopped before the pumper so no tick runs callbacks during or
					// after the API shutdown.
					System.Threading.Timer timer = callbackTimer;
					if (timer != null) {
						timer.Dispose ();	
					}
					
					IDisposable id = steamCallbackPumper;
					if (id != null) {
						id.Dispose ();	
					}
					steamCallbackPumper = null;
				}
				
				NativeMethods.SteamAPI_Shutdown ();
				bIsConnected = false;
			}
		}

		[return : MarshalAs(UnmanagedType.U1)]
		public Boolean IsConnected()
		{
			return bIsConnected;
		}

		public void SetAchievementData(String achievementIdStr, List<String> achievementIdList)
		{
			AchievementIdString = achievementIdStr;
			AchievementIdList = achievementIdList;
		}

		unsafe public static String GetUTF8String(SByte* inStr)
		{
			SByte* inStrCopy = inStr;
			
			// Scans for the terminating zero byte. The input must be non-null and zero-terminated.
			while (*inStrCopy != 0) {
				++inStrCopy;
			}

			Int32 size = (Int32)(inStrCopy - inStr);
			Byte[] data = new Byte[size];

			// Copies the bytes from the end back to the start. Example: "ab\0" gives size 2, then
			// data[1]='b' and data[0]='a'.
			while (size > 0) {
				data[--size] = *((Byte*)(inStr + size));
			}

			return Encoding.UTF8.GetString(data);
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		public Boolean NeedsToRestart()
		{
			return bNeedsRestart;
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		private Boolean UseAchievementList()
		{
			return (AchievementIdList != null && AchievementIdList.Count > 0);
		}

		private Int32 GetAchievementCount()
		{
			// Without a list the count is fixed at 199 and ids come from the format string.
			return AchievementIdList != null && AchievementIdList.Count > 0 ? AchievementIdList.Count : 199;
		}
		
		private String GetAchievementIdFromNumber(int AchievementIdNumber)
		{
			if (AchievementIdList != null && AchievementIdList.Count > 0) {
				// Achievement numbers are 1-based. Number 1 maps to list index 0, and 0 or
				// anything past the end gives null.
				AchievementIdNumber -= 1;
				if (AchievementIdNumber < 0 || AchievementIdNumber >= AchievementIdList.Count) {
					return null;
				}
				return AchievementIdList[AchievementIdNumber];
			}

			// AchievementIdString is a String.Format pattern. For example, "ACH_{0}" with 5 gives
			// "ACH_5".
			return String.Format(AchievementIdString, AchievementIdNumber);
		}

		unsafe private void AchievementIconReceived(SByte* achId, Int32 iconId)
		{
			if (AchievementIconDelegates != null) {
				AchievementIconDelegates(GetUTF8String(achId), iconId);
			}
		}

		/// <summary>
		/// GCHandle is a struct, so this frees the copy passed in. The field still reports
		/// IsAllocated afterwards.
		/// </summary>
		private static void ConditionalFreeHandle(GCHandle handle)
		{
			if (handle.IsAllocated) {
				handle.Free();
			}
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(Boolean bDisposing)
		{
			if (bDisposing) {
				Destruct();
			} else {
				// The finalizer path only releases the native bridge; it does not touch the timer
				// or the managed handles.
				Cleanup();
			}
		}
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

	};
} /* End of namespace ManagedSteamWrapper */
