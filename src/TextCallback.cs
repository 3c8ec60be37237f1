/*
 * Relays mouse events on one word: OnMouseDown hands the index stored by regiestCallback to the
 * callback until clearCallback drops it, and OnMouseEnter raises enter for every subscriber.
 */
using System;
using UnityEngine;

public class TextCallback : MonoBehaviour
{
    public event Action enter;
    private Action<int> callback;
    private int index;

    public void regiestCallback(Action<int> callback, int index)
    {
        this.callback = callback;
        this.index = index;
    }

    public void clearCallback()
    {
        callback = null;
    }

    void OnMouseDown()
    {
        if (callback != null) callback(index);
    }

    void OnMouseEnter()
    {
        if (enter != null) enter();
    }
}
