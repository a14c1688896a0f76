/*
 * Parameterless and one-argument delegate types for events.
 */
namespace EventExtensions
{
    public delegate void EventDelegate();

    public delegate void EventDelegate<T>(T arg);
}
