/*
 * Feeds names to the rows of an InfiniteScroll. SetItemList copies the names and sets max to their
 * count. OnPostSetupItems hooks OnUpdateItem to the scroll and sizes the content to fit max rows.
 * OnUpdateItem hides recycled rows that fall outside the list and fills the rest through Item;
 * when a VideoController is set, it also checks each name against that controller's delete list.
 * SetItemList has to run before setup, or the content height uses the old max.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Assertions;
using System.Collections.Generic;

[RequireComponent(typeof(InfiniteScroll))]
public class ItemControllerLimited : UIBehaviour,IInfiniteScrollSetup
{
    [SerializeField]
    private VideoController controller;

    /// <summary>
    /// UIの数
    /// </summary>
    [SerializeField, Range(1, 999)]
    private int max = 30;

    List<string> itemNameList;

    public void SetItemList(List<string> namelist)
    {
        Debug.Log("SetItemList:"+namelist.Count);
        itemNameList = new List<string>(namelist);
        max = namelist.Count;
    }

    /// <summary>
    /// UIの更新
    /// </summary>
    public void OnPostSetupItems()
    {
        Debug.Log("OnPostSetupItems");
        var scroll = GetComponent<InfiniteScroll>();
        scroll.onUpdateItem.AddListener(OnUpdateItem);

        //movemantType = unrestricted
        var scrollRect = GetComponentInParent<ScrollRect>();
        // Unrestricted movement lets the content scroll past its bounds instead of being clamped
        // to them.
        scrollRect.movementType = ScrollRect.MovementType.Unrestricted;

        //contentのsizeを設定
        var rectTrans = GetComponent<RectTransform>();
        var sizeDelta = rectTrans.sizeDelta;
        // With an ItemScale of 100 and 12 names, the content height becomes 1200.
        sizeDelta.y = scroll.ItemScale * max;	//滑空量はitemscale×item数
        rectTrans.sizeDelta = sizeDelta;
        
    }

    public void OnUpdateItem(int itemIndex, GameObject obj)
    {
        // Indices outside 0 to max-1, or a list that has not been set yet, hide the row instead of
        // throwing.
        if (itemIndex >= max || itemIndex < 0 || itemNameList == null)
        {
            obj.SetActive(false);
            return;
        }
        obj.SetActive(true);
        var script = obj.GetComponentInChildren<Item>();

        if (controller == null)
        {
            script.UpdateItem(itemNameList[itemIndex]);
        }
        else
        {
            Debug.Log("isToggleON = " + IsToggleOn(itemNameList[itemIndex]) + "    name:" + itemNameList[itemIndex] + "  count:" + itemIndex);
            script.UpdateItem(itemNameList[itemIndex], IsToggleOn(itemNameList[itemIndex]));

        }
    }

    private bool IsToggleOn(string filename)
    {
        // A row's toggle is on only when its file name appears in the controller's delete list.
        return controller.GetDeleteList().Contains(filename);
    }
}
