/*
 * Holds an ordered route of stations as a doubly linked list with one cursor, which moves forward
 * or, when reversed, backward, and bounces at either end. The constructor links the list once and
 * puts the cursor on the first station. Next, First and Last move the cursor; Get, Index, IsFirst
 * and IsLast read it. The direction flag is also what IsUp returns. Reading or moving the cursor
 * needs at least one station, since an empty list leaves it null.
 */
using System.Collections.Generic;

public class StationNameList {
    private bool isReverse = false;
    private Element first;
    private Element last;
    private Element current;
    private int count;

    /// <summary>
    /// Each element keeps its position in the input list, so Index reports the original list index
    /// whatever the direction.
    /// </summary>
    public StationNameList(List<StationName> stations) {
        Element element = null;
        for(int i = 0; i < stations.Count; i++) {
            if(element == null) {
                element = new Element(stations[i], i);
                first = element;
            } else {
                Element tmp = new Element(stations[i], i);
                element.next = tmp;
                tmp.prev = element;
                element = tmp;
            }
        }

        last = element;
        current = first;
        count = stations.Count;
    }

    public int Count {
        get {
            return count;
        }
    }

    /// <summary>
    /// 進む方向を反転する
    /// </summary>
    public void Reverse() {
        isReverse = !isReverse;
    }

    /// <summary>
    /// 先頭の要素に移動する
    /// </summary>
    public void First() {
        current = first;
    }

    /// <summary>
    /// 終わりの要素に移動する
    /// </summary>
    public void Last() {
        current = last;
    }

    /// <summary>
    /// 次の要素に移動する
    /// 進む方向が反転している場合は逆に移動する
    /// </summary>
    public void Next() {
        // For example, with stations A, B, C moving forward from C, the next element is null. The
        // flag flips to reverse, current is put back on C and the recursive call lands on B.
        // Restoring fallback first keeps the recursion from starting at null.
        Element fallback = current;

        if(isReverse) {
            current = current.prev;
        } else {
            current = current.next;
        }

        // 次の要素がなかったら方向を反転して次に移動する
        if(current == null) {
            isReverse = !isReverse;
            current = fallback;
            // A single station has no neighbour either way, so the cursor stays on it.
            if(count > 1) {
                Next();
            }
        }
    }

    /// <summary>
    /// 先頭の要素かどうか
    /// </summary>
    public bool IsFirst() {
        // These checks report the list ends, not the direction of travel.
        return current.prev == null;
    }

    /// <summary>
    /// 終わりの要素かどうか
    /// </summary>
    public bool IsLast() {
        return current.next == null;
    }

    /// <summary>
    /// 現在の要素の駅名を取得する
    /// </summary>
    public StationName Get() {
        return current.name;
    }

    /// <summary>
    /// 上り方向かどうか
    /// </summary>
    public bool IsUp() {
        // This is the same flag that Reverse and the end bounce in Next flip, so reaching the last
        // station while moving forward makes IsUp true.
        return isReverse;
    }

    public int Index {
        get {
            return current.index;
        }
    }

    private class Element {
        public Element prev;
        public Element next;
        public StationName name;
        public int index;

        public Element(StationName name, int index) {
            prev = null;
            next = null;
            this.name = name;
            this.index = index;
        }
    }
}
