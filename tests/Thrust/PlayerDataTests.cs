/*
 * Checks per-pad saved settings and the profile list. The first test saves pad four's volumes,
 * score sharing, control mode and rumble, then lets pad four take the menu. It checks that the
 * audio categories and shared options took those values, and that a hint turned off is stored for
 * pad four alone; finally puts the shared options back. The second test adds names, saves the list
 * and reloads it.
 */
using Microsoft.Xna.Framework;
using Thrust.Source;
using Xunit;
using static Tests.TestEnvironment;

namespace Tests.Thrust
{
    public class PlayerDataTests
    {
        [Fact]
        public void TheActivePlayersSettingsAreLoadedAppliedAndSavedWhenChanged()
        {
            // Reading Game ensures the single game exists before storage is used.
            Assert.NotNull(TestEnvironment.Game);
            PersistentPlayerData saved = null;
            PersistentPlayerData.Load(PlayerIndex.Four, ref saved);
            Assert.Equal(PlayerIndex.Four, saved.GetPlayerId());
            saved.SoundVolume = 0.25f;
            saved.MusicVolume = 0.5f;
            saved.ShowGlobalScores = false;
            saved.ControlMode = GameWork.OptionsData.ControlModeType.STICK_MODE;
            saved.UseRumble = false;
            saved.Save();

            var options = GameWork.Instance.Options;
            try
            {
                // Pad four pressing A becomes the active player, and its saved data is applied.
                Play("Pad4.A", "Pad4.B");

                Assert.Equal(PlayerIndex.Four, TestEnvironment.Game.ActivePlayer);
                Assert.Equal(0.25f, TestEnvironment.Game.AudioEngine.GetCategory("Default").Volume);
                Assert.Equal(0.5f, TestEnvironment.Game.AudioEngine.GetCategory("Music").Volume);
                Assert.False(options.ShowSharedScores);
                // Pad four is index 3 in the options.
                Assert.Equal(GameWork.OptionsData.ControlModeType.STICK_MODE, options.GetControlMode(3));
                Assert.False(options.GetControlRumble(3));

                // No Save call follows, yet the reload sees the change, so DisableHint stores it
                // at once.
                GameWork.Instance.PlayerData.DisableHint("Textures\\hint_controls");
                PersistentPlayerData reloaded = null;
                PersistentPlayerData.Load(PlayerIndex.Four, ref reloaded);
                Assert.True(reloaded.IsHintDisabled("Textures\\hint_controls"));
                Assert.Equal(0.25f, reloaded.SoundVolume);

                PersistentPlayerData other = null;
                PersistentPlayerData.Load(PlayerIndex.Two, ref other);
                // Pad two's data is separate, so its hint stays on.
                Assert.False(other.IsHintDisabled("Textures\\hint_controls"));
            }
            finally
            {
                // The options are shared by all tests, so they are reset here whether or not the
                // checks passed.
                options.ShowSharedScores = true;
                options.SetControlMode(3, GameWork.OptionsData.ControlModeType.TRIGGERS_REVERSED);
                options.SetControlRumble(3, true);
            }
        }

        [Fact]
        public void TheProfileListIsSavedAndLoadedAgain()
        {
            Assert.NotNull(TestEnvironment.Game);
            GameWork.Instance.LoadProfiles();
            // The name carries the current count, so each run adds a name not yet in the list and
            // the first AddName succeeds.
            string ann = "Ann" + GameWork.Instance.Profiles.m_names.Count;
            Assert.True(GameWork.Instance.Profiles.AddName(ann));
            // A name already present is refused.
            Assert.False(GameWork.Instance.Profiles.AddName(ann));
            Assert.True(GameWork.Instance.Profiles.AddName("Bob"));
            Assert.True(GameWork.Instance.SaveProfiles());

            Assert.True(GameWork.Instance.LoadProfiles());
            // Bob, added last, comes first after reloading, followed by the Ann name.
            Assert.Equal(new[] { "Bob", ann }, GameWork.Instance.Profiles.m_names.GetRange(0, 2));
        }
    }
}
