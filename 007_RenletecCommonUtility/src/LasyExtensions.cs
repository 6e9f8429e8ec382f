using System;

namespace Renletec.Common.Utility
{
    /// <summary>
    /// Lazy가 유효할 때(구현이 됐을 때) 해제하기 위한 확장 메서드 
    /// </summary>
    public static class LasyExtensions
    {
        /// <summary>
        /// Lazy가 사용된 곳의 Reset을 위한 확장 메서드
        /// </summary>
        /// <typeparam name="T">Lazy 타입</typeparam>
        /// <param name="lazy">확장된 Lazy 인스턴스</param>
        /// <param name="resetAction">리셋할 때 호출하기 위한 델리게이트</param>
        public static void Reset<T>(this Lazy<T> lazy, Action resetAction) 
        {
            // The action is checked even when the Lazy is null or not created, so a null action
            // always throws.
            if(null == resetAction) throw new ArgumentNullException("LazyExtensions: Reset action can not be null");

            // A Lazy whose value was never created is left alone, so the reset never forces
            // creation.
            if(NeedReset(lazy))
                resetAction();
        }


        /// <summary>
        /// Lazy가 Null이 아니고 값이 생성되어 있는지 검사
        /// </summary>
        /// <typeparam name="T">Lazy 타입</typeparam>
        /// <param name="lazy">확자된 Lazy 인스턴스</param>
        public static bool NeedReset<T> (this Lazy<T> lazy) => (null != lazy && lazy.IsValueCreated);
    }
}
