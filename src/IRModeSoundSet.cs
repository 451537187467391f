/*
 * Serialized list of sounds, with index access and enumeration over the stored SoundData entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fenvilor.Sound;

public class IRModeSoundSet : ScriptableObject, IEnumerable
{
    [SerializeField]
    private List<SoundData> sounds;

    public int Count
    {
        get { return sounds.Count; }
    }

    public SoundData Get(int i)
    {
        // Any out-of-range index falls back to the first sound, e.g. Get(-1) and Get(Count) both
        // return sounds[0]. An empty list still throws.
        if( i < 0 || i >= sounds.Count)
        {
            return sounds[0];
        }
        return sounds[i];
    }

    public IEnumerator GetEnumerator()
    {
        return sounds.GetEnumerator();
    }
}
