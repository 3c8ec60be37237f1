/*
 * Reveals the day buttons one at a time in array order; shownDays counts every call, so calls past
 * the last button change nothing.
 */
using UnityEngine;

public class buttonsController : MonoBehaviour
{
    // 第 1-4 天的按钮
    public GameObject[] buttons;
    private int shownDays;

    public void hideall()
    {
        foreach (GameObject b in buttons) b.SetActive(false);
    }

    // 显示下一天的按钮，第 4 天之后没有
    public void buttonappear()
    {
        if (shownDays < buttons.Length) buttons[shownDays].SetActive(true);
        shownDays++;
    }
}
