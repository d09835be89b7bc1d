// Stand-in for R3's Unity part (namespace R3.Triggers): the scripts import the namespace and use none of it.
namespace R3.Triggers
{
    public static class ObservableTriggerExtensions { }
}
