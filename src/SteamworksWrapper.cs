/*
 * Wraps the Steam client API for a game. InitSteam connects, puts three managed callbacks into a
 * native bridge and starts a 100 ms timer that pumps native callbacks. The bridge then forwards
 * stats, lobby-list and achievement-icon results to the public delegate fields. RequestStats and
 * GetAchievements need a live connection. Dispose stops the timer, frees the callback handles and
 * the bridge, and shuts the API down.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Collections.Generic;

namespace ManagedSteamWrapper
{
	/// <summary>
	/// Returned by RequestStats; the values run 0 to 4 in the order listed.
	/// </summary>
	public enum StatRequestResult : int
	{
		Successful = 0,
		NoSteam,
		NotLoggedOn,
		RequestFailed,
		InternalFailure
	};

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

	public class SteamWrapper : IDisposable
	{
		/// <summary>
		/// Multicast delegates that callers attach to. They are invoked from native callback
		/// dispatch, which runs on the timer's thread-pool thread, not the caller's thread.
		/// </summary>
		public StatsReceivedDelegate StatsDelegates;
		public LobbyListReceivedDelegate LobbyListDelegates;
		public AchievementIconReceivedDelegate AchievementIconDelegates;

		Boolean bIsConnected;
		//Bool that signals if the game needs a restart to function.
		Boolean bNeedsRestart;

		/// <summary>
		/// Unmanaged block holding the three function pointers that native code calls back through.
		/// </summary>
		unsafe CallbackBridge* callbackBridge;
		System.Threading.Timer callbackTimer;
		object callbackTimerState;

		SteamCallbackPumper steamCallbackPumper;

		/// <summary>
		/// Keep the three delegates reachable. A function pointer from
		/// GetFunctionPointerForDelegate does not keep its delegate alive, so freeing these while
		/// native code can still call in leaves dangling pointers.
		/// </summary>
		GCHandle statsGcHandle;
		GCHandle lobbyListGcHandle;
		GCHandle achievementIconGcHandle;

		String AchievementIdString;
		List<String> AchievementIdList;

		/// <summary>
		/// Ids come from the list when it has entries; otherwise they come from the format string.
		/// </summary>
		public SteamWrapper(String achievementIdStr, List<String> AchievementIdList)
		{
			AchievementIdString = achievementIdStr;
			this.AchievementIdList = AchievementIdList;
		}

		/// <summary>
		/// Connects to the platform, hands the native bridge our callbacks and starts pumping them.
		/// </summary>
		[return : MarshalAs(UnmanagedType.U1)]
		public Boolean InitSteam(UInt32 appId)
		{
			// True means the game was not launched through Steam. The flag lets callers tell this
			// failure apart through NeedsToRestart.
			if (NativeMethods.SteamAPI_RestartAppIfNecessary(appId)) {
				bNeedsRestart = true;
				return false;
			}
			if (!NativeMethods.SteamAPI_Init()) {
				return false;
			}
			bIsConnected = true;

			unsafe {
				InternalStatsReceivedDelegate statsDelegate = new InternalStatsReceivedDelegate(this.StatsReceived);
				InternalLobbyListReceivedDelegate lobbyListDelegate = new InternalLobbyListReceivedDelegate(this.LobbyListReceived);
				InternalAchievementIconReceivedDelegate achievementIconDelegate = new InternalAchievementIconReceivedDelegate(this.AchievementIconReceived);
				// Allocated before the pointers are taken and handed out, so the delegates are
				// held for as long as the bridge exists.
				statsGcHandle = GCHandle.Alloc(statsDelegate);
				lobbyListGcHandle = GCHandle.Alloc(lobbyListDelegate);
				achievementIconGcHandle = GCHandle.Alloc(achievementIconDelegate);

				callbackBridge = (CallbackBridge*)Marshal.AllocHGlobal(sizeof(CallbackBridge));
				callbackBridge->StatsReceived = Marshal.GetFunctionPointerForDelegate(statsDelegate);
				callbackBridge->LobbyListReceived = Marshal.GetFunctionPointerForDelegate(lobbyListDelegate);
				callbackBridge->AchievementIconReceived = Marshal.GetFunctionPointerForDelegate(achievementIconDelegate);
				NativeMethods.CreateCallbackBridge(callbackBridge);
			}

			steamCallbackPumper = new SteamCallbackPumper();
			// The due time of 0 fires the first tick at once, then every 100 ms.
			// callbackTimerState is never assigned, so the callback receives null.
			callbackTimer = new System.Threading.Timer(new TimerCallback(steamCallbackPumper.RunCallbacks), callbackTimerState, 0, 100);
			return true;
		}

		~SteamWrapper()
		{
			Dispose(false);
		}

		private void Destruct()
		{
			unsafe {
				//Dispose timer
				if (callbackTimer != null) {
					callbackTimer.Dispose ();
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

				// callbackBridge is set to null afterwards, so running this twice does not free the
				// same bridge twice.
				if (callbackBridge != null) {
					// Unregisters the bridge natively before its memory is released.
					NativeMethods.DestroyCallbackBridge(callbackBridge);
					NativeMethods.Delete(callbackBridge);
					callbackBridge = null;
				}
	
				// Runs last, after the callback handles and the bridge are gone.
				ShutdownSteam ();
			}
		}

		private void Cleanup()
		{
			unsafe {
				if (callbackBridge != null) {
					NativeMethods.DestroyCallbackBridge(callbackBridge);
					NativeMethods.Delete(callbackBridge);
				}
			}
		}

		/// <summary>
		/// Does nothing unless connected, so repeated calls are harmless. The timer is disposed
		/// before the pumper, and the pumper's flag also stops any tick already running.
		/// </summary>
		public void ShutdownSteam()
		{
			if (bIsConnected) {
				//If we didn't shutdown the steam callback thread already, shut it down now.
				if (steamCallbackPumper != null) {

					if (callbackTimer != null) {
						callbackTimer.Dispose ();	
					}
					
					steamCallbackPumper.Dispose ();	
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

		/// <summary>
		/// Requires a non-null, zero-terminated pointer. It counts the bytes up to the terminator
		/// and decodes them as UTF-8, for example "ab\0" gives size 2 and the string "ab".
		/// </summary>
		unsafe public static String GetUTF8String(SByte* inStr)
		{
			SByte* inStrCopy = inStr;
			
			while (*inStrCopy != 0) {
				++inStrCopy;
			}

			Int32 size = (Int32)(inStrCopy - inStr);
			Byte[] data = new Byte[size];

			while (size > 0) {
				// C# evaluates the left index, with its decrement, before the right side, so both
				// sides use the same decremented size: with size 2 it copies byte 1 and then byte
				// 0.
				data[--size] = *((Byte*)(inStr + size));
			}

			return Encoding.UTF8.GetString(data);
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		public Boolean NeedsToRestart()
		{
			return bNeedsRestart;
		}
		
		/// <summary>
		/// The checks run in order (connection, interfaces, logged-on state, request), and the
		/// first one that fails decides the result. Successful means the request was sent; the
		/// outcome arrives later through StatsDelegates.
		/// </summary>
		public StatRequestResult RequestStats()
		{
			if (!bIsConnected) {
				return StatRequestResult.NoSteam;
			}
			IntPtr user = NativeMethods.SteamAPI_SteamUser_v023();
			IntPtr userStats = NativeMethods.SteamAPI_SteamUserStats_v012();
			if (user == IntPtr.Zero || userStats == IntPtr.Zero) {
				return StatRequestResult.InternalFailure;
			}
			if (!NativeMethods.SteamAPI_ISteamUser_BLoggedOn(user)) {
				return StatRequestResult.NotLoggedOn;
			}
			// StatsDelegates fires when the stats arrive through the callback.
			if (!NativeMethods.SteamAPI_ISteamUserStats_RequestCurrentStats(userStats)) {
				return StatRequestResult.RequestFailed;
			}
			return StatRequestResult.Successful;
		}

		/// <summary>
		/// An id Steam does not know is skipped when the ids come from the list, and ends the list
		/// when they come from the format string (199 is only a cap).
		/// </summary>
		unsafe public List<AchievementDetails> GetAchievements()
		{
			if (!bIsConnected) {
				throw new NotConnectedToSteamException("GetAchievements needs a connection to Steam.");
			}
			IntPtr userStats = NativeMethods.SteamAPI_SteamUserStats_v012();
			List<AchievementDetails> achievements = new List<AchievementDetails>();
			// Numbers start at 1. The count is re-read on every pass: the list's length, or 199
			// when using the format string.
			for (Int32 i = 1; i <= GetAchievementCount(); ++i) {
				// With the list, number i maps to entry i-1. Otherwise i fills {0} of the format
				// string, so "ACH_{0}" gives ACH_1, ACH_2 and so on.
				String id = GetAchievementIdFromNumber(i);
				Boolean bUnlocked;
				if (!NativeMethods.SteamAPI_ISteamUserStats_GetAchievement(userStats, id, out bUnlocked)) {
					if (UseAchievementList()) {
						continue;
					}
					break;
				}
				String name = GetUTF8String(NativeMethods.SteamAPI_ISteamUserStats_GetAchievementDisplayAttribute(userStats, id, "name"));
				String description = GetUTF8String(NativeMethods.SteamAPI_ISteamUserStats_GetAchievementDisplayAttribute(userStats, id, "desc"));
				String hidden = GetUTF8String(NativeMethods.SteamAPI_ISteamUserStats_GetAchievementDisplayAttribute(userStats, id, "hidden"));
				// Hidden is true only when the attribute text is exactly "1".
				achievements.Add(new AchievementDetails(i, id, name, description, bUnlocked, hidden == "1"));
			}
			return achievements;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private Boolean UseAchievementList()
		{
			return (AchievementIdList != null && AchievementIdList.Count > 0);
		}

		private Int32 GetAchievementCount()
		{
			return AchievementIdList != null && AchievementIdList.Count > 0 ? AchievementIdList.Count : 199;
		}
		
		private String GetAchievementIdFromNumber(int AchievementIdNumber)
		{
			if (AchievementIdList != null && AchievementIdList.Count > 0) {
				AchievementIdNumber -= 1;
				// Returns null for a number outside 1 to Count; GetAchievements never produces
				// one.
				if (AchievementIdNumber < 0 || AchievementIdNumber >= AchievementIdList.Count) {
					return null;
				}
				return AchievementIdList[AchievementIdNumber];
			}

			return String.Format(AchievementIdString, AchievementIdNumber);
		}

		/// <summary>
		/// Native-facing targets that forward to the public delegates only when someone has
		/// attached.
		/// </summary>
		private void StatsReceived(Boolean bSuccess)
		{
			if (StatsDelegates != null) {
				StatsDelegates(bSuccess);
			}
		}

		private void LobbyListReceived(Int32 NumMatchingLobbies)
		{
			if (LobbyListDelegates != null) {
				LobbyListDelegates(NumMatchingLobbies);
			}
		}

		unsafe private void AchievementIconReceived(SByte* achId, Int32 iconId)
		{
			if (AchievementIconDelegates != null) {
				AchievementIconDelegates(GetUTF8String(achId), iconId);
			}
		}

		private static void ConditionalFreeHandle(GCHandle handle)
		{
			if (handle.IsAllocated) {
				handle.Free();
			}
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(Boolean bDisposing)
		{
			// The disposing path does the full teardown, including the timer, the handles and the
			// shutdown. The finalizer path only releases the native bridge.
			if (bDisposing) {
				Destruct();
			} else {
				Cleanup();
			}
		}
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

	}
} /* End of namespace ManagedSteamWrapper */
