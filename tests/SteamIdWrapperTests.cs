/*
 * Checks SteamIdWrapper, and Member and LobbyData used as SteamIdWrapper. The tests cover the id
 * from the constructor or the latest SetID, the account id read from the low 32 bits, and validity
 * under CSteamID's rules and after disposal.
 */
using System;
using ManagedSteamWrapper;
using Xunit;

namespace ManagedSteamWrapper.Tests
{
	public class SteamIdWrapperTests
	{
		// Universe 1, account type 1, instance 1, account id 22202.
		const UInt64 ValidId = 0x01100001000056BAUL;

		[Fact]
		public void HoldsTheIdGivenToTheConstructorOrToSetID()
		{
			using (SteamIdWrapper wrapper = new SteamIdWrapper(new CSteamID(ValidId)))
			using (Member member = new Member())
			using (LobbyData lobby = new LobbyData()) {
				Assert.False(member.IsValid());
				member.SetID(new CSteamID(ValidId));
				// Only the latest SetID counts, so this first id must be replaced by the next
				// call.
				lobby.SetID(new CSteamID(0x0110000100000001UL));
				lobby.SetID(new CSteamID(ValidId));

				foreach (SteamIdWrapper id in new SteamIdWrapper[] { wrapper, member, lobby }) {
					Assert.True(id.IsValid());
					Assert.Equal(22202u, id.AccountId);
					Assert.Equal(ValidId, id.AccountId64);
				}
			}
		}

		/// <summary>
		/// Each id zeroes one field in turn: the account id, the account type nibble, then the
		/// universe byte. The raw value still comes back unchanged.
		/// </summary>
		[Theory]
		[InlineData(0x0110000100000000UL)]
		[InlineData(0x01000001000056BAUL)]
		[InlineData(0x00100001000056BAUL)]
		public void IsNotValidWithoutAccountIdTypeOrUniverse(UInt64 steamId)
		{
			using (SteamIdWrapper wrapper = new SteamIdWrapper(new CSteamID(steamId))) {
				Assert.False(wrapper.IsValid());
				Assert.Equal(steamId, wrapper.AccountId64);
			}
		}

		[Fact]
		public void IsNotValidOnceDisposed()
		{
			SteamIdWrapper wrapper = new SteamIdWrapper(new CSteamID(ValidId));
			wrapper.Dispose();
			Assert.False(wrapper.IsValid());
		}
	}
}
