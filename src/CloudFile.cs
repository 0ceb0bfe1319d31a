/*
 * Plain holder for one cloud file's position in a listing, its name and its size.
 */
using System;

namespace ManagedSteamWrapper
{
	public class CloudFile
	{
		private String _Name;
		private Int32 _Size;
		private Int32 _Index;
		
		public String Name {
			get {
				return _Name;
			}
			set {
				_Name = value;
			}
		}
		
		public Int32 Size {
			get {
				return _Size;
			}
			set {
				_Size = value;
			}
		}
		
		public Int32 Index {
			get {
				return _Index;
			}
			set {
				_Index = value;
			}
		}
		
		/// <summary>
		/// Stores the arguments unchecked, so null names and any size or index are accepted as
		/// given.
		/// </summary>
		public CloudFile(Int32 inIndex, String inName, Int32 inSize)
		{
			_Index = inIndex;
			_Name = inName;
			_Size = inSize;
		}

	}
} /* End of namespace ManagedSteamWrapper */
