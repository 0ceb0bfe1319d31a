using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace ManagedSteamWrapper
{
	/// <summary>
	/// Static logger for the whole process. Messages logged before a usable file exists are cached
	/// and replayed once a file name is set.
	/// </summary>
	public class Logger
	{
		private static List<String> PendingLogWrites;
		private static StreamWriter LogStream;
		private static String LogFileName;
		public static void SetLogFileName (String filename)
		{
			Debug.Assert (filename != null && filename.Length > 0);
			
			// Setting the same name again does nothing, so the open stream and any older copies
			// are left alone.
			if (LogFileName != filename) {
				if (LogFileName != null) {
					Logger.Log ("Requested log file rename from " + LogFileName + " to " + filename + ". Shutting down and setting new log file...");
					Shutdown ();	
					LogFileName = null;
				}
				// Runs while LogFileName is null, so a failure message logged from here is cached
				// instead of reopening the old file or writing into the file being moved away.
				CheckForExistingLogFile (filename);

				LogFileName = filename;
				
				// Replays the cached messages in their original order. Log caches them again, in a
				// new list, if the new file still cannot be opened.
				if (PendingLogWrites != null && PendingLogWrites.Count > 0) {
					List<String> pendingLogWrites = PendingLogWrites;
					PendingLogWrites = null;
					for (Int32 i = 0; i < pendingLogWrites.Count; ++i) {
						Logger.Log (pendingLogWrites[i]);
					}
				}	
			}
		}
		
		public static void Log (String str)
		{			
			// The file is opened lazily on the first write. StreamWriter truncates an existing
			// file, which is why SetLogFileName moves the old one aside first.
			if (LogStream == null) {	
				if (LogFileName != null) {
					try {
						LogStream = new StreamWriter (LogFileName);
						LogStream.AutoFlush = true;
					} catch (Exception) {
						LogStream = null;
					}
				}
				
				// If the open fails, the message is cached and the open is retried on the next
				// call.
				if ((LogFileName == null) || (LogStream == null)) {
					if (PendingLogWrites == null) {
						PendingLogWrites = new List<String> ();	
					}
					Console.WriteLine ("[{0}] Asked to log something without having a valid log file to write to, so caching the message. Message: {1}", GetNowString (), str);
					PendingLogWrites.Add (str);
				}
			}
			
			if (LogStream != null) {
				Console.WriteLine ("[{0}] Log: {1}", GetNowString (), str);
				LogStream.WriteLine (String.Format ("[{0}] {1}", GetNowString (), str));
			}
		}
		
		public static void Shutdown ()
		{	
			// Logged before closing, so this message still reaches the file.
			Log ("Shutting down cleanly.");
			if (LogStream != null) {
				LogStream.Close ();
				LogStream = null;
			}
		}

		private Logger ()
		{
		}

		private static String GetNowString ()
		{
			return DateTime.Now.ToShortDateString () + " " + DateTime.Now.ToLongTimeString ();
		}

		private static void CheckForExistingLogFile (String filename)
		{
			if (File.Exists (filename)) {
				//Move it.
				DateTime dt = File.GetLastWriteTime (filename);
				String basename = Path.GetFileNameWithoutExtension (filename);
				String extension = Path.GetExtension (filename);
				// Example: app.log last written 2024-03-05 07:08:09 becomes
				// app-old-2024.03.05-07.08.09.log in the log's own folder, where DeleteOldLogs
				// looks for it.
				String movedPath = Path.Combine (Path.GetDirectoryName (filename), String.Format ("{0}-old-{1:0000}.{2:00}.{3:00}-{4:00}.{5:00}.{6:00}{7}", basename, dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, extension));
				try {
					File.Move (filename, movedPath);
				} catch (System.Exception e) {
					Log ("Could not move old log file '" + filename + "' to '" + movedPath + "', so it's going to get stomped. Failure reason: " + e.Message);
				}
				DeleteOldLogs (filename);
			}
		}

		private static void DeleteOldLogs (String filename)
		{
			String basename = Path.GetFileNameWithoutExtension (filename);
			String extension = Path.GetExtension (filename);

			String dir = Path.GetDirectoryName (filename);
			if (dir == null || dir.Length == 0) {
				dir = ".";
			}
			
			// Keeps the first 10 matches in the order GetFiles returns them and deletes the rest.
			// That order is not guaranteed to be by date.
			String[] oldFiles = Directory.GetFiles (dir, basename + "-old-*" + extension);
			if (oldFiles.Length > 10) {
				for (Int32 i = 10; i < oldFiles.Length; ++i) {
					try {
						File.Delete (oldFiles[i]);
					} catch (System.Exception e) {
						Log ("Could not delete old log file '" + oldFiles[i] + "' because: " + e.Message);
					}
				}	
			}
		}
	}
} /* End of namespace ManagedSteamWrapper */
