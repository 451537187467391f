/*
 * Keeps one lazily created, shared list of movie paths and hands out entries either at random or
 * in turn. The turn index is stored in PlayerData between calls, and the list is filled by
 * SetMovieList or SetTestList.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovieList
{
    private static MovieList instance = null;

    private List<string> moviePathList = null;

	private MovieList ()
	{
	}

    public static MovieList Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MovieList();
            }

            return instance;
        }
    }

    public void SetMovieList(List<string> list)
    {
        // The list is copied, so later edits to the caller's list do not change it.
        moviePathList = new List<string>(list);
    }

    public bool IsExistMovie()
    {
        if (moviePathList == null) { return false; }
        if (moviePathList.Count == 0) { return false; }
        return true;
    }

    public List<string> GetMovieList()
    {
        // Returns the inner list itself, not a copy, and returns null until a list is set.
        return moviePathList;
    }

    public string RandomMoviePath()
    {
        if (moviePathList == null || moviePathList.Count == 0) { return string.Empty; }
        // The int overload excludes the maximum, so with 3 paths r is 0, 1 or 2.
        var r = Random.Range(0, moviePathList.Count);
        return moviePathList[r];
    }

    public string NextMoviePath()
    {
        if (moviePathList == null || moviePathList.Count == 0) { return string.Empty; }

        var currentIndex = PlayerData.Instance.GetPlayMovieIndex();   // 前回前置データのインデックス

        currentIndex++;
        // Wraps to the start: with 3 paths and stored index 2, the next index is 0.
        if (currentIndex >= moviePathList.Count)
        {
            currentIndex = 0;
        }

        PlayerData.Instance.SetSwitch(PlayerData.PlayMovieIndex, currentIndex);         //このインデックスを次に出すデータにセットする

        return moviePathList[currentIndex];
    }

    public List<string> GetInnerMovieNameList()
    {
		return PlayerData.Instance.MovieNameList();
	}

	//パスデータでのテスト用プレイリスト
	public void SetTestList()
	{
		var namelist = Instance.GetInnerMovieNameList();

		// Replaces any list set before.
		moviePathList = new List<string>();

		// Each name is appended to the parent folder of the temporary cache path.
		var prePath = Application.temporaryCachePath + "/../";

		foreach (var name in namelist) {

			var path = prePath + name;
			moviePathList.Add (path);
		}
	}

}
