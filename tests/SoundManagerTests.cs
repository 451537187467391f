/*
 * Plays sounds through SoundManager in the "SoundTest" scene, with clips loaded from
 * Resources/Sound/SoundTest. Each play handle's PlayerIndex names the "SoundPlayer_<index>" object
 * whose AudioSource the tests inspect. With a BGM and an SE already playing, another SE gets no
 * player, while a new BGM takes over the BGM's player. The tests also cover master volumes per
 * sound type, pause, restart and faded stop on handles whose player may have been reused, and the
 * finish listener.
 */
using Fenvilor.Sound;
using UnityEngine;
using Xunit;

namespace Fenvilor.Tests
{
    /// <summary>SoundManager in the SoundTest scene (its AudioListener), with the scene's clips.</summary>
    public class SoundManagerTests
    {
        static AudioClip Clip(string name) { return Resources.Load<AudioClip>("Sound/SoundTest/" + name); }

        static AudioSource Source(SoundPlayInfo info) { return App.Find("SoundPlayer_" + info.PlayerIndex).GetComponent<AudioSource>(); }

        [Fact]
        public void TwoPlayersAThirdSeGetsNoneAndANewBgmTakesTheBgmPlayer()
        {
            using (var app = new App("SoundTest"))
            {
                var mgr = SoundManager.Instance;
                var bgm = mgr.Play(new SoundData(SoundType.BGM) { Clip = Clip("se3"), Loop = true });
                var se = mgr.Play(new SoundData(SoundType.SE) { Clip = Clip("se1"), Loop = true });
                Assert.NotEqual(bgm.PlayerIndex, se.PlayerIndex);
                // Play returns null when no player is free for the sound.
                Assert.Null(mgr.Play(SoundData.CreateSe(Clip("se2"))));

                // The new BGM reuses the old BGM's player, after which the old handle reports not
                // playing and the SE carries on.
                var next = mgr.Play(new SoundData(SoundType.BGM) { Clip = Clip("se2"), Loop = true });
                Assert.Equal(bgm.PlayerIndex, next.PlayerIndex);
                Assert.False(mgr.IsPlaying(bgm));
                Assert.True(mgr.IsPlaying(se));
                Assert.Contains("SoundPlayer_" + bgm.PlayerIndex + " [playing se2]", app.Show());
            }
        }

        [Fact]
        public void MasterVolumesReachOnlyThePlayersOfTheirType()
        {
            using (var app = new App("SoundTest"))
            {
                var mgr = SoundManager.Instance;
                // SE master 0.5 times volume 0.8 gives 0.4. The BGM's own volume is left unset and
                // it ends at its master value, 0.25. Setting the jingle master to 0 changes
                // neither.
                mgr.SeMasterVolume = 0.5f;
                var se = mgr.Play(new SoundData(SoundType.SE) { Clip = Clip("se1"), Loop = true, Volume = 0.8f, FadeTime = 1f });
                var bgm = mgr.Play(new SoundData(SoundType.BGM) { Clip = Clip("se3"), Loop = true, FadeTime = 1f });
                // 1.3 s in all lets the one-second fade-ins finish before the volumes are read.
                app.Do("wait 0.3");
                mgr.BgmMasterVolume = 0.25f;
                mgr.JingleMasterVolume = 0f;
                app.Do("wait 1");
                Assert.Equal(0.4f, Source(se).volume, 3);
                Assert.Equal(0.25f, Source(bgm).volume, 3);
            }
        }

        [Fact]
        public void PauseRestartAndAFadedStopActOnTheHandleOnlyWhileItsPlayerHoldsTheSound()
        {
            using (var app = new App("SoundTest"))
            {
                var mgr = SoundManager.Instance;
                var first = mgr.Play(new SoundData(SoundType.SE) { Clip = Clip("se1"), Loop = true });
                // Pause stops the AudioSource, but the manager still reports the handle as
                // playing, and Restart resumes the same source.
                mgr.Pause(first);
                app.Do("wait 0.5");
                Assert.False(Source(first).isPlaying);
                Assert.True(mgr.IsPlaying(first));
                mgr.Restart(first);
                Assert.True(Source(first).isPlaying);

                // Halfway through a 0.6 s fade the source is still playing at a volume between 0.3
                // and 0.6. After 0.7 s in total the handle no longer plays.
                mgr.Stop(first, 0.6f);
                app.Do("wait 0.3");
                Assert.True(Source(first).isPlaying);
                Assert.InRange(Source(first).volume, 0.3f, 0.6f);
                app.Do("wait 0.4");
                Assert.False(mgr.IsPlaying(first));

                var second = mgr.Play(new SoundData(SoundType.SE) { Clip = Clip("se2"), Loop = true });
                Assert.Equal(first.PlayerIndex, second.PlayerIndex);
                // The second sound now holds the first one's player, so Pause and Stop on the old
                // handle leave it playing.
                mgr.Pause(first);
                mgr.Stop(first, 0f);
                app.Do("wait 0.1");
                Assert.True(Source(second).isPlaying);
                Assert.True(mgr.IsPlaying(second));
            }
        }

        [Fact]
        public void AFinishedSoundCallsItsListenerAndAStoppedOneDoesNot()
        {
            using (var app = new App("SoundTest"))
            {
                var mgr = SoundManager.Instance;
                int finished = 0, stopped = 0;
                // The listener of a sound that plays to its end is called once, some time between
                // 0.2 and 0.8 s. Stopping the se3 sound means its listener is never called.
                mgr.Play(SoundData.CreateSe(Clip("se1")), () => finished++);
                mgr.Stop(mgr.Play(SoundData.CreateSe(Clip("se3")), () => stopped++));
                app.Do("wait 0.2");
                Assert.Equal(0, finished);
                app.Do("wait 0.6");
                Assert.Equal(1, finished);
                Assert.Equal(0, stopped);

                // Paused twice, one restart plays it on to its end.
                var paused = mgr.Play(SoundData.CreateSe(Clip("se1")), () => finished++);
                // Two pauses do not stack: one restart plays the sound to its end and the count
                // reaches 2.
                mgr.Pause(paused);
                mgr.Pause(paused);
                mgr.Restart(paused);
                app.Do("wait 0.8");
                Assert.Equal(2, finished);
            }
        }
    }
}
