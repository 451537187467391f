/*
 * Serializable record of one station's name in kanji, kana and alphabet forms, filled from
 * serialized data and exposed read-only.
 */
using System;
using UnityEngine;

[Serializable]
public class StationName
{
    [SerializeField]
    private string kanji;
    [SerializeField]
    private string kana;
    [SerializeField]
    private string alphabet;

    public string Kanji
    {
        get { return kanji; }
    }
    public string Kana
    {
        get { return kana; }
    }
    public string Alphabet
    {
        get { return alphabet; }
    }
}
