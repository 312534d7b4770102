/*
 * Runs a console benchmark that loops over a key-driven menu and runs the chosen sort or
 * matrix-multiply variant several times on freshly generated, seeded input. It prints each run's
 * elapsed time and the average in seconds. Sorting uses QuickSort<T> methods or Array.Sort, and
 * matrix tests use Matrix's static multiply methods. The sorted arrays and product matrices are
 * discarded; only elapsed time is reported.
 */
using System;
using System.Threading;

namespace ParallelMark
{
    class Program
    {
        // Matrix multiplication methods
        enum MatrixMulMode { Linear, Threads, ParallelDo, ParallelFor, ThreadPool };
        // Quicksort methods
        enum QSortMode { Linear, Threads, ParallelFX, ThreadPool, ArraySort };

        /// <summary>
        /// WaitHandle.WaitAll over several handles, used by the thread and pool variants, is not
        /// supported on an STA thread, so the entry thread is marked MTA.
        /// </summary>
        [MTAThread]
        static void Main(string[] args)
        {
            Console.WriteLine(".NET Parallel computation benchmark");

            bool Done = false;
            // Keys are read without echo; keys outside the menu fall through the switch and the
            // menu is printed again, and only 'q' ends the loop.
            while (Done == false)
            {
                // Show menu
                Console.WriteLine("Please select one of the tests:\nQuicksort:\n a - Linear\n b - Managed threads\n c - ParallelFX\n d - ThreadPool\n e - Array.Sort()\n\nMatrices multiplication:\n f - Linear\n g - Managed threads\n h - Parallel.Do()\n i - Parallel.For()\n j - ThreadPool\n\nPress q to quit\n");
                // Read user input
                ConsoleKeyInfo k = Console.ReadKey(true);

                // Run a test
                switch (k.KeyChar)
                {
                    case 'a':
                        QSort(QSortMode.Linear);
                        break;
                    case 'b':
                        QSort(QSortMode.Threads);
                        break;
                    case 'c':
                        QSort(QSortMode.ParallelFX);
                        break;
                    case 'd':
                        QSort(QSortMode.ThreadPool);
                        break;
                    case 'e':
                        QSort(QSortMode.ArraySort);
                        break;

                    case 'f':
                        MxMul(MatrixMulMode.Linear);
                        break;
                    case 'g':
                        MxMul(MatrixMulMode.Threads);
                        break;
                    case 'h':
                        MxMul(MatrixMulMode.ParallelDo);
                        break;
                    case 'i':
                        MxMul(MatrixMulMode.ParallelFor);
                        break;
                    case 'j':
                        MxMul(MatrixMulMode.ThreadPool);
                        break;

                    case 'q':
                        Done = true;
                        break;
                }
            }
        }

        // Quicksort
        static void QSort(QSortMode mode)
        {
            // total accumulates milliseconds across all runs for the final average; time holds the
            // latest run only.
            int total = 0;
            int time = 0;
            int tests = 10;

            Console.WriteLine("\n\nRunning {0} Quicksort tests...", tests);

            // Prepare and perform a number of tests
            for (int t = 0; t < tests; t++)
            {
                // Prepare randomly generated array
                Random rnd = new Random(t * 31337);
                // Ten million ints per run, regenerated from seed t * 31337 so every mode sorts
                // the same sequence for test t; values fall in [10, 90,000,000) because Next's
                // upper bound is exclusive.
                int[] array = new int[(int)Math.Pow(10,7)];
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = rnd.Next(10, 9 * array.Length);
                }
                // Collecting before the timer starts keeps reclaiming the previous run's array out
                // of the measured time.
                GC.Collect();

                // Initialize
                QuickSort<int> qsorter = new QuickSort<int>();

                // Perform a test
                int start = Environment.TickCount;
                // Every mode sorts array in place; a new QuickSort per run means no array
                // reference carries over between runs.
                switch (mode)
                {
                    case QSortMode.Linear:
                        qsorter.Sort(array);
                        break;
                    case QSortMode.Threads:
                        qsorter.SortParallelThreads(array);
                        break;
                    case QSortMode.ParallelFX:
                        qsorter.SortParallelFX(array);
                        break;
                    case QSortMode.ThreadPool:
                        qsorter.SortParallelThreadPool(array);
                        break;
                    case QSortMode.ArraySort:
                        Array.Sort<int>(array);
                        break;
                }
                // Elapsed milliseconds from Environment.TickCount; 1234 ms prints as "1.23" under
                // the "#0.##" format.
                time = Environment.TickCount - start;
                total += time;

                // Print out the result
                Console.WriteLine("Test #{0}: (" + (time / 1000.0).ToString("#0.##") + " seconds)", t + 1);
            }

            // Converts the total to average seconds: 12345 ms over 10 tests gives 12345 / 10000 =
            // 1.2345, printed "1.23".
            Console.WriteLine("\nAverage result: (" + ((double)total / (tests * 1000)).ToString("#0.##") + " seconds)");
            Console.WriteLine("\n\nPress any key to continue...\n\n");
            // Waits for a key so the results stay visible before the menu is printed again.
            Console.ReadKey(true);
        }


        // Matrices multiplication tests
        static void MxMul(MatrixMulMode mode)
        {
            int total = 0;
            int time = 0;
            int tests = 5;
            // Side length of both square operands; at 1000 each product takes 1000^3, one billion,
            // multiply-adds.
            int n = 1000;

            Console.WriteLine("\n\nRunning {0} Matrices multiplication tests...", tests);

            // Prepare and perform a number of tests
            for (int t=0; t<tests; t++)
            {
                // Prepare a pair of matrices
                Matrix m1 = new Matrix(n, true, t);
                // Seeded with the same t as m1, so both operands hold identical values and every
                // mode multiplies the same pair for a given test.
                Matrix m2 = new Matrix(n, true, t);
                GC.Collect();

                // Perform a test
                int start = Environment.TickCount;
                switch (mode)
                {	
                    case MatrixMulMode.Linear:
                        Matrix.MultiplyLinear(m1, m2);
                        break;
                    case MatrixMulMode.Threads:
                        Matrix.MultiplyThreads(m1, m2);
                        break;
                    case MatrixMulMode.ParallelDo:
                        Matrix.MultiplyFXDo(m1, m2);
                        break;
                    case MatrixMulMode.ParallelFor:
                        Matrix.MultiplyFXFor(m1, m2);
                        break;
                    case MatrixMulMode.ThreadPool:
                        Matrix.MultiplyThreadPool(m1, m2);
                        break;
                }
                // The measured span includes allocating the zeroed result matrix as well as
                // filling it.
                time = Environment.TickCount - start;
                total += time;

                // Print out the result
                Console.WriteLine("Test #{0}: (" + (time / 1000.0).ToString("#0.##") + " seconds)", t + 1);
            }

            // Average in seconds over five runs; 20000 ms total gives 20000 / 5000 = 4, printed
            // "4".
            Console.WriteLine("\nAverage result: (" + ((double)total / (tests * 1000)).ToString("#0.##") + " seconds)");
            Console.WriteLine("\n\nPress any key to continue...\n\n");
            Console.ReadKey(true);
        }
    }
}
