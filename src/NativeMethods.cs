/*
 * Declares the P/Invoke entry points into the steam_api library that the wrapper uses. They cover
 * start-up and shutdown, the callback pump, creating and destroying a native callback bridge from
 * a CallbackBridge pointer, the user and user-stats interface handles, and achievement queries.
 * The two Delete helpers release native memory with Marshal.FreeHGlobal.
 */
using System;
using System.Runtime.InteropServices;

namespace ManagedSteamWrapper
{
	internal static unsafe class NativeMethods
	{
		/// <summary>
		/// These functions return a one-byte bool, so U1 is needed; the default four-byte BOOL
		/// marshalling would read bytes that are not part of the result.
		/// </summary>
		[DllImport("steam_api")]
		[return: MarshalAs(UnmanagedType.U1)]
		public static extern Boolean SteamAPI_RestartAppIfNecessary(UInt32 appId);

		[DllImport("steam_api")]
		[return: MarshalAs(UnmanagedType.U1)]
		public static extern Boolean SteamAPI_Init();

		[DllImport("steam_api")]
		public static extern void SteamAPI_RunCallbacks();

		[DllImport("steam_api")]
		public static extern void SteamAPI_Shutdown();

		[DllImport("steam_api")]
		public static extern void CreateCallbackBridge(CallbackBridge* bridge);

		[DllImport("steam_api")]
		public static extern void DestroyCallbackBridge(CallbackBridge* bridge);

		[DllImport("steam_api")]
		public static extern IntPtr SteamAPI_SteamUser_v023();

		[DllImport("steam_api")]
		[return: MarshalAs(UnmanagedType.U1)]
		public static extern Boolean SteamAPI_ISteamUser_BLoggedOn(IntPtr user);

		[DllImport("steam_api")]
		public static extern IntPtr SteamAPI_SteamUserStats_v012();

		[DllImport("steam_api")]
		[return: MarshalAs(UnmanagedType.U1)]
		public static extern Boolean SteamAPI_ISteamUserStats_RequestCurrentStats(IntPtr userStats);

		/// <summary>
		/// Names are passed as null-terminated UTF-8, so ids outside ASCII keep their exact bytes.
		/// </summary>
		[DllImport("steam_api")]
		[return: MarshalAs(UnmanagedType.U1)]
		public static extern Boolean SteamAPI_ISteamUserStats_GetAchievement(IntPtr userStats, [MarshalAs(UnmanagedType.LPUTF8Str)] String name, [MarshalAs(UnmanagedType.U1)] out Boolean achieved);

		/// <summary>
		/// Returns a UTF-8 string owned by the native side; decode it with SteamWrapper.GetUTF8String.
		/// </summary>
		[DllImport("steam_api")]
		public static extern SByte* SteamAPI_ISteamUserStats_GetAchievementDisplayAttribute(IntPtr userStats, [MarshalAs(UnmanagedType.LPUTF8Str)] String name, [MarshalAs(UnmanagedType.LPUTF8Str)] String key);

		/// <summary>
		/// Pass only pointers from Marshal.AllocHGlobal; any other pointer must not be freed here.
		/// </summary>
		public static void Delete(CSteamID* id)
		{
			Marshal.FreeHGlobal((IntPtr)id);
		}

		public static void Delete(CallbackBridge* bridge)
		{
			Marshal.FreeHGlobal((IntPtr)bridge);
		}
	}
} /* End of namespace ManagedSteamWrapper */
