/*
 * Describes one lobby: it inherits the lobby's platform id from SteamIdWrapper and adds the user
 * counts, the member list and key/value lobby data. Disposal clears the member collection before
 * the base class releases the id.
 */
using System;
using System.Collections.Generic;

namespace ManagedSteamWrapper
{
	public class LobbyData : SteamIdWrapper
	{
		private Int32 _Index;
		private Int32 _NumUsers;
		private Int32 _MaxUsers;
		/// <summary>
		/// Created empty by the constructor, so it is never null unless a caller assigns null.
		/// </summary>
		private List<Member> _Members;
		private Dictionary<String, String> _Data;

		public Int32 Index {
			get {
				return _Index;
			}
			set {
				_Index = value;
			}
		}

		public Int32 NumUsers {
			get {
				return _NumUsers;
			}
			set {
				_NumUsers = value;
			}
		}

		public Int32 MaxUsers {
			get {
				return _MaxUsers;
			}
			set {
				_MaxUsers = value;
			}
		}

		public List<Member> Members {
			get {
				return _Members;
			}
			set {
				_Members = value;
			}
		}

		public Dictionary<String, String> Data {
			get {
				return _Data;
			}
			set {
				_Data = value;
			}
		}

		/// <summary>
		/// If creating either collection throws, the finally block releases the base id at once
		/// instead of leaving it to the finalizer.
		/// </summary>
		public LobbyData() : base()
		{
			Boolean bCleanException = false;
			try {
				_Members = new List<Member>();
				_Data = new Dictionary<String, String>();
				// Set only after both allocations succeed, which tells the finally block not to
				// dispose.
				bCleanException = true;
			} finally {
				if (!bCleanException) {
				   base.Dispose(true);
				}
			}
		}

		private void Cleanup()
		{
			IDisposable iDisposableMembers = _Members as IDisposable;
			if (iDisposableMembers != null) {
			   iDisposableMembers.Dispose();
			}
		}

		private void Init()
		{
			_Members = new List<Member>();
			_Data = new Dictionary<String, String>();
		}
		
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(Boolean bDisposing)
		{
			if (bDisposing) {
				try {
					Cleanup();
				} finally {
					// Runs inside finally, so the base id is released even when Cleanup throws.
					base.Dispose(true);
				}
			} else {
				base.Dispose (false);
			}
		}
	}
} /* End of namespace ManagedSteamWrapper */
