/*
 * On Start, splits a total width of camSize * UIRange * 2 evenly among the buttons, centring each
 * in its slot from left to right and stretching its background and any collider to the slot width.
 * With camSize 384, UIRange 1 and 4 buttons, each is 192 wide, centred at -288, -96, 96 and 288.
 */
using UnityEngine;

public class HorizontalButtonScaler : MonoBehaviour
{
    public ScaledButton[] buttons;
    public float camSize = 384;

    void Start()
    {
        float total = camSize*Device.UIRange*2;
        float w = total/buttons.Length;
        float hw = w / 2f;
        float begin = hw - camSize * Device.UIRange;
        for (int i = 0; i < buttons.Length; i++)
        {
            ScaledButton b = buttons[i];
            b.tf.SetLocalPositionX(begin);
            b.bg.SetScaleX(w);
            if (b.collider)
            {
                Vector3 size = b.collider.size;
                size.x = w;
                b.collider.size = size;
            }
            
            begin += w;
        }
    }

    [System.Serializable]
    public class ScaledButton
    {
        public Transform tf;
        public Transform bg;
        public BoxCollider collider;
    }
}
