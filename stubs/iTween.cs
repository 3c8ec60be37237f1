// iTween 的替身（stand-in）：只有 MoveBy，立即移动到位。
using UnityEngine;

public class iTween
{
    /// <summary>
    /// time is ignored; iTween animates the move over that many seconds.
    /// </summary>
    public static void MoveBy(GameObject target, Vector3 amount, float time) => target.transform.position += amount;
}
