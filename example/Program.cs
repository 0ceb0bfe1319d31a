/*
 * Runs the wrapper end to end. Main opens a log file, subscribes console printers to the wrapper's
 * delegates and connects with InitSteam. Once connected, it seeds achievements and posts events
 * through SteamStub, requests stats, waits for them and lists the achievements. The wrapper is
 * disposed before the logger shuts down, and the exit code reports whether the connection came up.
 */
using System;
using System.Threading;
using ManagedSteamWrapper;

namespace ManagedSteamWrapper.Example
{
	/// <summary>
	/// Connects through SteamWrapper, plays the host's part on the Steamworks stand-in and prints
	/// what arrives. Without SteamAppId (or ./steam_appid.txt) InitSteam fails and it stops.
	/// </summary>
	static class Program
	{
		static Int32 Main()
		{
			Logger.SetLogFileName("example.log");
			// The stats delegate sets this event and may run on another thread, so Main can block
			// here until a stats result arrives.
			ManualResetEventSlim statsReceived = new ManualResetEventSlim();
			SteamWrapper steam = new SteamWrapper("ACH_{0}", null);
			steam.StatsDelegates += bSuccess => { Console.WriteLine("Stats received: {0}", bSuccess); statsReceived.Set(); };
			steam.LobbyListDelegates += count => Console.WriteLine("Lobby list received: {0} lobbies", count);
			steam.AchievementIconDelegates += (id, iconId) => Console.WriteLine("Achievement icon received: {0}, icon {1}", id, iconId);

			Boolean bConnected = steam.InitSteam(480);
			Logger.Log(String.Format("InitSteam: {0}, NeedsToRestart: {1}", bConnected, steam.NeedsToRestart()));
			if (bConnected) {
				SteamStub.SteamStub_AddAchievement("ACH_1", "First Steps", "Start a new game", false, true);
				SteamStub.SteamStub_AddAchievement("ACH_2", "Explorer", "Visit every map", false, false);
				SteamStub.SteamStub_AddAchievement("ACH_3", "Secret", "Find the hidden room", true, false);
				SteamStub.SteamStub_PostLobbyListReceived(2);
				SteamStub.SteamStub_PostAchievementIconReceived("ACH_1", 42);

				Console.WriteLine("RequestStats: {0}", steam.RequestStats());
				// This returns false after five seconds without stats, but the result is ignored
				// and the listing goes ahead anyway.
				statsReceived.Wait(5000);
				foreach (AchievementDetails achievement in steam.GetAchievements()) {
					Console.WriteLine("{0} {1}: {2} - {3} (unlocked: {4}, hidden: {5})", achievement.Id, achievement.IdString, achievement.Name, achievement.Description, achievement.bUnlocked, achievement.bHidden);
				}
			}
			steam.Dispose();
			Logger.Shutdown();
			return bConnected ? 0 : 1;
		}
	}
} /* End of namespace ManagedSteamWrapper */
