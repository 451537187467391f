/*
 * Keeps movie file names in the order they were added, as a singly linked list that is walked once
 * from the front. FileName reads the current entry and Next moves past it. Entries that have been
 * passed are dropped.
 */
using UnityEngine;
using Fenvilor.Sound;

public class DepartureMovieList
{
    /// <summary>
    /// current is the entry FileName returns, and last is the tail that Add appends to. When
    /// current is null, the next Add restarts the walk at the new element.
    /// </summary>
    private Element current;
    private Element last;

    private class Element
    {
        public string FileName;
        public Element Next;

        public Element(string file)
        {
            FileName = file;
        }
    }

    public DepartureMovieList()
    {
    }

    public void Add(string file)
    {
        Element element = new Element(file);
        if (current == null)
        {
            current = element;
        }
        else
        {
            last.Next = element;
        }
        last = element;
    }

    public string FileName
    {
        get
        {
            // Needs a current entry: reading this on an empty list, or after Next has returned
            // false, throws.
            return current.FileName;
        }
    }

    public bool Next()
    {
        // There is no way back to earlier names. A false result means the walk is over, and
        // calling Next again then throws.
        current = current.Next;
        return !(current == null);
    }
}
