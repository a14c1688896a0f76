/*
 * Refresh spreads items evenly from minX to maxX, both ends included: three items over 0..10 land
 * at 0, 5 and 10.
 */
using UnityEngine;

public class HorizontalItemSpacer : MonoBehaviour
{
    public Transform[] items;
    public float minX;
    public float maxX;

    public void Refresh()
    {
        float range = maxX - minX;
        
        for (int i = 0; i < items.Length; i++)
        {
            items[i].SetLocalPositionX(minX + ((range/Mathf.Max(1, items.Length-1))*i));
        }
    }
}
