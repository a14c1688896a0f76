// Stand-in for the Unity engine's event, UI and social namespaces (UnityEngine.Events/.EventSystems/.UI/.SocialPlatforms): the few types used or needed for imports.
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour { }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform { }
}
