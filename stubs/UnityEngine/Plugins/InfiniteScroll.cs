// Stand-in for the InfiniteScroll scroll-list script (a uGUI list that keeps a few rows and refills
// them as the content scrolls) and its IInfiniteScrollSetup interface. Nothing scrolls here: at Start
// it makes its rows from the item prototype, one under another, each named by its index, has the
// IInfiniteScrollSetup components beside it fill each row and then finish their setup. onUpdateItem is
// the event a scroll raises to refill a row; its owner raises it to refill the rows in itemList.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class InfiniteScroll : UIBehaviour
{
    [Serializable]
    public class RowFillEvent : UnityEvent<int, GameObject> { }

    [SerializeField]
    RectTransform itemPrototype;

    /// <summary>How many rows it makes; as nothing scrolls, enough for the longest list shown.</summary>
    [SerializeField]
    int rowCount = 9;

    public RowFillEvent onUpdateItem = new RowFillEvent();

    /// <summary>The rows, top first.</summary>
    [NonSerialized]
    public LinkedList<RectTransform> itemList = new LinkedList<RectTransform>();

    /// <summary>The height of one row.</summary>
    public float ItemScale { get { return itemPrototype.sizeDelta.y; } }

    void Start()
    {
        IInfiniteScrollSetup[] setups = GetComponents<IInfiniteScrollSetup>();
        itemPrototype.gameObject.SetActive(false);
        for (int i = 0; i < rowCount; i++)
        {
            RectTransform item = Instantiate(itemPrototype, transform);
            item.name = i.ToString();
            item.anchoredPosition = new Vector2(0, -ItemScale * i);
            item.gameObject.SetActive(true);
            itemList.AddLast(item);
            foreach (var setup in setups) setup.OnUpdateItem(i, item.gameObject);
        }
        foreach (var setup in setups) setup.OnPostSetupItems();
    }
}

/// <summary>A component beside an InfiniteScroll that fills its rows.</summary>
public interface IInfiniteScrollSetup
{
    void OnPostSetupItems();

    void OnUpdateItem(int itemCount, GameObject obj);
}
