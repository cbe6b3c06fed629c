// Stand-in for DOTween (namespace DG.Tweening): the game only imports the namespace and calls
// nothing in it. A namespace reaches a referencing assembly only with a type in it, hence this one.
namespace DG.Tweening
{
    /// <summary>
    /// Holds the namespace; nothing calls it.
    /// </summary>
    internal static class DOTween
    {
    }
}
