/*
 * A PropertyAttribute that carries no settings; only its type marks a field.
 */
namespace Spine.Unity
{
    public class SpineAtlasRegion : UnityEngine.PropertyAttribute
    {
        public SpineAtlasRegion()
        {
        }
    }
}
