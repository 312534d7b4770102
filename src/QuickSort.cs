using System;
using System.Threading;

namespace ParallelMark
{
    // Template class QuickSort
    // T : IComparable - requires generic type T that is IComparable;
    public class QuickSort<T> where T : IComparable
    {
        private T[] array;
        /// <summary>
        /// There is one event per half. An AutoResetEvent clears itself once WaitAll is released,
        /// so the next sort on this instance starts with both events unset.
        /// </summary>
        private WaitHandle[] waitHandles = new WaitHandle[] { new AutoResetEvent(false), new AutoResetEvent(false) };

        // QSort - Linear algorithm
        private void QSort(int left, int right)
        {
            // A range of zero or one element stops the recursion; right can be left - 1 when a
            // partition comes out empty.
            if (right > left)
            {
                // Retrieve the nearest index to the pivot vertice
                int pivotIndex = GetPivotIndex(left, right);

                // Retrieve the index of pivot vertice after partitioning
                int newPivot = Partition(left, right, pivotIndex);

                // Intersect and sort
                QSort(left, newPivot - 1);
                QSort(newPivot + 1, right);
            }
        }
        // Partition - Linear algorithm
        /// <summary>
        /// Divides array into two parts and places pivot element between them.
        /// </summary>
        /// <param name="left">Index of first element of the array.</param>
        /// <param name="right">Index of last element of the array.</param>
        /// <param name="pivotIndex">Index of pivot element.</param>
        /// <returns>New index of the pivot element.</returns>
        private int Partition(int left, int right, int pivotIndex)
        {
            // Get the pivot value
            T pivotValue = array[pivotIndex];

            // Swap the pivot value to the end of the array
            array[pivotIndex] = array[right];
            // With the pivot parked at right, the scan over [left, right) never moves it.
            array[right] = pivotValue;

            // Invariant: array[left .. newPivotIndex-1] holds values <= pivotValue.
            int newPivotIndex = left;
            for (int i = left; i < right; i++)
            {
                // Elements equal to the pivot go to the left part.
                if (array[i].CompareTo(pivotValue) <= 0)
                {
                    T temp = array[i];
                    array[i] = array[newPivotIndex];
                    array[newPivotIndex] = temp;
                    newPivotIndex++;
                }
            }

            // Put pivot back between the two parts
            T temp2 = array[right];
            // Everything after newPivotIndex is greater than the pivot. For example, [3, 1, 2]
            // with pivot 2 becomes [1, 2, 3] and returns 1.
            array[right] = array[newPivotIndex];
            array[newPivotIndex] = temp2;

            return newPivotIndex;
        }
        // GetPivotIndex - Linear algorithm
        private int GetPivotIndex(int left, int right)
        {
            // Select the median of the left, middle and right values
            int middle = left + (right - left) / 2;
            // middle is computed as left + (right - left) / 2 so the sum cannot overflow on large
            // indices.
            T L = array[left];
            T M = array[middle];
            T R = array[right];

            // Check the left side
            if (L.CompareTo(M) == 0)
            {
                // Both branches return left, so any range whose left and middle values are equal
                // pivots on left.
                if (L.CompareTo(R) == 0)
                    return left;
                else
                    return left;
            }
            else
            {
                if (L.CompareTo(R) == 0)
                    return left;
                else
                {
                    // Later checks compare against exactly 1 and -1, which matches what
                    // Int32.CompareTo returns.
                    if (M.CompareTo(R) == 0)
                        return middle;

                    // Left or middle element
                    if (L.CompareTo(M) == 1)
                    {
                        if (M.CompareTo(R) == 1)
                            return middle;
                        else
                        {
                            if (L.CompareTo(R) == 1)
                                return right;
                            else
                                return left;
                        }

                    }
                    else
                    {
                        // Middle or right element
                        if (M.CompareTo(R) == -1)
                            return middle;
                        else
                        {
                            if (L.CompareTo(R) == 1)
                                return left;
                            else
                                return right;
                        }
                    }

                }
            }
        }

        // GetPivotIndex - Parallel algorithm
        private int GetPivotIndexParallel(T[] array)
        {
            // Partition the whole array once and return the pivot's new index
            return Partition(0, array.Length - 1, GetPivotIndex(0, array.Length - 1));
        }

        /// <summary>
        /// Sorts the caller's array in place. An empty array gives QSort(0, -1), which does
        /// nothing.
        /// </summary>
        public void Sort(T[] array)
        {
            this.array = array;
            QSort(0, array.Length - 1);
        }

        public void SortParallelFX(T[] array)
        {
            this.array = array;
            // One full partition leaves all values <= pivot at or before pivotIndex and all
            // greater values after it. The two ranges are then disjoint, so the halves can be
            // sorted concurrently without locks.
            int pivotIndex = GetPivotIndexParallel(array);

            // The left range includes the pivot itself. It is the largest value there, so it stays
            // at pivotIndex.
            Parallel.Do(() => QSort(0, pivotIndex), 
                        () => QSort(pivotIndex + 1, array.Length - 1));
        }

        public void SortParallelThreads(T[] array)
        {
            this.array = array;
            int pivotIndex = GetPivotIndexParallel(array);

            Thread[] tthreads = new Thread[2];
            // Thread 1
            tthreads[0] = new Thread(() =>
                {
                    QSort(0, pivotIndex);
                    ((AutoResetEvent)waitHandles[0]).Set();
                });

            // Thread 2
            tthreads[1] = new Thread(() =>
                {
                    QSort(pivotIndex + 1, array.Length - 1);
                    ((AutoResetEvent)waitHandles[1]).Set();
                });

            tthreads[0].Start();
            tthreads[1].Start();

            // Blocks until both workers have set their events.
            WaitHandle.WaitAll(waitHandles);
        }

        public void SortParallelThreadPool(T[] array)
        {
            this.array = array;
            int pivotIndex = GetPivotIndexParallel(array);

            // Thread 1
            ThreadPool.QueueUserWorkItem(new WaitCallback(delegate
                {
                    QSort(0, pivotIndex);
                    ((AutoResetEvent)waitHandles[0]).Set();
                })); 
            
            // Thread 2
            ThreadPool.QueueUserWorkItem( new WaitCallback(delegate
                {
                    QSort(pivotIndex + 1, array.Length - 1);
                    ((AutoResetEvent)waitHandles[1]).Set();
                }));

            // The pool threads signal the same two events; the method returns only after both
            // halves are sorted.
            WaitHandle.WaitAll(waitHandles);
        }


    }
}
