// Stand-in for I2 Localization's Localize component (I2.Loc): the game imports the namespace but calls nothing of it.
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
    }
}
