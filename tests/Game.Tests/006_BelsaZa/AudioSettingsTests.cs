using System;
using System.IO;
using BelsaZa;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// Options and audio: muting music and sounds in the options mutes the playlists and the mixer
	/// through AudioSettingsManager, and the next start of the game, reading the saved local
	/// settings, mutes them again.
	/// </summary>
	[Collection("Engine")]
	public class AudioSettingsTests
	{
		private readonly string mRoot;

		public AudioSettingsTests()
		{
			mRoot = TestEngine.Reset("AudioSettingsTests");
		}

		// A start of the game as far as the audio goes: the context, then the manager of the
		// "Sounds" scene, which applies the settings at its Start.
		private void StartGame()
		{
			TestEngine.WaitForSaves();
			EngineHost.Reset(mRoot);
			// A new process: the mixer plays until told otherwise.
			MasterAudio.MixerMuted = false;
			MasterAudio.PlaylistsMuted = false;
			TestGame.Start();
			new GameObject("AudioSettingsManager").AddComponent<AudioSettingsManager>();
			EngineHost.Step();
			Assert.True(AudioSettingsManager.IsInitialized);
		}

		[Fact]
		public void MutedMusicAndSoundStayMutedAfterARestart()
		{
			StartGame();
			Assert.False(MasterAudio.PlaylistsMuted);
			Assert.False(MasterAudio.MixerMuted);

			var options = new OptionsModel();
			options.ToggleMusic(false);
			options.ToggleSound(false);
			Assert.True(MasterAudio.PlaylistsMuted);
			Assert.True(MasterAudio.MixerMuted);
			// Closing the options saves them.
			options.SaveLocalSettings();

			StartGame();
			Assert.True(MasterAudio.PlaylistsMuted);
			Assert.True(MasterAudio.MixerMuted);

			// Music back on, sound still off.
			new OptionsModel().ToggleMusic(true);
			Assert.False(MasterAudio.PlaylistsMuted);
			Assert.True(MasterAudio.MixerMuted);
		}
	}
}
