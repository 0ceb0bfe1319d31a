/*
 * Exercises the process-wide Logger through real files in fresh temporary folders. The tests cover
 * caching messages while no log file can be opened and moving an existing log aside under a name
 * built from its last write time. They also cover pruning old logs down to ten and switching from
 * one log file to another.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ManagedSteamWrapper;
using Xunit;

// The Logger and the Steamworks stand-in are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ManagedSteamWrapper.Tests
{
	public class LoggerTests
	{
		static String NewFolder()
		{
			return Directory.CreateTempSubdirectory("logger-test-").FullName;
		}

		[Fact]
		public void CachesMessagesUntilAFileCanBeOpened()
		{
			String dir = NewFolder();
			// The missing subfolder is never created, so opening this file fails and the message
			// is held in memory.
			Logger.SetLogFileName(Path.Combine(dir, "missing", "first.log"));
			Logger.Log("cached message");
			// Replaying into a second file that can't be opened either must cache again, not loop.
			Assert.True(Task.Run(() => Logger.SetLogFileName(Path.Combine(dir, "missing", "second.log"))).Wait(5000));
			String logPath = Path.Combine(dir, "app.log");
			Logger.SetLogFileName(logPath);

			Assert.Contains("cached message", File.ReadAllText(logPath));
		}

		[Fact]
		public void MovesAnExistingLogAsideAndPrunesOldLogsPastTen()
		{
			String dir = NewFolder();
			String logPath = Path.Combine(dir, "app.log");
			File.WriteAllText(logPath, "previous run");
			File.SetLastWriteTime(logPath, new DateTime(2024, 3, 5, 7, 8, 9));
			Logger.SetLogFileName(logPath);
			Assert.Equal("previous run", File.ReadAllText(Path.Combine(dir, "app-old-2024.03.05-07.08.09.log")));

			String otherDir = NewFolder();
			String otherPath = Path.Combine(otherDir, "app.log");
			// Eleven old logs plus the one moved aside make twelve matching files, so pruning has
			// to delete two to leave ten.
			for (Int32 i = 0; i < 11; ++i) {
				File.WriteAllText(Path.Combine(otherDir, String.Format("app-old-2020.01.01-00.00.{0:00}.log", i)), "old");
			}
			File.WriteAllText(otherPath, "previous run");
			Logger.SetLogFileName(otherPath);
			Assert.Equal(10, Directory.GetFiles(otherDir, "app-old-*.log").Length);
		}

		[Fact]
		public void ANewFileNameShutsDownTheOldFileAndLogsToTheNewOne()
		{
			String dir = NewFolder();
			String firstPath = Path.Combine(dir, "first.log");
			String secondPath = Path.Combine(dir, "second.log");
			// second.log exists and can't be moved aside, because its old-log name is taken.
			File.WriteAllText(secondPath, "previous run");
			File.SetLastWriteTime(secondPath, new DateTime(2024, 3, 5, 7, 8, 9));
			File.WriteAllText(Path.Combine(dir, "second-old-2024.03.05-07.08.09.log"), "taken");
			Logger.SetLogFileName(firstPath);
			Logger.Log("one");
			Logger.SetLogFileName(secondPath);
			Logger.Log("two");

			String first = File.ReadAllText(firstPath);
			Assert.Contains("one", first);
			// Switching names shuts the first file down, which writes its closing line into it.
			Assert.Contains("Shutting down cleanly.", first);
			Assert.DoesNotContain("two", first);
			String second = File.ReadAllText(secondPath);
			// The failed move is reported in the new file, not in the old one.
			Assert.Contains("Could not move old log file", second);
			Assert.Contains("two", second);
		}
	}
}
