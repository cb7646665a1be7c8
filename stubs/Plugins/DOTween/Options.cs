// Stands in for DOTween's plug-in option structs (none of their settings are used).
namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions : IPlugOptions
    {
        public void Reset()
        {
        }
    }

    public struct StringOptions : IPlugOptions
    {
        public void Reset()
        {
        }
    }
}
