/*
 * Owns a fixed pool of SoundPlayer children and routes every play, pause, restart and stop request
 * to them. Init builds the pool once. Play picks a slot by sound type, applies the per-type master
 * volume from SoundVolume, and returns a SoundPlayInfo handle holding the slot index and the data.
 * The handle-based methods act only while that slot still holds equal data, so a handle whose slot
 * has moved on does nothing. The per-type methods filter the pool by PlayType and state. The BGM
 * name is tracked separately from the players.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Fenvilor.Sound
{
    public class SoundManager : MonoBehaviour
    {
        /// <summary>
        /// Pool size, so at most two sounds play at once. With a BGM in slot 0 and an SE in slot 1,
        /// a further SE or Jingle Play finds no idle slot and returns null.
        /// </summary>
        private const int MAX_SOUND_PLAYER = 2;

        /// <summary>
        /// Set by Awake or by the Instance getter. While it is set, any other SoundManager that
        /// wakes destroys its own GameObject.
        /// </summary>
        private static SoundManager instance;

        /// <summary>
        /// Clip name of the last BGM that was given a slot. Only StopAll and StopBGM clear it, so
        /// it stays set when the music ends by itself or is stopped through a handle.
        /// </summary>
        private string playingBgmName = string.Empty;
        private SoundVolume masterVolume = new SoundVolume();
        private List<SoundPlayer> players = new List<SoundPlayer>(MAX_SOUND_PLAYER);

        /// <summary>
        /// Resolves the singleton lazily and prefers an existing scene object over creating one.
        /// When a GameObject is created, Unity runs Awake inside AddComponent, which sets instance
        /// and runs Init before the assignment below.
        /// </summary>
        public static SoundManager Instance
        {
            get
            {
                if (instance == null)
                {
                    // 既にシーン上にインスタンスがあればそれを取得、無ければ生成する
                    SoundManager mgr = FindObjectOfType<SoundManager>();
                    if (mgr == null)
                    {
                        GameObject obj = new GameObject("SoundManager");
                        instance = obj.AddComponent<SoundManager>();
                    }
                    else
                    {
                        instance = mgr;
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Setting stores the BGM factor and passes it to every BGM slot that is not Waiting,
        /// paused and fading slots included, because IsPlaying is false only in Waiting.
        /// SoundPlayer reads the factor whenever it computes AudioSource.volume.
        /// </summary>
        public float BgmMasterVolume
        {
            get { return masterVolume.BgmVolume; }
            set
            {
                masterVolume.BgmVolume = value;
                var playersInPlay = players.Where(player => player.IsPlaying && player.PlayType == SoundType.BGM);
                foreach (var player in playersInPlay)
                {
                    player.SetVolume(masterVolume.BgmVolume);
                }
            }
        }

        /// <summary>
        /// Same pattern as BgmMasterVolume, applied to SE slots.
        /// </summary>
        public float SeMasterVolume
        {
            get { return masterVolume.SeVolume; }
            set
            {
                masterVolume.SeVolume = value;
                var playersInPlay = players.Where(player => player.IsPlaying && player.PlayType == SoundType.SE);
                foreach (var player in playersInPlay)
                {
                    player.SetVolume(masterVolume.SeVolume);
                }
            }
        }

        /// <summary>
        /// Same pattern as BgmMasterVolume, applied to Jingle slots.
        /// </summary>
        public float JingleMasterVolume
        {
            get { return masterVolume.JingleVolume; }
            set
            {
                masterVolume.JingleVolume = value;
                var playersInPlay = players.Where(player => player.IsPlaying && player.PlayType == SoundType.Jingle);
                foreach (var player in playersInPlay)
                {
                    player.SetVolume(masterVolume.JingleVolume);
                }
            }
        }

        /// <summary>
        /// Keeps the first SoundManager. A later one destroys its GameObject and returns before
        /// Init, so only the surviving manager builds a pool.
        /// </summary>
        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }

            if (instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Init();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Init()
        {
            // Places the manager at the scene's AudioListener position. The loop below copies that
            // position to each player.
            gameObject.transform.position = FindObjectOfType<AudioListener>().transform.position;

            // Each SoundPlayer is a child GameObject whose own Awake adds the AudioSource and
            // enters Waiting. List order gives the index stored in SoundPlayInfo.
            for (int i = 0; i < MAX_SOUND_PLAYER; i++)
            {
                GameObject obj = new GameObject("SoundPlayer_" + i);
                obj.transform.parent = gameObject.transform;
                obj.transform.position = gameObject.transform.position;

                players.Add(obj.AddComponent<SoundPlayer>());
            }
        }

        /// <summary>
        /// 音を再生する
        /// </summary>
        /// <param name="data">再生する音情報</param>
        /// <param name="listener">再生完了時に実行する処理</param>
        /// <returns>再生情報、nullの場合は再生できない状態を表す</returns>
        public SoundPlayInfo Play(SoundData data, Action listener = null)
        {
            SoundPlayInfo info = null;

            SoundPlayer player = null;

            // 再生先のPlayerを探す
            switch (data.PlaySoundType)
            {
                // BGM reuses the first slot whose PlayType is BGM, even if it is paused or fading,
                // so a new BGM replaces the old one instead of taking a second slot. Otherwise it
                // takes the first idle slot.
                case SoundType.BGM:
                    player = players.Find(a => a.PlayType == SoundType.BGM);
                    if (player == null)
                    {
                        player = players.Find(a => !a.IsPlaying);
                    }
                    // The name is recorded only when a player takes the music.
                    if (player != null)
                    {
                        playingBgmName = data.Clip.name;
                    }
                    break;
                case SoundType.SE:
                    // SE takes only an idle slot, so it never cuts off a running sound.
                    player = players.Find(a => !a.IsPlaying);
                    break;
                case SoundType.Jingle:
                    // Jingle uses the same idle-slot search as SE.
                    goto case SoundType.SE;
            }

            // もしプレイヤーが空だったら返して終了
            if (player == null) return null;

            // Volume must be set before Play, which multiplies it into AudioSource.volume. For
            // example, a master SE volume of 0.5 and a data volume of 0.8 give 0.4.
            player.SetVolume(masterVolume.GetVolume(data));
            // The listener runs only when a Playing slot's source stops on its own. Stop and
            // fade-outs send the slot to Waiting, which drops the listener without calling it.
            player.SetOnCompletionListener(listener);
            player.Play(data);

            // IndexOf gives 0 or 1, the slot's position in the pool.
            info = new SoundPlayInfo(players.IndexOf(player), data);

            return info;
        }

        public void Pause(SoundPlayInfo info)
        {
            // Only the data needs checking: Waiting and Pausing both ignore Pause.
            if (players[info.PlayerIndex].EqualData(info.PlayData))
            {
                players[info.PlayerIndex].Pause();
            }
        }

        public void PauseAll()
        {
            foreach (var player in players)
            {
                player.Pause();
            }
        }

        private void Pause(IEnumerable<SoundPlayer> players)
        {
            foreach (var player in players)
            {
                player.Pause();
            }
        }

        public void PauseBGM()
        {
            var playersInPlay = players.Where(player => player.IsPlaying && player.PlayType == SoundType.BGM);
            // Already-paused BGM slots also pass the IsPlaying filter; Pausing ignores the second
            // Pause.
            Pause(playersInPlay);
        }

        public void PauseSE()
        {
            var playersInPlay = players.Where(player => player.IsPlaying && player.PlayType == SoundType.SE);
            Pause(playersInPlay);
        }

        public void PauseJingle()
        {
            var playersInPlay = players.Where(player => player.IsPlaying && player.PlayType == SoundType.Jingle);
            Pause(playersInPlay);
        }

        public void Restart(SoundPlayInfo info)
        {
            var target = players[info.PlayerIndex];
            // Besides matching data, the slot must be Pausing; the other states ignore Restart
            // anyway.
            if (target.EqualData(info.PlayData) && target.IsPausing)
            {
                target.Restart();
            }
        }

        private void Restart(IEnumerable<SoundPlayer> pausingPlayers)
        {
            foreach (var player in pausingPlayers)
            {
                player.Restart();
            }
        }

        public void RestartAll()
        {
            // Each paused slot returns to the state it was paused in, such as FadeIn.
            var pausingPlayers = players.Where(player => player.IsPausing);
            Restart(pausingPlayers);
        }

        public void RestartBGM()
        {
            var pausingPlayers = players.Where(player => player.IsPausing && player.PlayType == SoundType.BGM);
            Restart(pausingPlayers);
        }

        public void RestartSE()
        {
            var pausingPlayers = players.Where(player => player.IsPausing && player.PlayType == SoundType.SE);
            Restart(pausingPlayers);
        }
        
        public void RestartJingle()
        {
            var pausingPlayers = players.Where(player => player.IsPausing && player.PlayType == SoundType.Jingle);
            Restart(pausingPlayers);
        }
        
        /// <summary>
        /// A fadeTime above zero fades out from the current volume, and zero or below stops at
        /// once. Either way the slot ends in Waiting without calling its listener.
        /// </summary>
        public void Stop(SoundPlayInfo info, float fadeTime = 0f)
        {
            if (players[info.PlayerIndex].EqualData(info.PlayData))
            {
                players[info.PlayerIndex].Stop(fadeTime);
            }
        }

        public void Stop(int playerIndex, float fadeTime = 0f)
        {
            // Out-of-range indexes are ignored.
            if (playerIndex < 0 || playerIndex >= players.Count) return;

            players[playerIndex].Stop(fadeTime);
        }

        public void StopAll(float fadeTime)
        {
            playingBgmName = string.Empty;

            // Slots already in Waiting treat Stop as a no-op.
            foreach (var player in players)
            {
                player.Stop(fadeTime);
            }
        }

        private void Stop(IEnumerable<SoundPlayer> players, float fadeTime)
        {
            foreach (var player in players)
            {
                player.Stop(fadeTime);
            }
        }

        public void StopBGM(float fadeTime)
        {
            playingBgmName = string.Empty;

            // Filtering on IsPlaying skips Waiting slots; paused and fading BGM slots are still
            // stopped.
            var playersInPlay = players.Where(player => player.IsPlaying && player.PlayType == SoundType.BGM);
            Stop(playersInPlay, fadeTime);
        }

        public void StopSE(float fadeTime)
        {
            var playersInPlay = players.Where(player => player.IsPlaying && player.PlayType == SoundType.SE);
            Stop(playersInPlay, fadeTime);
        }
        
        public void StopJingle(float fadeTime)
        {
            var playersInPlay = players.Where(player => player.IsPlaying && player.PlayType == SoundType.Jingle);
            Stop(playersInPlay, fadeTime);
        }

        public bool IsPlaying(SoundPlayInfo info)
        {
            // True also for paused and fading slots, as long as the slot still holds the handle's
            // data.
            return players[info.PlayerIndex].EqualData(info.PlayData) && players[info.PlayerIndex].IsPlaying;
        }

        public bool IsPlaying(int playerIndex)
        {
            // Returns false for an out-of-range index rather than indexing the list.
            if (playerIndex < 0 || playerIndex >= players.Count) return false;

            return players[playerIndex].IsPlaying;
        }

        public string GetPlayingBGMName()
        {
            return playingBgmName;
        }
    }
}
