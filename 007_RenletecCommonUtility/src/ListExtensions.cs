using System;
using System.Collections;
using System.Collections.Generic;

namespace Renletec.Common.Utility
{
    public static class ListExtensions
    {
        #region copy방법
        /// <summary>
        /// 목적지 리스트에 소스리스트와 갯수가 작은 쪽으로 값을 복사하는 메서드.
        /// </summary>
        /// <typeparam name="T">리스트 아이템의 형식</typeparam>
        /// <param name="source">복사할 소스 리스트</param>
        /// <param name="destination">복사받을 목적지 리스트</param>
        public static void CopyTo<T>(this IList<T> source, IList<T> destination)
        {
            // Read-only or null lists are skipped without error, and destination is never grown.
            if(null == source || null == destination || destination.IsReadOnly) return;

            // Copies only the overlap; e.g. source 5 items, destination 3 items copies indexes
            // 0..2 and the rest of source is ignored.
            var count = Math.Min(source.Count, destination.Count);
            if (0 == count) return;
            for (var i = 0; i < count; ++i)
                destination[i] = source[i];
        }
        #endregion

        #region ClampIndex
        /// <summary>
        /// 리스트 인덱스 중에 지금 가르키는 것이 리스트 범위를 벗어나지 않도록 제한시키는 메서드
        /// </summary>
        /// <param name="list">인덱스를 검사할 리스트 인스턴스</param>
        /// <param name="index">검사를 할 인덱스</param>
        /// <returns>
        /// -1: list가 null이거나 항목(Item)의 갯수가 0
        ///  0: (-)index의 경우. index를 0으로 보정
        /// Count: (+) index의 경우. index를 리스트의 갯수 - 1로 보정
        /// 범위 내의 index의 경우 전달한 index를 반환
        /// </returns>
        public static int ClampIndex(this IList list, int index)
        {
            // -1 tells the caller there is nothing that can be selected.
            if (null == list || 0 == list.Count)
                return -1;
            if (0 > index)
                return 0;
            if (index < list.Count)
                return index;
            // An index at or past the end is pulled back to the last item; e.g. index 7 in a
            // 3-item list gives 2.
            return list.Count - 1;
        }
        #endregion

        #region SynchronizeSelectedItem
        /// <summary>
        /// 항목을 추가 혹은 삭제하였을 시 상황에 따른 선택된 인덱스 값을 조절
        /// </summary>
        /// <typeparam name="T">리스트 아이템 형식</typeparam>
        /// <param name="list">검증할 리스트 인스턴스</param>
        /// <param name="index">현재 선택된 인덱스(-1 허용)</param>
        /// <param name="comparator">현재 선택된 인덱스가 실질적으로 원하는 값이 아닌 경우를 확인하기 위한 비교자</param>
        /// <param name="selector">위 경우를 처리하기 위한 선택자</param>
        public static int SynchronizeSelectedItem<T>(this IList<T> list, int index, Func<T, bool> comparator, Func<int> selector)
        {
            if(null == comparator || null == selector)
                throw new ArgumentNullException();

            // The IList cast is null if the list does not also implement non-generic IList, which
            // then falls through to selector.
            var i = ClampIndex(list as IList, index);
            if(0 <= i)
            {
                // The comparator decides whether the clamped item is still the wanted one;
                // otherwise the selector picks a new index.
                if( ! comparator(list[i]))
                    i = selector();
            }
            else
                i = selector();

            return i;
        }
        #endregion

        #region AddRange
        /// <summary>
        /// 리스트에 다른리스트의 항목(Item)들을 추가하는 메서드
        /// </summary>
        /// <typeparam name="T">리스트 아이템의 형식</typeparam>
        /// <param name="destination">리스트에 항목들을 추가하게 될 리스트</param>
        /// <param name="source">항목들을 추가할 대상이 되는 리스트</param>
        /// <returns>주어진 리스트에 추가된 항목의 갯수(추가하지 않은 경우 0)</returns>
        public static int AddRange<T>(this IList<T> destination, IList<T> source)
        {
            if(null == destination || null == source)
                return 0;

            foreach(var item in source)
                destination.Add(item);

            // Returns the source count even if destination.Add ignored or rejected an item.
            return source.Count;
        }

        /// <summary>
        /// Adds the items of any sequence, e.g. a query, to the list.
        /// </summary>
        public static void AddRange<T>(this IList<T> destination, IEnumerable<T> source)
        {
            foreach(var item in source)
                destination.Add(item);
        }
        #endregion

        #region Dispose
        public static void Dispose<T>(this IEnumerable<T> list)
        {
            if (null == list)                       return;
            InternalDispose(list);
        }

        /// <summary>
        /// The IList overload is chosen for lists, so lists are also cleared after disposal; other
        /// sequences keep their items.
        /// </summary>
        public static void Dispose<T>(this IList<T> list)
        {
            if(null == list || 0 == list.Count)     return;
            InternalDispose(list);
            list.Clear();
        }

        private static void InternalDispose<T>(IEnumerable<T> list)
        {
            // Items that are not IDisposable, and null items, are skipped.
            foreach(var item in list)
                (item as IDisposable)?.Dispose();
        }
        #endregion
        #region Summation
        public static ulong Sum<T>(this IEnumerable<T> source, Func<T, ulong> selector)
        {
            if(null == source)      throw new ArgumentNullException("source");
            if(null == selector)    throw new ArgumentNullException("selector");

            // Addition is unchecked by default, so a total past ulong.MaxValue wraps around
            // instead of throwing.
            ulong v = 0;
            foreach (var item in source)
                v += selector(item);
            return v;
        }
        #endregion

        #region ForEach
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            // A null source is a no-op, but a null action still throws once source is non-null.
            if(null == source) return;
            if(null == action)  throw new ArgumentNullException("action");
            foreach (var item in source)
                action(item);
        }
        #endregion
    }
}
