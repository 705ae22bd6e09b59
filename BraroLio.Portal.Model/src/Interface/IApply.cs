/*
 * Contract for objects that apply themselves to a target of type T and return a T.
 */
namespace BraroLio.Portal.Model.Interface
{
    public interface IApply<T>
    {
        T ApplyTo(T target);
    }
}
