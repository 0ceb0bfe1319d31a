/*
 * Declares the public and native-facing callbacks that report how many lobbies matched a
 * lobby-list request.
 */
using System;

namespace ManagedSteamWrapper
{
	public delegate void LobbyListReceivedDelegate(Int32 NumMatchingLobbies);
	/// <summary>
	/// Kept alive and bridged to native code by SteamWrapper, which forwards it to the public
	/// delegate.
	/// </summary>
	public delegate void InternalLobbyListReceivedDelegate(Int32 NumMatchingLobbies);
} /* End of namespace ManagedSteamWrapper */
