// Stand-in for the engine's UnityEngine.Networking: the game names the namespace but uses nothing
// in it (it downloads with WWW). A namespace reaches another assembly only through a type in it.
namespace UnityEngine.Networking
{
    internal static class NamespaceHolder
    {
    }
}
