/*
 * Keeps one value behind a virtual Value property; the parameterless constructor leaves it at
 * default(T).
 */
namespace Renletec.Common.Utility
{
    public class TypedValue<T> : ITypedValue<T>
    {
        private T m_value;

        public TypedValue()
        {
        }

        public TypedValue(T value)
        {
            m_value = value;
        }

        public virtual T Value
        {
            get => m_value;
            set => m_value = value;
        }
    }
}
