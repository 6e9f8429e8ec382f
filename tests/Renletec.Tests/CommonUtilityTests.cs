/*
 * Checks three helpers. NumericConvertor turns text or other numbers into a nullable result. A
 * Lazy Reset extension runs its action only once a value has been created. SynchronizeSelectedItem
 * keeps a list index valid.
 */
using System;
using System.Collections.Generic;
using Renletec.Common.Utility;
using Xunit;

namespace Renletec.Tests
{
    public class CommonUtilityTests
    {
        [Fact]
        public void NumbersAreReadFromTextOrNotAtAll()
        {
            // "1,5" is read as 1.5, with the comma as decimal separator. Surrounding spaces and a
            // long value also convert, and text or a decimal target give null.
            Assert.Equal(1.5, new NumericConvertor<double>().Convert("1,5"));
            Assert.Equal(12, new NumericConvertor<int>().Convert(" 12 "));
            Assert.Equal(7, new NumericConvertor<int>().Convert(7L));
            Assert.Null(new NumericConvertor<int>().Convert("twelve"));
            Assert.Null(new NumericConvertor<decimal>().Convert("12"));
        }

        [Fact]
        public void LazyIsResetOnlyOnceItsValueExists()
        {
            var resets = 0;
            var lazy = new Lazy<int>(() => 42);
            lazy.Reset(() => ++resets);
            Assert.Equal(0, resets);

            Assert.Equal(42, lazy.Value);
            lazy.Reset(() => ++resets);
            Assert.Equal(1, resets);
            Assert.Throws<ArgumentNullException>(() => lazy.Reset(null));
        }

        [Fact]
        public void SelectionIsKeptInRangeAndReselectedWhenItNoLongerFits()
        {
            var list = new List<string> { "a", "b", "c" };
            // Index 7 on three items gives 2, the last index. Index 1 fails the predicate, so the
            // fallback's 0 is returned, and an empty list returns the fallback's -1.
            Assert.Equal(2, list.SynchronizeSelectedItem(7, s => true, () => 0));
            Assert.Equal(0, list.SynchronizeSelectedItem(1, s => s != "b", () => 0));
            Assert.Equal(-1, new List<string>().SynchronizeSelectedItem(0, s => true, () => -1));
        }
    }
}
