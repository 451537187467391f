/*
 * Immutable handle returned by SoundManager.Play. It pairs the pool slot index with the data
 * played there, so later calls can check the slot still holds that data.
 */
using UnityEngine;

namespace Fenvilor.Sound
{
    /// <summary>
    /// 再生中の音に関する情報
    /// </summary>
    public class SoundPlayInfo
    {
        private int playerIndex;
        private SoundData playData;

        public SoundPlayInfo(int playerIndex, SoundData data)
        {
            this.playerIndex = playerIndex;
            playData = data;

        }

        /// <summary>
        /// 再生者のIndex
        /// </summary>
        public int PlayerIndex { get { return playerIndex; } }

        /// <summary>
        /// 再生情報
        /// </summary>
        public SoundData PlayData { get { return playData; } }
    }

}
