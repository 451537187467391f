/*
 * Drives Scenes.MortormanMode through the App harness, moving game time forward with "wait"
 * commands and reading private fields by name through App.Field. Each static property reads its
 * singleton or scene object again on every use, so an assertion sees the current frame and not an
 * earlier value. Until is the shared wait loop. The scene tests follow a run from rail-frame
 * capture through the departure chime, lever gear changes, the tunnel at the end of a zone, and
 * the DTMF, horn, light and back controls. The last three tests check StationNameList, the
 * departure movie names and queue, and IRModeSoundSet indexing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenvilor.Sound;
using UnityEngine;
using Xunit;

namespace Fenvilor.Tests
{
    public class MotormanTests
    {
        static goTrackScene Track { get { return goTrackScene.Instance; } }

        /// <summary>
        /// The field name is passed as a string, so renaming _trackScroll in goTrackScene only
        /// fails when this property is read, not at compile time.
        /// </summary>
        static float Scroll { get { return App.Field<float>(Track, "_trackScroll"); } }

        static Framework.goFadeManager Fade { get { return Framework.goFadeManager.Instance; } }

        /// <summary>
        /// The scene is searched again on each read, and the first IRModeSoundManager found is
        /// returned.
        /// </summary>
        static IRModeSoundManager Announce { get { return UnityEngine.Object.FindObjectOfType<IRModeSoundManager>(); } }

        /// <summary>
        /// An AudioSource keeps its assigned clip after playback ends, so this names the last clip
        /// given to "AnnounceSound", not proof that it is still sounding.
        /// </summary>
        static string Playing { get { return App.Find("AnnounceSound").GetComponent<AudioSource>().clip.name; } }

        /// <summary>
        /// Destroyed trees compare equal to null under Unity's overloaded ==, and the departure
        /// test relies on this to spot removed trees in an older list.
        /// </summary>
        static List<GameObject> Trees() { return App.Find("Tree").GetComponentsInChildren<goTTreeObj>().Select(t => t.gameObject).ToList(); }

        /// <summary>Runs the game a tenth of a second at a time until the condition holds.</summary>
        static void Until(App app, Func<bool> condition, float seconds)
        {
            // The condition is checked before each 0.1 s step, so a condition that already holds
            // costs no wait, and seconds = 4 allows about 40 steps.
            for (float t = 0; t < seconds && !condition(); t += 0.1f) app.Do("wait 0.1");
            // The condition is evaluated once more here, so running out of time fails the test
            // instead of returning quietly.
            Assert.True(condition());
        }

        [Fact]
        public void TheRunCapturesItsRailFramesDepartsWaitsForTheChimeThenFollowsTheLever()
        {
            using (var app = new App(Scenes.MortormanMode))
            {
                // After one second the run has captured ten rail frames, closed the indicator,
                // entered the Run sequence and picked background 1.
                app.Do("wait 1");
                Assert.Equal(10, App.Field<List<Texture>>(Track, "_capTexList").Count);
                Assert.True(app.Printed("android: indicator dismiss"));
                // _sequenceNo is stored as an int, so it is cast to the enum to compare with Run.
                Assert.Equal(goTrackScene.eSequenceNo.Run, (goTrackScene.eSequenceNo)App.Field<int>(Track, "_sequenceNo"));
                Assert.Equal(1, goPlayerData.Instance.GetBgNo());

                Until(app, Announce.IsPlayingAnnounce, 1);
                Assert.Equal("chime02a", Playing);
                // Scroll is sampled while the chime plays and must be the same one second later,
                // which shows the track does not move before the announcement ends.
                float waiting = Scroll;
                app.Do("wait 1");
                Assert.Equal(waiting, Scroll);
                Until(app, () => !Announce.IsPlayingAnnounce(), 4);

                goTrain train = Track.GetTrain();
                List<GameObject> before = Trees();
                Texture frame = App.Field<Material>(Track, "_bgMaterial").GetTexture("_MultipleTexture");
                // Lever 0 brings gear ratio 2 and a speed of 100 within three seconds, and trees
                // and background frames start to be replaced.
                app.Do("slide Lever 0", "wait 3");
                Assert.Equal(2, train.GetGearRatio());
                Assert.Equal(100f, train.GetSpeed());
                Assert.True(Scroll > 0);
                // At least one tree from before departure has been destroyed, and the next line
                // finds at least one tree that was not there before.
                Assert.Contains(before, t => t == null);
                Assert.Contains(Trees(), t => !before.Contains(t));
                Assert.NotEqual(frame, App.Field<Material>(Track, "_bgMaterial").GetTexture("_MultipleTexture"));
                Assert.StartsWith("CapTex_", Track._usedMaterial.GetTexture("_MultipleTexture").name);

                // Lever 1 sets gear 1 at once, but speed eases down: above 50 after 0.1 s, and
                // exactly 50 two seconds later.
                app.Do("slide Lever 1", "wait 0.1");
                Assert.Equal(1, train.GetGearRatio());
                Assert.True(train.GetSpeed() > 50f);
                app.Do("wait 2");
                Assert.Equal(50f, train.GetSpeed());
                // Lever 2 sets gear 0, and two seconds are enough for speed to reach 0.
                app.Do("slide Lever 2", "wait 2");
                Assert.Equal(0, train.GetGearRatio());
                Assert.Equal(0f, train.GetSpeed());
            }
        }

        [Fact]
        public void EachZoneEndsInATunnelWhoseWhiteExitChangesTheMapAndTheRouteCountsTheStation()
        {
            using (var app = new App(Scenes.MortormanMode))
            {
                // 4.5 s covers the opening chime (up to one second to start and four to end)
                // before lever 0 sets the train moving.
                app.Do("wait 4.5", "slide Lever 0");
                // Halfway through the first section the depot index is still 0. It becomes 1 once
                // the fade at the tunnel entrance starts.
                Until(app, () => goRouteManager.Instance.GetSectionPer() > 0.5f, 15);
                Assert.Equal(0, goRouteManager.Instance.GetDepotIndex());

                Until(app, () => Fade.IsFading(), 12);
                Assert.Equal(1, goRouteManager.Instance.GetDepotIndex());
                // While inside the tunnel the background number is 17, no trees remain and the
                // section fraction starts again below 0.1.
                Until(app, () => goPlayerData.Instance.GetBgNo() == 17, 2);
                Assert.Empty(Trees());
                Assert.True(goRouteManager.Instance.GetSectionPer() < 0.1f);

                // Once _tunnel clears, the background changes to one of the four numbers listed,
                // and the chime for the next station plays.
                Until(app, () => App.Field<bool>(Track, "_tunnel") == false, 12);
                Until(app, () => goPlayerData.Instance.GetBgNo() != 17, 2);
                Assert.Contains(goPlayerData.Instance.GetBgNo(), new[] { 6, 9, 11, 13 });
                Assert.True(Announce.IsPlayingAnnounce());
                Assert.Equal("chime02a", Playing);
                // 0.6 s after the chime, the announce source has moved on to clip "9".
                app.Do("wait 0.6");
                Assert.Equal("9", Playing);
                Until(app, () => !Fade.IsFading(), 1);
            }
        }

        [Fact]
        public void AnnouncementsHornLightAndBack()
        {
            using (var app = new App(Scenes.MortormanMode))
            {
                // Dtmf5 is tapped while the opening announcement is still playing. It replays
                // chime02a and sets isPlayingAutoSound.
                Until(app, Announce.IsPlayingAnnounce, 2);
                app.Do("tap Dtmf5");
                Assert.Equal("chime02a", Playing);
                Assert.True(App.Field<bool>(Track, "isPlayingAutoSound"));
                // Dtmf2 clears isPlayingAutoSound and, after 0.6 s, plays run_2a. Dtmf3 replaces
                // it at once with no wait.
                app.Do("tap Dtmf2", "wait 0.6");
                Assert.False(App.Field<bool>(Track, "isPlayingAutoSound"));
                Assert.Equal("run_2a", Playing);
                app.Do("tap Dtmf3");
                Assert.Equal("run_3", Playing);

                app.Do("tap HornButton");
                // The horn clip is looked for on any playing AudioSource in the scene, not on the
                // announce source.
                Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip != null && a.clip.name == "23");
                // Each LightButton tap toggles whether a "LightImage" object exists, so App.Find
                // returns it after the first tap and null after the second.
                app.Do("tap LightButton");
                Assert.NotNull(App.Find("LightImage"));
                app.Do("tap LightButton");
                Assert.Null(App.Find("LightImage"));

                // Back followed by No keeps the scene and removes the popup clone. Back followed
                // by Yes reaches Menu within 0.2 s.
                app.Do("tap BackButton", "tap NoButton", "wait 0.2");
                Assert.Equal(Scenes.MortormanMode, app.Scene);
                Assert.Null(App.Find("TemplatePopupCanvas(Clone)"));
                app.Do("tap BackButton", "tap YesButton", "wait 0.2");
                Assert.Equal(Scenes.Menu, app.Scene);
            }
        }

        [Fact]
        public void TheDepartureStationScrollsItsShownPassengersAndNoImageOfTheSharedUiMaterial()
        {
            using (var app = new App(Scenes.MortormanMode))
            {
                app.Do("wait 1");
                var station = App.Field<goStationOperationBase>(Track, "_stationOperation");
                // PeopleGroupOut is looked up under the station object (the true argument goes to
                // FindDeep unexplained).
                GameObject shown = station.gameObject.FindDeep("PeopleGroupOut", true);
                float x = shown.transform.localPosition.x;
                // Scroll(0.1f) moves the group by 100 local units on x, i.e. 1000 units per unit
                // of scroll, and is compared to three decimal places.
                station.Scroll(0.1f);
                Assert.Equal(x + 100f, shown.transform.localPosition.x, 3);
                station.StartPeopleAnimation();
                Assert.True(shown.GetComponent<Animator>().GetBool("Lamp"));

                // Both the station and the spot indicator end the first second with empty
                // _imageList fields.
                Assert.Empty(App.Field<List<UnityEngine.UI.Image>>(station, "_imageList"));
                Assert.Empty(App.Field<List<UnityEngine.UI.Image>>(App.Field<goUISpotIndicator>(Track, "_spotIndicator"), "_imageList"));
            }
        }

        [Fact]
        public void StationNamesWalkBounceAndReverse()
        {
            // With three names, five Next calls walk 0,1,2,1,0,1, bouncing at both ends instead of
            // wrapping.
            var names = new List<StationName> { new StationName(), new StationName(), new StationName() };
            var list = new StationNameList(names);
            var walk = new List<int> { list.Index };
            for (int i = 0; i < 5; i++)
            {
                list.Next();
                walk.Add(list.Index);
            }
            Assert.Equal(new[] { 0, 1, 2, 1, 0, 1 }, walk);
            // After that walk IsUp reports false. Reverse then flips direction, so the next step
            // goes from 1 to 0, the first entry.
            Assert.False(list.IsUp());
            list.Reverse();
            list.Next();
            Assert.Equal(0, list.Index);
            Assert.True(list.IsFirst());
            // Last jumps to index 2, and Get returns that same StationName instance, not a copy.
            list.Last();
            Assert.True(list.IsLast());
            Assert.Same(names[2], list.Get());

            // With one name, Next stays at index 0.
            var single = new StationNameList(new List<StationName> { names[0] });
            single.Next();
            Assert.Equal(0, single.Index);
        }

        [Fact]
        public void DepartureMoviesAreNamedByTrainTypeAndQueuedUntilUsedUp()
        {
            // Each file name combines a letter for the train type (a to d for the four types
            // checked) with a two-digit number for the movie kind: Open 00, GetOff 01, GetOn 02,
            // Close 03, Departure 04.
            Assert.Equal("mov_a_00.mp4", new DepartureMovieFile(TrainType.Hokkaido).Open);
            Assert.Equal("mov_b_01.mp4", new DepartureMovieFile(TrainType.Shinkansen).GetOff);
            Assert.Equal("mov_c_02.mp4", new DepartureMovieFile(TrainType.Tokkyuu).GetOn);
            Assert.Equal("mov_d_03.mp4", new DepartureMovieFile(TrainType.Tsuukin).Close);
            Assert.Equal("mov_d_04.mp4", new DepartureMovieFile(TrainType.Tsuukin).Departure);

            // FileName is the current entry. Next returns true while it can move to a later entry,
            // and false at the last one.
            var queue = new DepartureMovieList();
            queue.Add("a");
            queue.Add("b");
            Assert.Equal("a", queue.FileName);
            Assert.True(queue.Next());
            Assert.Equal("b", queue.FileName);
            Assert.False(queue.Next());
            // A name added after the queue ran out becomes the current FileName.
            queue.Add("c");
            Assert.Equal("c", queue.FileName);
        }

        [Fact]
        public void ASoundSetGivesItsFirstSoundForAnIndexOutOfRange()
        {
            // The App scene is opened so that Resources.Load can find the sound set asset.
            using (new App(Scenes.MortormanMode))
            {
                var set = Resources.Load<IRModeSoundSet>("Data/Sounds/MotormanMode/NextAnnounce10");
                Assert.Equal(5, set.Count);
                Assert.Equal("next_02", set.Get(2).Clip.name);
                // Indexes past either end, 5 for a set of five or -1, return the same entry as
                // index 0.
                Assert.Same(set.Get(0), set.Get(5));
                Assert.Same(set.Get(0), set.Get(-1));
            }
        }
    }
}
