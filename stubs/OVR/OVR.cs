// Stand-in for the Oculus Integration's OVR namespace, which game files import and use nothing from.
namespace OVR
{
    class NamespaceMarker { }
}
