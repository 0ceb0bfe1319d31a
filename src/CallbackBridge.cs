using System;
using System.Runtime.InteropServices;

namespace ManagedSteamWrapper
{
	/// <summary>
	/// The function pointers the native callback bridge calls: stats received void(bool), lobby
	/// list received void(int) and achievement icon received void(const char* utf8Name, int iconId).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct CallbackBridge
	{
		public IntPtr StatsReceived;
		public IntPtr LobbyListReceived;
		public IntPtr AchievementIconReceived;
	}
} /* End of namespace ManagedSteamWrapper */
