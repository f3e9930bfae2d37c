// Stand-in for the DOTween tweening plug-in: the game only names its namespace.
namespace DG.Tweening
{
}
