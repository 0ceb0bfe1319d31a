/*
 * Holds an achievement icon's pixel bytes and size. Width and Height raise PropertyChanged only
 * when their value actually changes, and AchievementDetails forwards those events as "Image".
 */
using System;
using System.ComponentModel;

namespace ManagedSteamWrapper
{
	public class AchievementImage : INotifyPropertyChanged {
		private Byte[] data;
		private Int32 width;
		private Int32 height;
		
		/// <summary>
		/// Read-only: no setter is offered for the byte array.
		/// </summary>
		public Byte[] ImageData {
			get {
				return data;
			}
		}
		
		public Int32 Width {
			set {
				// Compares before storing, so writing the same width raises no event.
				Boolean change  = width != value;
				width = value;
				if (change) {
					this.raise_PropertyChanged(this, new PropertyChangedEventArgs("Width"));
				}
			}
			get {
				return width;
			}
		}
		
		public Int32 Height {
			set {
				Boolean change = height != value;
				height = value;
				if (change) {
					this.raise_PropertyChanged(this, new PropertyChangedEventArgs("Height"));
				}
			}
			get {
				return height;
			}
		}

		public virtual event PropertyChangedEventHandler PropertyChanged;

		protected virtual void raise_PropertyChanged (Object sender, PropertyChangedEventArgs e) {
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) {
				handler(sender, e);
			}
		}

		/// <summary>
		/// Raises a notification for any name, for example "ImageData", which has no setter of its
		/// own to raise it.
		/// </summary>
		public void OnPropertyChanged (String info) {
			this.raise_PropertyChanged(this, new PropertyChangedEventArgs(info));
		}
		
		public AchievementImage () {
		}
	}
} /* End of namespace ManagedSteamWrapper */
