/*
 * A generic contract returning a T that must be CachedRectTransform or a subclass of it.
 */
namespace Utils
{
    public interface IRecreateUI<T> where T : CachedRectTransform
    {
        T RecreateUI();
    }
}
