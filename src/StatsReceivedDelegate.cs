/*
 * Declares the public and native-facing callbacks that report whether a stats request succeeded.
 */
using System;
using System.Runtime.InteropServices;

namespace ManagedSteamWrapper
{
	/// <summary>
	/// U1 marshals the success flag as one byte, so native code can pass a single-byte bool.
	/// </summary>
	public delegate void StatsReceivedDelegate([MarshalAs(UnmanagedType.U1)] Boolean bSuccess);
	public delegate void InternalStatsReceivedDelegate([MarshalAs(UnmanagedType.U1)] Boolean bSuccess);
} /* End of namespace ManagedSteamWrapper */
