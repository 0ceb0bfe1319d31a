/*
 * Drives SteamWrapper against the SteamStub library. The tests cover connecting with and without
 * an app id, shutdown and disposal cutting off callbacks, and stat requests and their failure
 * results. They also cover the delivery of posted lobby lists and icons, and how GetAchievements
 * finds achievements from a formatted id or an explicit list. xUnit builds a new instance per
 * test, so each test gets a fresh wrapper and a reset stub.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ManagedSteamWrapper;
using Xunit;

namespace ManagedSteamWrapper.Tests
{
	public class SteamWrapperTests : IDisposable
	{
		/// <summary>
		/// Field initializers run before the constructor body, so this wrapper exists before the
		/// stub is reset.
		/// </summary>
		SteamWrapper wrapper = new SteamWrapper("ACH_{0}", null);

		public SteamWrapperTests()
		{
			SteamStub.SteamStub_Reset();
			SteamStub.setenv("SteamAppId", "480", 1);
		}

		public void Dispose()
		{
			wrapper.Dispose();
		}

		[Fact]
		public void WithoutAnAppIdInitSteamFailsAndAsksForARestart()
		{
			// Without SteamAppId in the environment, InitSteam fails, so the wrapper asks for a
			// restart and stays disconnected.
			SteamStub.unsetenv("SteamAppId");
			Assert.False(wrapper.InitSteam(480));
			Assert.True(wrapper.NeedsToRestart());
			Assert.False(wrapper.IsConnected());
		}

		[Fact]
		public void ShutdownSteamAndDisposeDisconnect()
		{
			Int32 lobbyLists = 0;
			wrapper.LobbyListDelegates += count => Interlocked.Increment(ref lobbyLists);
			Assert.True(wrapper.InitSteam(480));
			wrapper.ShutdownSteam();
			Assert.False(wrapper.IsConnected());
			// With the platform up again, no timer pumps callbacks for the wrapper any more...
			Assert.True(SteamStub.SteamAPI_Init());
			SteamStub.SteamStub_PostLobbyListReceived(1);
			// The pause is long enough for a pump to have delivered the post, so a count still at
			// zero means nothing delivered it.
			Thread.Sleep(300);
			Assert.Equal(0, lobbyLists);
			// ...and once it is disposed, its bridge is gone too.
			wrapper.Dispose();
			SteamStub.SteamAPI_RunCallbacks();
			Assert.Equal(0, lobbyLists);

			// The using block disposes again after the explicit Dispose, so a second Dispose must
			// be harmless.
			using (SteamWrapper other = new SteamWrapper("ACH_{0}", null)) {
				Assert.True(other.InitSteam(480));
				other.Dispose();
				Assert.False(other.IsConnected());
			}
		}

		[Fact]
		public void RequestStatsFiresStatsDelegatesOrSaysWhyNot()
		{
			ManualResetEventSlim received = new ManualResetEventSlim();
			wrapper.StatsDelegates += bSuccess => { if (bSuccess) received.Set(); };
			Assert.Equal(StatRequestResult.NoSteam, wrapper.RequestStats());
			Assert.True(wrapper.InitSteam(480));

			Assert.Equal(StatRequestResult.Successful, wrapper.RequestStats());
			Assert.True(received.Wait(5000));
			SteamStub.SteamStub_SetLoggedOn(false);
			Assert.Equal(StatRequestResult.NotLoggedOn, wrapper.RequestStats());
		}

		[Fact]
		public void PostedLobbyListsAndIconsReachTheirDelegates()
		{
			ManualResetEventSlim received = new ManualResetEventSlim();
			Int32 lobbies = -1;
			String iconName = null;
			Int32 iconId = -1;
			wrapper.LobbyListDelegates += count => lobbies = count;
			wrapper.AchievementIconDelegates += (name, icon) => { iconName = name; iconId = icon; received.Set(); };
			Assert.True(wrapper.InitSteam(480));

			SteamStub.SteamStub_PostLobbyListReceived(3);
			// The non-ASCII name checks that its UTF-8 bytes survive the trip through the bridge.
			SteamStub.SteamStub_PostAchievementIconReceived("Sieg_Über_勝利", 7);
			Assert.True(received.Wait(5000));
			Assert.Equal(3, lobbies);
			Assert.Equal("Sieg_Über_勝利", iconName);
			Assert.Equal(7, iconId);
		}

		[Fact]
		public void GetAchievementsSkipsUnknownListIdsAndStopsAtTheFirstUnknownFormattedId()
		{
			Assert.Throws<NotConnectedToSteamException>(() => wrapper.GetAchievements());
			SteamStub.SteamStub_AddAchievement("ACH_1", "First", "Start the game", false, true);
			SteamStub.SteamStub_AddAchievement("ACH_2", "Second", "Find the secret", true, false);
			// There is no ACH_3, so the walk over ACH_1, ACH_2 and onward stops there and never
			// reaches ACH_4.
			SteamStub.SteamStub_AddAchievement("ACH_4", "Fourth", "Never counted", false, false);
			Assert.True(wrapper.InitSteam(480));

			List<AchievementDetails> formatted = wrapper.GetAchievements();
			Assert.Equal(new[] { "ACH_1", "ACH_2" }, formatted.ConvertAll(a => a.IdString));
			AchievementDetails second = formatted[1];
			Assert.Equal(2, second.Id);
			Assert.Equal("Second", second.Name);
			Assert.Equal("Find the secret", second.Description);
			Assert.True(second.bHidden);
			Assert.False(second.bUnlocked);
			Assert.True(formatted[0].bUnlocked);
			Assert.False(formatted[0].bHidden);

			wrapper.SetAchievementData(null, new List<String> { "ACH_1", "ACH_3", "ACH_4" });
			List<AchievementDetails> listed = wrapper.GetAchievements();
			Assert.Equal(new[] { "ACH_1", "ACH_4" }, listed.ConvertAll(a => a.IdString));
			// ACH_4 gets Id 3 from its third place in the list, even though ACH_3 before it was
			// dropped.
			Assert.Equal(3, listed[1].Id);
		}
	}
}
