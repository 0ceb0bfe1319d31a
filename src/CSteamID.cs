using System;

namespace ManagedSteamWrapper
{
	/// <summary>
	/// The 64-bit Steam id: account id in the low 32 bits, account type in bits 52-55 and
	/// universe in bits 56-63.
	/// </summary>
	public struct CSteamID
	{
		public UInt64 SteamID;

		public CSteamID(UInt64 steamId)
		{
			SteamID = steamId;
		}

		public Boolean IsValid()
		{
			return (SteamID & 0xFFFFFFFF) != 0 && ((SteamID >> 52) & 0xF) != 0 && (SteamID >> 56) != 0;
		}
	}
} /* End of namespace ManagedSteamWrapper */
