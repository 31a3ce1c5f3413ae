/// <summary> Base of components that work on the renderers under their object. </summary>
public class CachedRenderers : CachedTransform
{
}
