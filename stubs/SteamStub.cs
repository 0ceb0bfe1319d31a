using System;
using System.Runtime.InteropServices;

namespace ManagedSteamWrapper
{
	/// <summary>
	/// Part of the Steamworks stand-in: the host's side of stubs/steam_api.c, for the tests and the
	/// example, and the process environment that the stand-in reads its app id from.
	/// </summary>
	static class SteamStub
	{
		[DllImport("steam_api")]
		public static extern void SteamStub_Reset();

		[DllImport("steam_api")]
		public static extern void SteamStub_SetLoggedOn([MarshalAs(UnmanagedType.U1)] Boolean value);

		[DllImport("steam_api")]
		public static extern void SteamStub_AddAchievement([MarshalAs(UnmanagedType.LPUTF8Str)] String id, [MarshalAs(UnmanagedType.LPUTF8Str)] String name, [MarshalAs(UnmanagedType.LPUTF8Str)] String desc, [MarshalAs(UnmanagedType.U1)] Boolean hidden, [MarshalAs(UnmanagedType.U1)] Boolean achieved);

		[DllImport("steam_api")]
		public static extern void SteamStub_PostLobbyListReceived(Int32 count);

		[DllImport("steam_api")]
		public static extern void SteamStub_PostAchievementIconReceived([MarshalAs(UnmanagedType.LPUTF8Str)] String name, Int32 iconId);

		[DllImport("steam_api")]
		[return: MarshalAs(UnmanagedType.U1)]
		public static extern Boolean SteamAPI_Init();

		[DllImport("steam_api")]
		public static extern void SteamAPI_RunCallbacks();

		[DllImport("libc.so.6")]
		public static extern Int32 setenv(String name, String value, Int32 overwrite);

		[DllImport("libc.so.6")]
		public static extern Int32 unsetenv(String name);
	}
} /* End of namespace ManagedSteamWrapper */
