/*
 * Checks the loading scene's first screen: its version and log-in texts, the remembered nickname
 * and the menu music. It then checks that clicking another language icon changes the texts, moves
 * the selection border and stores the choice in PlayerPrefs.
 */
using Hellmade.Sound;
using UnityEngine;
using Xunit;

namespace Embattle.Tests
{
    /// <summary>The start: the loading scene with the log-in screen and the language choice.</summary>
    public class StartTests
    {
        [Fact]
        public void StartShowsVersionLogInTextLastNicknameAndPlaysMenuMusic()
        {
            Game.Start("LoadingScene", "English", "Alice");

            Assert.Equal("v0.2", Game.Text("Canvas/Version"));
            Assert.Equal("PLAY", Game.Text("Canvas/Auth/LogInButton/Text"));
            Assert.Equal("Enter your name...", Game.Text("Canvas/Auth/Title"));
            Assert.Equal("Alice", Game.Text("Canvas/Auth/NameField/Text"));
            Audio music = SoundManager.GetAudio(GameResource.Instance.musicClipsCollection.mainMenuMusic);
            // The null check turns a missing audio into a failed assert rather than an exception.
            Assert.True(music != null && music.playing);
        }

        [Fact]
        public void ClickOnOtherLanguageIconChangesTextsAndSelection()
        {
            Game.Start("LoadingScene", "English");
            Assert.True(Game.IsActive("Canvas/Languages/English/Border"));
            Assert.False(Game.IsActive("Canvas/Languages/Russian/Border"));

            Assert.True(EngineLoop.Click("Canvas/Languages/Russian"));
            // The texts and borders are read only after one fixed-step frame has run past the
            // click.
            EngineLoop.RunFrames(1, EngineLoop.FixedStep);

            Assert.Equal("ИГРАТЬ", Game.Text("Canvas/Auth/LogInButton/Text"));
            Assert.Equal("Введите имя...", Game.Text("Canvas/Auth/Title"));
            Assert.True(Game.IsActive("Canvas/Languages/Russian/Border"));
            Assert.False(Game.IsActive("Canvas/Languages/English/Border"));
            Assert.Equal("Russian", PlayerPrefs.GetString("selectedLanguage"));
        }
    }
}
