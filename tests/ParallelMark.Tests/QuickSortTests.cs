/*
 * Sorts int arrays with each QuickSort entry point and compares the result element by element with
 * Array.Sort on a clone of the same input. Run dispatches by method name. Random inputs come from
 * a seeded Random, so every run sees the same data. The edge cases exercise only the sequential
 * Sort.
 */
using System;
using System.Linq;
using ParallelMark;
using Xunit;

namespace ParallelMark.Tests
{
    public class QuickSortTests
    {
        private static void Run(QuickSort<int> sorter, string method, int[] array)
        {
            // A name matching no case leaves the array untouched.
            switch (method)
            {
                case "Sort":
                    sorter.Sort(array);
                    break;
                case "SortParallelThreads":
                    sorter.SortParallelThreads(array);
                    break;
                case "SortParallelFX":
                    sorter.SortParallelFX(array);
                    break;
                case "SortParallelThreadPool":
                    sorter.SortParallelThreadPool(array);
                    break;
            }
        }

        private static int[] RandomArray(int seed, int length, int maxValue)
        {
            Random rnd = new Random(seed);
            // Next(10, maxValue) excludes maxValue, so values lie in [10, maxValue); with 5000
            // draws below 45000, duplicates are likely.
            return Enumerable.Range(0, length).Select(i => rnd.Next(10, maxValue)).ToArray();
        }

        [Theory]
        [InlineData("Sort")]
        [InlineData("SortParallelThreads")]
        [InlineData("SortParallelFX")]
        [InlineData("SortParallelThreadPool")]
        public void SortsRandomArrayLikeArraySort(string method)
        {
            int[] array = RandomArray(31337, 5000, 45000);
            // The clone is sorted by the framework first, since the sort under test changes array
            // in place.
            int[] expected = (int[])array.Clone();
            Array.Sort(expected);

            Run(new QuickSort<int>(), method, array);

            Assert.Equal(expected, array);
        }

        // Each input reaches other branches of the median-of-three pivot and of the partition's
        // handling of values equal to the pivot.
        [Theory]
        [InlineData("sorted")]
        [InlineData("reversed")]
        [InlineData("all equal")]
        [InlineData("few distinct")]
        [InlineData("two elements")]
        public void SortsEdgeInputs(string input)
        {
            int[] array;
            switch (input)
            {
                case "sorted":
                    array = Enumerable.Range(0, 2000).ToArray();
                    break;
                case "reversed":
                    array = Enumerable.Range(0, 2000).Reverse().ToArray();
                    break;
                case "all equal":
                    array = Enumerable.Repeat(7, 2000).ToArray();
                    break;
                case "few distinct":
                    // Next(10, 14) yields only 10 to 13, so the 2000 elements hold at most four
                    // distinct values and many equal the pivot.
                    array = RandomArray(5, 2000, 14);
                    break;
                default:
                    // A two-element pair in descending order.
                    array = new int[] { 9, 3 };
                    break;
            }
            int[] expected = (int[])array.Clone();
            Array.Sort(expected);

            new QuickSort<int>().Sort(array);

            Assert.Equal(expected, array);
        }

        // The threaded sorts wait on the instance's events, which must be unset again for the
        // next sort.
        [Theory]
        [InlineData("SortParallelThreads")]
        [InlineData("SortParallelThreadPool")]
        public void ThreadedSortRunsTwiceOnOneInstance(string method)
        {
            // One instance is reused across both runs, and seeds 0 and 1 give different inputs for
            // the two runs.
            QuickSort<int> sorter = new QuickSort<int>();
            for (int run = 0; run < 2; run++)
            {
                int[] array = RandomArray(run, 3000, 27000);
                int[] expected = (int[])array.Clone();
                Array.Sort(expected);

                Run(sorter, method, array);

                Assert.Equal(expected, array);
            }
        }
    }
}
