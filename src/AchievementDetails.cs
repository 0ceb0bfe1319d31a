/*
 * Holds one achievement's id, text, unlock and hidden flags and icon for data binding. It raises
 * PropertyChanged when the unlock state flips or when its icon reports a change. The constructor
 * creates the icon and subscribes to it, so a Width or Height change on that image reaches this
 * object's listeners as a change to "Image". The other setters store their value without raising
 * anything.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace ManagedSteamWrapper
{
	public class AchievementDetails : INotifyPropertyChanged
	{
		private Int32 _Id;
		private Boolean _bUnlocked;
		private String _IdString;
		private String _Name;
		private String _Description;
		private Boolean _bHidden;
		private AchievementImage _Image;
		
		public Int32 Id {
			get {
				return _Id;
			}
			set {
				_Id = value;
			}
		}
		
		public String IdString {
			get {
				return _IdString;
			}
			set {
				_IdString = value;
			}
		}
		
		public String Name {
			get {
				return _Name;
			}
			set {
				_Name = value;
			}
		}
		
		public String Description {
			get {
				return _Description;
			}
			set {
				_Description = value;
			}
		}
		
		public AchievementImage Image {
			get {
				return _Image;
			}
			set {
				_Image = value;
			}
		}
		
		public Boolean bHidden {
			// U1 marshals the flag as a single byte, the same as the matching constructor
			// parameter.
			[return : MarshalAs(UnmanagedType.U1)]
			get {
				return _bHidden;
			}
			[param : MarshalAs(UnmanagedType.U1)]
			set {
				_bHidden = value;
			}
		}
		
		public Boolean bUnlocked {
			[return : MarshalAs(UnmanagedType.U1)]
			get {
				return _bUnlocked;
			}
			[param : MarshalAs(UnmanagedType.U1)]
			set {
				// Compares before storing, so assigning the current value raises nothing: false
				// then true raises once, and a second true raises nothing.
				Boolean change = _bUnlocked != value;
				_bUnlocked = value;
				if (change) {
					this.raise_PropertyChanged(this, new PropertyChangedEventArgs("bUnlocked"));
				}
			}
		}

		public virtual event PropertyChangedEventHandler PropertyChanged;

		protected virtual void raise_PropertyChanged (Object sender, PropertyChangedEventArgs e) {
			// Copied to a local so that a subscriber removed on another thread between the null
			// check and the call cannot leave the call with a null handler.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) {
				handler(sender, e);
			}
		}

		/// <summary>
		/// Lets outside code raise a notification for any property name, including the ones whose
		/// setters stay silent.
		/// </summary>
		public void OnPropertyChanged (String info) {
			this.raise_PropertyChanged(this, new PropertyChangedEventArgs(info));
		}
		
		public AchievementDetails (Int32 inId, String inIdString, String inName, String inDescription, [MarshalAs(UnmanagedType.U1)] Boolean inUnlocked, [MarshalAs(UnmanagedType.U1)] Boolean inHidden) 
		{
			_Id = inId;
			_IdString = inIdString;
			_Name = inName;
			_Description = inDescription;
			_bUnlocked = inUnlocked;
			_bHidden = inHidden;
			AchievementImage image = new AchievementImage();
			_Image = image;
			// Subscribes only to the image created here.
			image.PropertyChanged += new PropertyChangedEventHandler(this.OnImageChanged);
		}
		
		/// <summary>
		/// Renames every image notification to "Image", so listeners do not learn whether Width or
		/// Height changed.
		/// </summary>
		public void OnImageChanged (Object sender, PropertyChangedEventArgs e) {
			this.raise_PropertyChanged(this, new PropertyChangedEventArgs("Image"));
		}
	}
} /* End of namespace ManagedSteamWrapper */
