// Stand-in for Prism.Events: the app imports this namespace but uses nothing from it, so it only holds this marker.
namespace Prism.Events
{
    internal static class EventsNamespace
    {
    }
}
