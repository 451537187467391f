/*
 * Wraps one AudioSource and drives it with a state machine of nested SoundPlayerState classes:
 * Waiting, Playing, Pausing, FadeIn and FadeOut. The public methods and Update forward to the
 * current state. A state changes the machine by assigning player.playerState, so every transition
 * happens during a call into the current state. The factor set by SetVolume is multiplied with the
 * data's own volume whenever a state writes AudioSource.volume. Entering Waiting clears the type,
 * data and listener that PlayType, EqualData and IsPlaying report on.
 */
using UnityEngine;
using System;

namespace Fenvilor.Sound
{
    /// <summary>
    /// クラスが音を鳴らす際のラッパークラス。
    /// </summary>
    public class SoundPlayer : MonoBehaviour
    {
        private SoundData playData;

        /// <summary>
        /// Current state. IsPlaying and IsPausing compare its exact runtime type, so subclasses of
        /// these states would not match.
        /// </summary>
        private SoundPlayerState playerState;
        private SoundPlayInfo playInfo;
        /// <summary>
        /// Master factor from SoundManager. Play and FadeIn multiply it by the data's Volume.
        /// </summary>
        private float volume;
        private Action completionListener;

        private SoundType playType;
        public SoundType PlayType { get { return playType; } }

        /// <summary>
        /// 再生中かを表すフラグ
        /// </summary>
        public bool IsPlaying { get { return !playerState.GetType().Equals(typeof(Waiting)); } }

        /// <summary>
        /// 再生停止中かを表すフラグ
        /// </summary>
        public bool IsPausing { get { return playerState.GetType().Equals(typeof(Pausing)); } }

        /// <summary>
        /// 再生完了時に指定するリスナー
        /// </summary>
        public interface IOnCompletionListener
        {
            /// <summary>
            /// 再生完了時に動作する処理
            /// </summary>
            void OnCompletion();
        }

        /// <summary>
        /// The AudioSource must exist before the Waiting constructor runs, because the base state
        /// constructor caches it. Starting in Waiting makes a new player count as idle.
        /// </summary>
        void Awake()
        {
            gameObject.AddComponent<AudioSource>();
            gameObject.GetComponent<AudioSource>().playOnAwake = false;
            playerState = new Waiting(this);
        }

        /// <summary>
        /// 音を再生する
        /// </summary>
        /// <param name="data"></param>
        public void Play(SoundData data)
        {
            // Position moves only when the data asks for it; otherwise the player keeps its last
            // position.
            if (data.UsePosition)
            {
                transform.position = data.Position;
            }
            // Type and data are set before the state runs, because FadeIn reads playData.Volume
            // every frame.
            playType = data.PlaySoundType;
            playData = data;
            // Every state, Waiting included, uses the base Play, so calling Play on a busy player
            // restarts it with the new data.
            playerState.Play(data);
        }


        /// <summary>
        /// 再生の一時停止
        /// </summary>
        public void Pause()
        {
            playerState.Pause();
        }

        /// <summary>
        /// 再生の再開
        /// </summary>
        public void Restart()
        {
            playerState.Restart();
        }

        /// <summary>
        /// 再生の停止
        /// </summary>
        /// <param name="fadeTime">フェードアウトにかける時間</param>
        public void Stop(float fadeTime)
        {
            playerState.Stop(fadeTime);
        }

        /// <summary>
        /// Soundプレイヤー内のボリュームを設定する
        /// </summary>
        /// <param name="volume"></param>
        public void SetVolume(float volume)
        {
            this.volume = volume;
        }

        void Update()
        {
            // Drives fades and end detection once per frame with the frame's elapsed seconds.
            playerState.Update(Time.deltaTime);
        }

        /// <summary>
        /// 自分が持つ再生情報とインスタンスを比較する
        /// </summary>
        /// <param name="data">比べたい対象の再生情報</param>
        public bool EqualData(SoundData data)
        {
            // playData is null once the player is back in Waiting, so a handle for a finished
            // sound no longer matches.
            return data.Equals(playData);
        }

        /// <summary>
        /// 再生完了時に動作する処理をセットする
        /// </summary>
        /// <param name="listener"></param>
        public void SetOnCompletionListener(Action listener)
        {
            completionListener = listener;
        }

        /// <summary>
        /// サウンドの状態を管理する
        /// </summary>
        private abstract class SoundPlayerState
        {
            protected SoundPlayer player;
            protected AudioSource source;
            
            public SoundPlayerState(SoundPlayer player)
            {
                this.player = player;
                this.source = player.GetComponent<AudioSource>();
            }

            public virtual void Play(SoundData data)
            {
                var source = player.GetComponent<AudioSource>();

                source.loop = data.Loop;
                source.clip = data.Clip;
                source.volume = player.volume * data.Volume;
                source.pitch = data.Pitch;

                // With a positive FadeTime, playback starts at volume 0 and enters FadeIn, and
                // Delay is not used. Otherwise a Delay above zero schedules playback with
                // PlayDelayed, and the state becomes Playing.
                if (data.FadeTime > 0f)
                {
                    source.volume = 0f;
                    source.Play();
                    player.playerState = new FadeIn(player, data.FadeTime);
                }
                else
                {
                    if (data.Delay > 0)
                    {
                        source.PlayDelayed(data.Delay);
                    }
                    else
                    {
                        source.Play();
                    }
                    player.playerState = new Playing(player);
                }
            }

            public virtual void Pause()
            {
                player.GetComponent<AudioSource>().Pause();
                // Pausing remembers this state so Restart can return to it. For example, pausing
                // mid-FadeIn resumes that same fade with its elapsed time kept.
                player.playerState = new Pausing(player, this);
            }

            public virtual void Restart()
            {
            }

            /// <summary>
            /// A fade-out starts from the source's current volume; a zero fade stops at once.
            /// </summary>
            public virtual void Stop(float fadeTime)
            {
                if (fadeTime > 0f)
                {
                    player.playerState = new FadeOut(player, fadeTime);
                }
                else
                {
                    source.Stop();
                    player.playerState = new Waiting(player);
                }
            }

            public virtual void Update(float deltaTime)
            {
            }
        }

        private class Waiting : SoundPlayerState
        {
            public Waiting(SoundPlayer player)
                : base(player)
            {
                // Clearing the listener here means a sound ended by Stop or a fade never reports
                // completion.
                player.playType = SoundType.None;
                player.playData = null;
                player.completionListener = null;
            }

            /// <summary>
            /// An idle player has nothing to pause, resume, stop or update.
            /// </summary>
            public override void Pause()
            {
            }

            public override void Restart()
            {
            }

            public override void Stop(float fadeTime)
            {
            }

            public override void Update(float deltaTime)
            {
            }
        }

        private class Playing : SoundPlayerState
        {
            public Playing(SoundPlayer player)
                : base(player)
            {
            }

            public override void Update(float deltaTime)
            {
                // A looping source keeps isPlaying true, so a looping sound never reaches the
                // completion step.
                if (source.isPlaying) return;

                // 再生終了
                if (player.completionListener != null)
                {
                    // The listener is called once, before the switch to Waiting clears it.
                    player.completionListener();
                }
                // A listener that started another sound on this player keeps it.
                if (player.playerState == this)
                {
                    player.playerState = new Waiting(player);
                }
            }
        }

        /// <summary>
        /// Pausing keeps the empty base Update, so the paused source is not mistaken for a finished
        /// sound.
        /// </summary>
        private class Pausing : SoundPlayerState
        {
            /// <summary>
            /// State restored by Restart.
            /// </summary>
            SoundPlayerState beforeState;

            public Pausing(SoundPlayer player, SoundPlayerState before)
                : base(player)
            {
                this.beforeState = before;
            }

            /// <summary>
            /// Already paused: a second Pause keeps the state to return to.
            /// </summary>
            public override void Pause()
            {
            }

            public override void Restart()
            {
                player.GetComponent<AudioSource>().Play();
                player.playerState = beforeState;
            }
        }

        private class FadeIn : SoundPlayerState
        {
            private float fadeTime;
            private float proccessTime;

            public FadeIn(SoundPlayer player, float fadeTime)
                : base(player)
            {
                this.fadeTime = fadeTime;
            }

            /// <summary>
            /// Volume ramps up linearly. With fadeTime 2, factor 1 and data volume 0.8, per is 0.25
            /// after 0.5 s, giving a volume of 0.2. Once the elapsed time reaches fadeTime, per is
            /// exactly 1 and the state becomes Playing.
            /// </summary>
            public override void Update(float deltaTime)    
            {
                float per = 0f;
                proccessTime += deltaTime;
                if (proccessTime >= fadeTime)
                {
                    per = 1f;
                }
                else
                {
                    per = proccessTime / fadeTime;
                }

                float currentVolume = player.volume * player.playData.Volume * per;
                player.GetComponent<AudioSource>().volume = currentVolume;

                if (per == 1f)
                {
                    player.playerState = new Playing(player);
                }
            }
        }

        private class FadeOut : SoundPlayerState
        {
            private float fadeTime;
            private float proccessTime;
            private float startVolume;

            public FadeOut(SoundPlayer player, float fadeTime)
                : base(player)
            {
                this.fadeTime = fadeTime;

                // Captured once, so the fade runs from the volume at the moment Stop was called.
                startVolume = player.GetComponent<AudioSource>().volume;
            }

            /// <summary>
            /// Volume ramps down linearly. A startVolume of 0.8 with fadeTime 1 gives 0.6 after
            /// 0.25 s. When the elapsed time reaches fadeTime, per is 0, the source stops and the
            /// player returns to Waiting.
            /// </summary>
            public override void Update(float deltaTime)
            {
                float per = 0f;
                proccessTime += deltaTime;
                if (proccessTime >= fadeTime)
                {
                    per = 0f;
                }
                else
                {
                    per = 1f - proccessTime / fadeTime;
                }

                float currentVolume = startVolume * per;
                player.GetComponent<AudioSource>().volume = currentVolume;

                if (per == 0f)
                {
                    source.Stop();
                    player.playerState = new Waiting(player);
                }
            }
        }
    }
}
