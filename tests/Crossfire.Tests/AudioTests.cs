using System.IO;
using UnityEngine;
using Xunit;

namespace Crossfire.Tests
{
	public class AudioTests
	{
		// A data folder whose profile 0 ("ACE") has the given extra playerprefs lines.
		static string Profile(params string[] lines)
		{
			string data = GameHost.NewDataFolder();
			// Lines are key, type letter and value, tab-separated, as the PlayerPrefs file holds
			// them. With no extra lines the file ends in a blank line, which the loader skips for
			// having fewer than three fields.
			File.WriteAllText(Path.Combine(data, "playerprefs.txt"), "0PROFILE_NAME\ts\tACE\n" + string.Join("\n", lines) + "\n");
			return data;
		}

		// Boots on the main menu and waits until it takes input.
		static CrossfireGame Start(string data)
		{
			CrossfireGame game = GameHost.Boot(data);
			GameHost.Frames(40);
			Assert.Equal(GameState.GS_MAIN_MENU, game.game_state);
			return game;
		}

		static CrossfireGame OpenPlayer(string data)
		{
			CrossfireGame game = Start(data);
			Tap(KeyCode.RightArrow);
			// Press rather than Tap, since this changes screen and needs settling time.
			GameHost.Press(KeyCode.Return);
			Assert.Equal(GameState.GS_MUSIC_PLAYER, game.game_state);
			return game;
		}

		static AudioSource Music(CrossfireGame game)
		{
			return game.game_manager.audio_layer_script.music_source;
		}

		static string Shown(CrossfireGame game, int element)
		{
			return game.ui_manager[1].ui_element[element].display_string;
		}

		// A press inside one screen, where no settling time is needed.
		static void Tap(KeyCode key)
		{
			Input.HostPress(key);
			GameHost.Frames(2);
		}

		static void Hold(KeyCode key, int frames)
		{
			// Runs the same number of frames as the hold: 60 frames is one second.
			Input.HostHold(key, frames);
			GameHost.Frames(frames);
		}

		/// <summary>
		/// Three downs and Return open the options from the main menu; then downs picks the row
		/// that Return toggles. Callers use 4 for music and 3 for sound effects.
		/// </summary>
		static void OpenOptionsAndToggle(int downs)
		{
			Tap(KeyCode.DownArrow);
			Tap(KeyCode.DownArrow);
			Tap(KeyCode.DownArrow);
			GameHost.Press(KeyCode.Return);
			for (int i = 0; i < downs; i++) Tap(KeyCode.DownArrow);
			GameHost.Press(KeyCode.Return);
		}

		[Fact]
		public void BoughtMusicPlayerNamesEveryTrackAndPlaysPausesAndSkips()
		{
			CrossfireGame game = OpenPlayer(Profile("0UNLOCK2\tb\t1"));
			AudioLayer audio = game.audio;
			Assert.Equal("CHAPTER 1", Shown(game, game.ui_mp_track));
			// The player opens on track 0 without playing it.
			Assert.Same(audio.music_clips[0], Music(game).clip);
			Assert.False(Music(game).isPlaying);
			Tap(KeyCode.Return);
			Assert.True(Music(game).isPlaying);
			Assert.Equal("PAUSE", Shown(game, game.menu_ui[1]));
			// Paused for 30 frames, the track time must not move, to one decimal place.
			float t = Music(game).time;
			Tap(KeyCode.Return);
			Assert.False(Music(game).isPlaying);
			GameHost.Frames(30);
			Assert.Equal(t, Music(game).time, 1);

			// names[i] is the track shown after i + 1 steps forward; the last step wraps back to
			// CHAPTER 1, so the list fits NUM_TRACKS of 9. Track 5 reads ??? until chapter six is
			// reached, as the last test shows.
			string[] names = { "CHAPTER 2", "CHAPTER 3", "CHAPTER 4", "CHAPTER 5", "???", "MAIN MENU", "ENDING", "STORY", "CHAPTER 1" };
			// Right selects skip-forward; each Return then steps one track on.
			Tap(KeyCode.RightArrow);
			for (int i = 0; i < AudioLayer.NUM_TRACKS; i++)
			{
				Tap(KeyCode.Return);
				Assert.Equal(names[i], Shown(game, game.ui_mp_track));
				Assert.Same(audio.music_clips[(i + 1)%AudioLayer.NUM_TRACKS], Music(game).clip);
				Assert.True(Music(game).isPlaying);
			}
			// Back two controls to skip-back; from track 0 one step back wraps to the last track,
			// 8.
			Tap(KeyCode.LeftArrow);
			Tap(KeyCode.LeftArrow);
			Tap(KeyCode.Return);
			Assert.Equal("STORY", Shown(game, game.ui_mp_track));
			Assert.Same(audio.music_clips[8], Music(game).clip);
		}

		[Fact]
		public void HoldingForwardAndRewindMovesTheTrackTime()
		{
			CrossfireGame game = OpenPlayer(Profile("0UNLOCK2\tb\t1"));
			// Skips to track 1 so the track is playing before the seek.
			Tap(KeyCode.RightArrow);
			Tap(KeyCode.Return);
			Tap(KeyCode.DownArrow);
			Assert.Equal(4, game.menu_selection);
			float t = Music(game).time;
			// 60 frames at 1/60 s is one second held, which must move the track 15 to 25 seconds
			// on.
			Hold(KeyCode.Return, 60);
			Assert.InRange(Music(game).time, t + 15f, t + 25f);
			// Right moves the selection down to 3, the rewind.
			Tap(KeyCode.RightArrow);
			Assert.Equal(3, game.menu_selection);
			// 30 frames back leaves it between 5 and 15 seconds past t.
			Hold(KeyCode.Return, 30);
			Assert.InRange(Music(game).time, t + 5f, t + 15f);
			// Two more seconds back would pass the start; the time stops at 0, not below.
			Hold(KeyCode.Return, 120);
			Assert.InRange(Music(game).time, 0f, 0.1f);
		}

		[Fact]
		public void SlidersChangeFilterAndPitchUntilResetOrLeaving()
		{
			CrossfireGame game = OpenPlayer(Profile("0UNLOCK2\tb\t1"));
			AudioLayer audio = game.audio;
			Tap(KeyCode.Return);
			Tap(KeyCode.DownArrow);
			Tap(KeyCode.DownArrow);
			// Two downs reach the filter slider; a second held left must lower the cutoff into
			// 100..5000 Hz.
			Hold(KeyCode.LeftArrow, 60);
			Assert.InRange(audio.music_filter.cutoffFrequency, 100f, 5000f);
			Tap(KeyCode.DownArrow);
			// Half a second held right raises the pitch from 1 to 1.5.
			Hold(KeyCode.RightArrow, 30);
			Assert.Equal(1.5f, Music(game).pitch, 2);
			Tap(KeyCode.DownArrow);
			// The row below the pitch slider resets both sliders.
			Tap(KeyCode.Return);
			Assert.Equal(1f, Music(game).pitch);
			Assert.Equal(AudioLayer.CUTOFF_OPEN, audio.music_filter.cutoffFrequency);

			Tap(KeyCode.UpArrow);
			// Same rate down: 1 to 0.5 in 30 frames.
			Hold(KeyCode.LeftArrow, 30);
			Assert.Equal(0.5f, Music(game).pitch, 2);
			GameHost.Press(KeyCode.Escape);
			GameHost.Frames(10);
			Assert.Equal(GameState.GS_MAIN_MENU, game.game_state);
			// Clip 6 is the MAIN MENU track (names[5] above); leaving also puts the pitch back to
			// 1.
			Assert.Same(audio.music_clips[6], Music(game).clip);
			Assert.Equal(1f, Music(game).pitch);
		}

		[Fact]
		public void MusicOffInOptionsStopsItAcrossARestartAndOnStartsItAgain()
		{
			string data = Profile();
			CrossfireGame game = Start(data);
			Assert.True(Music(game).isPlaying);
			OpenOptionsAndToggle(4);
			Assert.False(Music(game).isPlaying);
			GameHost.Press(KeyCode.Escape);

			// This boots again on the same data folder, so the off setting must have reached
			// playerprefs.txt.
			game = Start(data);
			Assert.False(game.audio.music_enabled);
			Assert.False(Music(game).isPlaying);
			OpenOptionsAndToggle(4);
			Assert.True(Music(game).isPlaying);
			// Back on, the menu plays clip 6, the MAIN MENU track.
			Assert.Same(game.audio.music_clips[6], Music(game).clip);
		}

		[Fact]
		public void MusicPlayerPlaysWithMusicOffAndStopsAgainOnLeaving()
		{
			// With OPT_MUSIC off the player still plays when asked; leaving keeps the option off
			// and stops the music.
			CrossfireGame game = OpenPlayer(Profile("0UNLOCK2\tb\t1", "0OPT_MUSIC\tb\t0"));
			Tap(KeyCode.Return);
			Assert.True(Music(game).isPlaying);
			GameHost.Press(KeyCode.Escape);
			Assert.Equal(GameState.GS_MAIN_MENU, game.game_state);
			Assert.False(game.audio.music_enabled);
			Assert.False(Music(game).isPlaying);
		}

		[Fact]
		public void SoundEffectsOffSilencesTheCuesAcrossARestart()
		{
			string data = Profile();
			CrossfireGame game = Start(data);
			// one_shot_count is static, so it is compared with saved counts rather than with zero.
			int cues = AudioSource.one_shot_count;
			OpenOptionsAndToggle(3);
			// Cues sound while effects are still on, so the count rises up to the toggle; after
			// it, none may.
			Assert.True(AudioSource.one_shot_count > cues);
			cues = AudioSource.one_shot_count;
			// Moving and leaving with effects off must add no cue.
			Tap(KeyCode.DownArrow);
			GameHost.Press(KeyCode.Escape);
			Assert.Equal(cues, AudioSource.one_shot_count);

			// After the restart the setting comes from playerprefs.txt: reaching the unlocks
			// screen adds no cue.
			game = Start(data);
			Tap(KeyCode.DownArrow);
			GameHost.Press(KeyCode.Return);
			Assert.Equal(GameState.GS_UNLOCKS, game.game_state);
			Assert.Equal(cues, AudioSource.one_shot_count);
		}

		[Fact]
		public void EpilogueTrackIsNamedOnceChapterSixIsReached()
		{
			CrossfireGame game = OpenPlayer(Profile("0UNLOCK2\tb\t1", "0MODE_WAVE_5\ti\t1"));
			// Left selects skip-back; four steps back from track 0 go 8, 7, 6, 5.
			Tap(KeyCode.LeftArrow);
			for (int i = 0; i < 4; i++) Tap(KeyCode.Return);
			Assert.Equal(5, game.mp_track);
			// With 0MODE_WAVE_5 set, track 5 is named EPILOGUE instead of ???.
			Assert.Equal("EPILOGUE", Shown(game, game.ui_mp_track));
		}
	}
}
