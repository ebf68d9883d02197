/*
 * Drives the fullscreen form's timer with real pointer moves. A pointer on the screen's bottom row
 * must slide the controls panel fully in. A pointer on the right-hand column must hide the
 * controls and bring the playlist flush against the right edge.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FFMediaPlayer;
using Xunit;

namespace FFPlayer.Tests
{
	public class FullscreenTests
	{
		static void MoveAndWait(Point p)
		{
			Cursor.Position = p;
			// Pumps messages for 800 ms instead of sleeping, so timer ticks and queued input are
			// handled on this thread before the caller asserts.
			DateTime end = DateTime.Now.AddMilliseconds(800);
			while (DateTime.Now < end) {
				Application.DoEvents();
			}
		}

		[Fact]
		public void PointerAtBottomOrSideSlidesTheMatchingPanelIn()
		{
			FullscreenControls controls = new FullscreenControls();
			FullscreenPlaylist playlist = new FullscreenPlaylist();
			FullscreenForm form = new FullscreenForm(controls, playlist);
			Rectangle screen = Screen.PrimaryScreen.Bounds;
			form.Show();
			// Starting from the centre means neither edge panel is triggered when the timer first
			// ticks.
			Cursor.Position = new Point(screen.Width / 2, screen.Height / 2);
			form.StartTimer();

			MoveAndWait(new Point(screen.Width / 2, screen.Bottom - 1));
			Assert.True(controls.IsShown);
			Assert.True(controls.IsVisible);
			Assert.False(playlist.IsShown);
			Assert.Equal(screen.Height - controls.Height, controls.Top);

			MoveAndWait(new Point(screen.Right - 1, screen.Height / 2));
			Assert.False(controls.IsShown);
			Assert.False(controls.IsVisible);
			Assert.True(playlist.IsShown);
			Assert.Equal(screen.Width - playlist.Width, playlist.Left);
			form.StopTimer();
			form.Dispose();
		}
	}
}
