/*
 * Pairs a public achievement-icon callback that takes a decoded id with an internal one that takes
 * the raw null-terminated bytes from native code.
 */
using System;

namespace ManagedSteamWrapper
{
	public delegate void AchievementIconReceivedDelegate(String achId, Int32 iconId);
	/// <summary>
	/// SteamWrapper decodes the id with GetUTF8String before calling the public delegate.
	/// </summary>
	unsafe public delegate void InternalAchievementIconReceivedDelegate(SByte* achId, Int32 iconId);
} /* End of namespace ManagedSteamWrapper */
