/*
 * Serializable settings for one sound. The constructor sets only PlaySoundType, so Volume and
 * Pitch start at 1 and the other fields at zero, false or null.
 */
using System;
using UnityEngine;

namespace Fenvilor.Sound
{
    /// <summary>
    /// 再生する音の情報。SoundManager.Playに渡す
    /// </summary>
    [Serializable]
    public class SoundData
    {
        public AudioClip Clip;
        public SoundType PlaySoundType;
        public bool Loop;
        public float Volume = 1f;
        public float Pitch = 1f;
        /// <summary>
        /// フェードインにかける時間。0ならフェードしない
        /// </summary>
        public float FadeTime;
        public float Delay;
        /// <summary>
        /// trueならPositionの位置で鳴らす
        /// </summary>
        public bool UsePosition;
        public Vector3 Position;

        public SoundData(SoundType type)
        {
            PlaySoundType = type;
        }

        /// <summary>
        /// Fills only Clip, so the sound has no loop, volume 1, pitch 1, and no fade, delay or
        /// position.
        /// </summary>
        public static SoundData CreateSe(AudioClip clip)
        {
            SoundData data = new SoundData(SoundType.SE);
            data.Clip = clip;
            return data;
        }
    }
}
