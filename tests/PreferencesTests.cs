using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FFMediaPlayer;
using Microsoft.Win32;
using Xunit;

namespace FFPlayer.Tests
{
	public class PreferencesTests
	{
		static Control Find(Control parent, string name)
		{
			foreach (Control c in parent.Controls)
			{
				Control found = (c.Tag as string) == name ? c : Find(c, name);
				if (found != null)
					return found;
			}
			return null;
		}

		static Preferences Open()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			Directory.CreateDirectory(Path.Combine(dir, "Skins"));
			Registry.Users.CreateSubKey(@".DEFAULT\SOFTWARE\DraneRa\FFPlayer").SetValue("InstallPath", dir);
			return new Preferences(new Localizer());
		}

		[Fact]
		public void ShowsCurrentSettingsAndWritesChangesBack()
		{
			Settings.VideoSizingWindowed = VideoSizing.Crop;
			Settings.SeekStepSize = 7;
			Settings.UseYUV = false;
			Preferences preferences = Open();
			bool sizingChanged = false;
			preferences.VideoSizingChanged += delegate { sizingChanged = true; };
			preferences.UpdatePreferences();
			ComboBox sizing = (ComboBox)Find(preferences, "VideoSizingWindowed");
			Assert.Equal(VideoSizing.Crop, sizing.SelectedItem);
			Assert.Equal(7, ((NumericUpDown)Find(preferences, "SeekStepSize")).Value);
			Assert.False(sizingChanged);

			sizing.SelectedItem = VideoSizing.Stretch;
			((CheckBox)Find(preferences, "UseYUV")).Checked = true;
			Assert.Equal(VideoSizing.Stretch, Settings.VideoSizingWindowed);
			Assert.True(Settings.UseYUV);
			Assert.True(sizingChanged);
			preferences.Dispose();
		}
	}
}
