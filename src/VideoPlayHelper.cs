/*
 * Wraps a MediaPlayerCtrl so callers can load a file, get ready and end notifications, and control
 * playback. Play(path) sets three callbacks on the player before loading: on ready the player
 * starts, the first frame raises OnVideoReady and the end raises OnVideoEnd. The nested
 * AndroidVideoPlayHelper drives a Java video activity instead. It pulls encoded frames into a
 * Texture2D once per frame, through a coroutine started on the player.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using Fenvilor;
using Fenvilor.Udp;

public class VideoPlayHelper {
    MediaPlayerCtrl player;

    public event Action OnVideoReady;

    public event Action OnVideoEnd;

    /// <summary>
    /// Only the player is kept; the target image is not stored.
    /// </summary>
    public VideoPlayHelper(MediaPlayerCtrl player, RawImage target) {
        this.player = player;
    }

    public void Destroy() {
    }

    public bool IsPlaying {
        get {
            return player.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING;
        }
    }

    public int GetDuration() {
        return player.GetDuration();
    }

    public int GetSeekPosition() {
        return player.GetSeekPosition();
    }
    
    public void Play(string path) {
        // The callbacks are assigned, not added, so each Play(path) replaces those of an earlier
        // call. They are set before Load, so a ready signal raised during Load already finds them.
        player.OnReady = delegate {
            player.Play();
        };

        player.OnVideoFirstFrameReady = delegate {
            if(OnVideoReady != null) {
                OnVideoReady();
            }
        };

        player.OnEnd = delegate {
            if(OnVideoEnd != null) {
                OnVideoEnd();
            }
        };

        player.Load(path);
    }

    /// <summary>
    /// Resumes the video already loaded; it loads nothing.
    /// </summary>
    public void Play() {
        player.Play();
    }

    public void Pause() {
        player.Pause();
    }

    public void SeekTo(int seek) {
        player.SeekTo(seek);
    }

    public void Stop() {
        player.Stop();
    }

    private class AndroidVideoPlayHelper {
        public Action OnReady;
        public Action OnVideoFirstFrameReady;
        public Action OnEnd;
        AndroidJavaObject videoActivity;
        MediaPlayerCtrl.MEDIAPLAYER_STATE state;
        Texture2D texture;
        string videoPath;
        MediaPlayerCtrl player;
        Coroutine updateCoroutine; 

        bool isFirst;

        Action seekEvent;

        int duration;

        /// <summary>
        /// Registers the Java callbacks for first frame and end, then initialises the activity with
        /// the texture's native ID so the Java side draws into it. The state starts as NOT_READY.
        /// </summary>
        public AndroidVideoPlayHelper(MediaPlayerCtrl player, Texture2D texture) {
            state = MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY;
            this.texture = texture;

            videoActivity = new AndroidJavaObject("com.P2PCam.VideoActivity");
            videoActivity.Call("setOnVideoFirstFrameReadyListener", new AndroidJavaRunnable(() => {
                if(OnVideoFirstFrameReady != null) {
                    OnVideoFirstFrameReady();
                }
            }));
            videoActivity.Call("setOnEndListener", new AndroidJavaRunnable(() => {
                if(OnEnd != null) {
                    OnEnd();
                }
            }));
            videoActivity.Call("init", texture.GetNativeTextureID());
            this.player = player;
        }

        public void Destroy() {
            StopUpdateCoroutine();
            videoActivity.Call("destroy");
        }

        /// <summary>
        /// On success the duration is read once and cached as an int cut from the returned double.
        /// isFirst arms the first-frame notice, and OnReady fires synchronously. On failure nothing
        /// changes and no event fires.
        /// </summary>
        public void Load(string path) {
            videoPath = path;
            var ret = videoActivity.Call<bool>("play", videoPath);
            if(ret) {
                duration = (int)videoActivity.CallStatic<double>("duration");
                isFirst = true;
                if(OnReady != null) {
                    OnReady();
                }
            }
        }

        /// <summary>
        /// Only a paused video is told to play again. From any other state the call just restarts
        /// the polling coroutine, and the state becomes PLAYING later, when the first frame
        /// arrives.
        /// </summary>
        public void Play() {
            if(state == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED) {
                var ret = videoActivity.Call<bool>("play", videoPath);
                if(ret == true) {
                    state = MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING;
                }
            }
            StartUpdateCoroutine();
        }

        /// <summary>
        /// Runs once per rendered frame and pops the next frame's bytes; a one-byte array means no
        /// new frame. The first real frame fires OnVideoFirstFrameReady once, clearing the field so
        /// it cannot fire twice, and sets PLAYING. A frame counter that was above zero and drops to
        /// zero counts as the end: the activity is stopped, OnEnd fires once and the loop exits.
        /// </summary>
        IEnumerator Update() {
            int stepFrame = 0;
            while(true) {
                var data = videoActivity.Call<byte[]>("pop");
                if(data.Length != 1 && isFirst) {
                    var r = OnVideoFirstFrameReady;
                    OnVideoFirstFrameReady = null;
                    if(r != null) {
                        r();
                    }
                    isFirst = false;

                    state = MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING;
                }

                if(data.Length != 1) {
                    texture.LoadImage(data);
                    texture.Apply();
                }

                // For example, a counter of 120 on the last frame and 0 now ends playback, while 0
                // followed by 0 before the first step does not.
                var beforeFrame = stepFrame;
                stepFrame = videoActivity.CallStatic<int>("stepFrame");
                if(beforeFrame > 0 && stepFrame == 0) {
                    state = MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY;
                    videoActivity.Call("stop");
                    var end = OnEnd;
                    OnEnd = null;
                    if(end != null) {
                        end();
                    }
                    yield break;
                }

                // Only the latest SeekTo is kept, and it is taken and cleared every frame. A seek
                // requested while stepFrame is zero is therefore dropped, not retried.
                var seek = seekEvent;
                seekEvent = null;
                if(stepFrame > 0 && seek != null) {
                    seek();
                }

                yield return 0;
            }
        }

        void StartUpdateCoroutine() {
            // A second Play without Pause or Stop ends the loop already running before the new one.
            StopUpdateCoroutine();
            updateCoroutine = player.StartCoroutine(Update());
        }

        void StopUpdateCoroutine() {
            if(updateCoroutine == null) {
                return;
            }
            player.StopCoroutine(updateCoroutine);
            updateCoroutine = null;
        }

        /// <summary>
        /// Pause and Stop both end the polling coroutine, so no frames are pulled until Play starts
        /// it again. Only Pause leaves a state in which Play calls the activity's play again.
        /// </summary>
        public void Pause() {
            state = MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED;
            videoActivity.Call("pause");
            StopUpdateCoroutine();
        }

        public void Stop() {
            state = MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY;
            videoActivity.Call("stop");
            StopUpdateCoroutine();
        }

        /// <summary>
        /// Returns the value cached at the last successful Load, or zero before one.
        /// </summary>
        public int GetDuration() {
            return duration;
        }

        public int GetSeekPosition() {
            return videoActivity.CallStatic<int>("currentTime");
        }

        /// <summary>
        /// The seek is deferred to the polling loop, which runs it on the next frame while frames
        /// are flowing.
        /// </summary>
        public void SeekTo(int seek) {
            seekEvent = () => {
                videoActivity.CallStatic("seekTime", seek);
            };
        }

        public MediaPlayerCtrl.MEDIAPLAYER_STATE GetCurrentState() {
            return state;
        }
    }
}
