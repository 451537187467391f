using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ビデオ一覧のスクロール管理: hands the names to the ItemControllerLimited and refills the rows of
/// the InfiniteScroll, the day folders or the files of one day. Each row's toggle ticks its file
/// for deletion; it is shown only in the file list.
/// </summary>
public class InfiniteScrollManager : MonoBehaviour
{
    public enum ListType
    {
        Folder,
        Video
    }

    [SerializeField]
    private InfiniteScroll infiniteScroll;

    private VideoController controller;

    private ListType shownType;

    private Vector2 folderPosition;

    /// <summary>
    /// The list being shown; item clicks and Back branch on it.
    /// </summary>
    public ListType CurrentType { get; set; }

    void Awake()
    {
        controller = GetComponent<VideoController>();
    }

    public void InitItemControllerLimited(List<string> namelist)
    {
        infiniteScroll.GetComponent<ItemControllerLimited>().SetItemList(namelist);
    }

    /// <summary>
    /// Refills every row with the names last handed over. A file list starts at the top; the folder
    /// list does too when resetFolder is set, else it returns to where it was left.
    /// </summary>
    public void StartInfiniteScroll(bool resetFolder)
    {
        var content = infiniteScroll.GetComponent<RectTransform>();
        if (shownType == ListType.Folder && CurrentType == ListType.Video)
        {
            folderPosition = content.anchoredPosition;
        }
        content.anchoredPosition = (CurrentType == ListType.Folder && !resetFolder) ? folderPosition : Vector2.zero;
        shownType = CurrentType;

        int index = 0;
        foreach (RectTransform row in infiniteScroll.itemList)
        {
            Item item = row.GetComponent<Item>();
            Toggle toggle = row.GetComponentInChildren<Toggle>(true);

            // The toggle is set from the delete list while the row is refilled: no handler then.
            toggle.onValueChanged.RemoveAllListeners();
            infiniteScroll.onUpdateItem.Invoke(index++, row.gameObject);
            toggle.gameObject.SetActive(CurrentType == ListType.Video);
            toggle.onValueChanged.AddListener(flag => controller.OnValueChangeDelete(item, flag));
        }
    }
}
