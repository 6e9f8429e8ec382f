/*
 * Wraps one readable and writable value of type T behind one interface.
 */
namespace Renletec.Common.Utility
{
    public interface ITypedValue<T>
    {
        T Value { get; set; }
    }
}
