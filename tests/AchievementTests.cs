/*
 * Checks that AchievementDetails raises PropertyChanged only when a value really changes, and that
 * a change to the image's width or height is reported under the property name Image.
 */
using System;
using System.Collections.Generic;
using ManagedSteamWrapper;
using Xunit;

namespace ManagedSteamWrapper.Tests
{
	public class AchievementTests
	{
		[Fact]
		public void RaisesUnlockedOnlyOnARealChangeAndImageSizeChangesAsImage()
		{
			AchievementDetails details = new AchievementDetails(1, "ACH_1", "First", "Do it", false, false);
			List<String> changes = new List<String>();
			details.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);

			details.bUnlocked = false;
			details.bUnlocked = true;
			details.Image.Width = 64;
			details.Image.Width = 64;
			details.Image.Height = 32;

			Assert.Equal(new[] { "bUnlocked", "Image", "Image" }, changes);
		}
	}
}
