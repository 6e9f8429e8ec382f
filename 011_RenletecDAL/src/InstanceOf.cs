/*
 * Wraps BLToolkit's TypeAccessor so callers can create instances of T, optionally passing
 * constructor parameters through an InitContext. It can also copy one instance into a new object
 * or into an existing one.
 */
namespace Renletec.DAL
{
    public static class InstanceOf<T>
    {
        public static T Create()
        {
            return BLToolkit.Reflection.TypeAccessor<T>.CreateInstanceEx();
        }

        public static T Create(params object[] parameters)
        {
            return BLToolkit.Reflection.TypeAccessor<T>.CreateInstanceEx(new BLToolkit.Reflection.InitContext() { Parameters = parameters });
        }

        public static T Copy(T source)
        {
            // A null source yields default(T) without reaching TypeAccessor; CopyTo likewise does
            // nothing if either side is null.
            if (source == null)
            {
                return default(T);
            }

            return BLToolkit.Reflection.TypeAccessor<T>.Copy(source);
        }

        public static void CopyTo(T source, T dest)
        {
            if (source == null || dest == null)
            {
                return;
            }

            BLToolkit.Reflection.TypeAccessor<T>.Copy(source, dest);
        }
    }
}
