using UnityEngine;
using System;

/// <summary>
/// Returns the major OS version number parsed from SystemInfo.operatingSystem.
/// </summary>
public static class OSVersion {
    public static int Version() {
        var str = SystemInfo.operatingSystem;
        // For "Android OS 10.0", this keeps "Android OS 10", and the last space-separated token
        // "10" is parsed. A non-numeric token makes Int32.Parse throw.
        str = str.Split('.')[0];
        var s = str.Split(' ');
        str = s[s.Length - 1];
        int version = Int32.Parse(str);
        Debug.Log ("Android Version : " + version);
		return version;
	}
}
