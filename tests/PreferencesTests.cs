/*
 * Checks three things. The Preferences dialog shows the values held in static Settings, writes
 * edits straight back and raises VideoSizingChanged when a value changes but not while
 * UpdatePreferences fills it. The OpenPreferences key opens the dialog from a running player.
 * RegisterExtensions marks audio extensions as audio in the registry.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using FFMediaPlayer;
using Microsoft.Win32;
using Xunit;

namespace FFPlayer.Tests
{
	public class PreferencesTests
	{
		/// <summary>
		/// Depth-first search that matches a control's Tag string, not its Name, and returns the
		/// first match or null.
		/// </summary>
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

		/// <summary>
		/// Runs once before any test in the class, so the dialog and players built here find an
		/// install path.
		/// </summary>
		static PreferencesTests()
		{
			Install.WriteInstallPath();
		}

		[Fact]
		public void ShowsCurrentSettingsAndWritesChangesBack()
		{
			Settings.VideoSizingWindowed = VideoSizing.Crop;
			Settings.SeekStepSize = 7;
			Settings.UseYUV = false;
			Preferences preferences = new Preferences(new Localizer());
			bool sizingChanged = false;
			preferences.VideoSizingChanged += delegate { sizingChanged = true; };
			preferences.UpdatePreferences();
			ComboBox sizing = (ComboBox)Find(preferences, "VideoSizingWindowed");
			Assert.Equal(VideoSizing.Crop, sizing.SelectedItem);
			Assert.Equal(7, ((NumericUpDown)Find(preferences, "SeekStepSize")).Value);
			Assert.False(sizingChanged);

			// Each edit is written to Settings at once, with no OK or Apply step.
			sizing.SelectedItem = VideoSizing.Stretch;
			((CheckBox)Find(preferences, "UseYUV")).Checked = true;
			Assert.Equal(VideoSizing.Stretch, Settings.VideoSizingWindowed);
			Assert.True(Settings.UseYUV);
			Assert.True(sizingChanged);
			preferences.Dispose();
		}

		[Fact]
		public void OpenPreferencesKeyShowsTheDialogWithCurrentValues()
		{
			FFMediaPlayer.FFPlayer player = new FFMediaPlayer.FFPlayer(new string[0]);
			try
			{
				Settings.SeekStepSize = 9;
				player.KeyDown(player, new KeyEventArgs(Settings.KeySettings.OpenPreferences));
				// Single requires exactly one open Preferences form, the one the key opened.
				Preferences preferences = Application.OpenForms.OfType<Preferences>().Single();
				Assert.True(preferences.Visible);
				Assert.Equal(9, ((NumericUpDown)Find(preferences, "SeekStepSize")).Value);
			}
			finally
			{
				// One remote object per process: the next player in this run publishes its own.
				player.MediaRemote.Unregister();
			}
		}

		[Fact]
		public void RegisterGivesAudioExtensionsTheAudioType()
		{
			Settings.AudioExensions = ".wav";
			Settings.RegisterExtensions();
			using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(".wav"))
				Assert.Equal("audio", key.GetValue("PerceivedType"));
		}
	}
}
