/*
 * Holds one bool whose reads and writes each lock on a caller-supplied object, so callers sharing
 * that object take turns.
 */
using UnityEngine;

public class AtomicBool
{
    bool value;

    public bool Get(object obj)
    {
        bool result = false;
        lock (obj)
        {
            result = value;
        }

        return result;
    }

    public void Set(object obj, bool value)
    {
        lock (obj)
        {
            this.value = value;
        }
    }
}
