/*
 * Sets the Slider to valid/total, or to 0 when total is 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionSlider : MonoBehaviour
{
    public void setvalue(int total, int valid)
    {
        GetComponent<Slider>().value = total == 0 ? 0 : (float)valid / total;
    }
}
