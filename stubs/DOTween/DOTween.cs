// Stand-in for DOTween: only the namespace DG.Tweening, which src/ imports without calling any tween.
namespace DG.Tweening
{
    /// <summary>
    /// This class has no members, unlike the library's DOTween class.
    /// </summary>
    public static class DOTween { }
}
