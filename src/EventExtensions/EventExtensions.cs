/*
 * Fire invokes an event delegate only when it is not null, so callers can raise events without
 * checking first.
 */
namespace EventExtensions
{
    public static class EventExtensions
    {
        public static void Fire(this EventDelegate eventDelegate)
        {
            if (eventDelegate != null)
                eventDelegate();
        }

        public static void Fire<T>(this EventDelegate<T> eventDelegate, T arg)
        {
            if (eventDelegate != null)
                eventDelegate(arg);
        }
    }
}
