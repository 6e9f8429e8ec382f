using System;

namespace Renletec.Common.Utility
{
    /// <summary>
    /// .NET의 Math 클래스 대체품으로 자주 사용하는 수학 관련 메서드를 모아놓은 클래스
    /// </summary>
    public static class MathHelper      // ReSharper disable once InconsistentNaming,
    {
        #region     0~1 사이의 실수를 검사하기 위한 Clamp 메서드

        /// <summary>
        /// value가 0.0 이하면 0.0을 value가 1.0이상이면 1.0을 반환하고 그렇지 않으면 value 그대로 반환
        /// </summary>
        /// <param name="value">범위 내에 있는지 검증할 실수 값</param>
        /// <returns>범위 내에 위치시킨 값</returns>
        public static float Clamp(float value)
        {
            // NaN fails both comparisons and is returned unchanged.
            if(0.0f > value)    return 0.0f;
            if(1.0f < value)    return 1.0f;
            return value;
        }
        
        /// <summary>
        /// value가 0.0 이하면 0.0을 value가 1.0이상이면 1.0을 반환하고 그렇지 않으면 value 그대로 반환
        /// </summary>
        /// <param name="value">범위 내에 있는지 검증할 실수 값</param>
        /// <returns>범위 내에 위치시킨 값</returns>
        public static double Clamp(double value)
        {
            // NaN fails both comparisons and is returned unchanged.
            if (0.0 > value) return 0.0;
            if (1.0 < value) return 1.0;
            return value;
        }
        #endregion

        #region     주어진 최대값과 최소값 사이에 있는지 확인하기 위한 Clamp 메서드
        /// <summary>
        /// 주어진 실수 값이 주어진 최대값과 최소값 범위 내에 있는지 확인하기 위한 메서드(최대값이나 최소값을 초과하는 경우 최대/최소 값으로 대체)
        /// </summary>
        /// <param name="value">범위 내에 있는지 검증할 실수 값</param>
        /// <param name="min">범위에 포함될 최소값</param>
        /// <param name="max">범위에 포함될 최대값</param>
        /// <returns>범위 내에 위치시킨 값</returns>
        public static float Clamp(float value, float min, float max)
        {
            // The min test comes first, so if min is greater than max the result is min.
            if(min > value) return min;
            if(max < value) return max;
            return value;
        }

        /// <summary>
        /// 주어진 실수 값이 주어진 최대값과 최소값 범위 내에 있는지 확인하기 위한 메서드(최대값이나 최소값을 초과하는 경우 최대/최소 값으로 대체)
        /// </summary>
        /// <param name="value">범위 내에 있는지 검증할 실수 값</param>
        /// <param name="range">최소값과 최대값에 대한 튜플</param>
        /// <returns>범위 내에 위치시킨 값</returns>
        public static float Clamp(float value, Tuple<float, float> range)
        {
            // A null range leaves the value unclamped rather than throwing.
            if(null == range) return value;
            return Clamp(value, range.Item1, range.Item2);
        }

        /// <summary>
        /// 주어진 실수 값이 주어진 최대값과 최소값 범위 내에 있는지 확인하기 위한 메서드(최대값이나 최소값을 초과하는 경우 최대/최소 값으로 대체)
        /// </summary>
        /// <param name="value">범위 내에 있는지 검증할 실수 값</param>
        /// <param name="min">범위에 포함될 최소값</param>
        /// <param name="max">범위에 포함될 최대값</param>
        public static double Clamp(double value, double min, double max)
        {
            // The min test comes first, so if min is greater than max the result is min.
            if (min > value)    return min;
            if (max < value)    return max;
            return value;
        }

        /// <summary>
        /// 주어진 실수 값이 주어진 최대값과 최소값 범위 내에 있는지 확인하기 위한 메서드(최대값이나 최소값을 초과하는 경우 최대/최소 값으로 대체)
        /// </summary>
        /// <param name="value">범위 내에 있는지 검증할 실수 값</param>
        /// <param name="range">최소값과 최대값에 대한 튜플</param>
        /// <returns>범위 내에 위치시킨 값</returns>
        public static double Clamp(double value, Tuple<double, double> range)
        {
            // A null range leaves the value unclamped rather than throwing.
            if (null == range) return value;
            return Clamp(value, range.Item1, range.Item2);
        }
        #endregion

        #region     값이 유효한지를 검사
        /// <summary>
        /// null, Infinity, NaN 여부로 값이 유효한지 검사
        /// </summary>
        /// <param name="value">검증할 double 값</param>
        /// <returns>유효하면 true, 그렇지 않으면 false</returns>
        public static bool IsValidDouble(double? value) => null != value && ! double.IsInfinity((double) value) && ! double.IsNaN((double) value);

        /// <summary>
        /// null, Infinity, NaN 여부로 값이 유효한지 검사
        /// </summary>
        /// <param name="value">검증할 float 값</param>
        /// <returns>유효하면 true, 그렇지 않으면 false</returns>
        public static bool IsValidFload(float? value) => null != value && ! float.IsInfinity((float) value) && ! float.IsNaN((float) value);       // ReSharper disable once InconsistentNaming,
        #endregion
    }
}
