/*
 * Declares seventeen map numbers; Num gives their count and sizes the per-map texture array.
 */
using UnityEngine;

public class TrackDeclaration : object
{
    public enum eMapNo{
        No01 = 0,
        No02,
        No03,
        No04,
        No05,
        No06,
        No07,
        No08,
        No09,
        No10,
        No11,
        No12,
        No13,
        No14,
        No15,
        No16,
        No17,
        Num
    }

}
