/*
 * Holds a square matrix of doubles and multiplies two of them in five ways, all computing the same
 * row-by-column dot products. Each multiply checks the inner dimension and allocates a zeroed
 * result. It then fills the result rows in one pass, in two concurrent halves, or one row per
 * parallel iteration. Concurrent workers never write the same result row, so the result needs no
 * locking. The two thread-based variants share a static pair of auto-reset events and block on
 * both before returning.
 */
using System;
using System.Threading;

namespace ParallelMark
{
    public class Matrix
    {
        private int rows;
        private int columns;
        /// <summary>
        /// Indexed [row, column]; every instance is built size by size, so rows and columns always
        /// hold the same value.
        /// </summary>
        private double[,] matrix;

        // Constructor(s)
        public Matrix(int size, bool isRandom, int seed)
        {
            rows = size;
            columns = size;
            matrix = new double[rows, columns];

            if (isRandom)
            {
                // A fixed seed yields the same entries every time, each in [0, 100), so runs with
                // equal seeds compare the same data.
                Random rnd = new Random(seed);
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < columns; j++)
                    {
                        matrix[i, j] = rnd.NextDouble() * 100;
                    }
                }
            }
            else
            {
                // Erase matrix
                for (int i = 0; i < rows; i++)
                {
                    // A new double array already holds zeros; this pass only rewrites them.
                    for (int j = 0; j < columns; j++)
                    {
                        matrix[i, j] = 0;
                    }
                }
            }
        }
        /// <summary>
        /// Gives a zero-filled matrix; the seed is ignored because isRandom is false.
        /// </summary>
        public Matrix(int size) : this(size, false, 0) {}

        // Public methods

        public double this[int i, int j]
        {
            get { return matrix[i, j]; }
            set { matrix[i, j] = value; }
        }

        #region Multiplication
        // MultiplyMatrix
        static private void Multiply(Matrix m1, Matrix m2, Matrix resMatrix, int beg, int end)
        {
            // Fills only result rows beg through end - 1, so calls with adjacent ranges never
            // touch each other's rows; for 4 rows, [0,2) and [2,4) cover everything.
            for (int i = beg; i < end; i++)
            {
                for (int j = 0; j < m2.columns; j++)
                {
                    double v = 0;
                    // k runs over the shared inner dimension, summing row i of m1 times column j
                    // of m2.
                    for (int k = 0; k <= m1.columns - 1; k++)
                    {
                        v += m1[i, k] * m2[k, j];
                    }
                    resMatrix[i, j] = v;
                }
            }
        }
        // Linear multiplication
        public static Matrix MultiplyLinear(Matrix m1, Matrix m2)
        {
            if (m1.columns != m2.rows)
            {
                throw new Exception("Columns and rows number must match in both matrices");
            }
            // Sized by m1.rows alone, which holds because every Matrix is square.
            Matrix resMatrix = new Matrix(m1.rows);
            Multiply(m1, m2, resMatrix, 0, m1.rows);

            return resMatrix;
        }

        // Parallel multiply
        public static Matrix MultiplyFXDo(Matrix m1, Matrix m2)
        {
            if (m1.columns != m2.rows)
            {
                throw new Exception("Columns and rows number must match in both matrices");
            }
            Matrix resMatrix = new Matrix(m1.rows);

            // Parallel.Do returns once both halves finish; 1000 rows split into 0-499 and 500-999,
            // and with 5 rows the second half takes rows 2-4.
            Parallel.Do(() => Multiply(m1, m2, resMatrix, 0, m1.rows / 2),
                        () => Multiply(m1, m2, resMatrix, m1.rows / 2, m1.rows));

            return resMatrix;
        }

        public static Matrix MultiplyFXFor(Matrix m1, Matrix m2)
        {
            if (m1.columns != m2.rows)
            {
                throw new Exception("Columns and rows number must match in both matrices");
            }
            Matrix resMatrix = new Matrix(m1.rows);

            // Iteration i writes only row i of the result, so iterations may run in any order or
            // at the same time.
            Parallel.For(0, m1.rows, (i) =>
                {
                    for (int j=0; j<m2.columns; j++)
                    {
                        double v = 0;
                        for (int k=0; k < m1.columns; k++)
                        {
                            v += m1[i, k] * m2[k, j];
                        }
                        resMatrix[i, j] = v;
                    }
                });
            return resMatrix;
        }

        /// <summary>
        /// Shared by MultiplyThreads and MultiplyThreadPool; each worker sets its own event once,
        /// and WaitAll consumes both signals, leaving them unset for the next call.
        /// </summary>
        private static WaitHandle[] waitHandles = new WaitHandle[] { new AutoResetEvent(false), new AutoResetEvent(false) };

        // Multiplication using local threads
        public static Matrix MultiplyThreads(Matrix m1, Matrix m2)
        {
            if (m1.columns != m2.rows)
            {
                throw new Exception("Columns and rows number must match in both matrices");
            }
            Matrix resMatrix = new Matrix(m1.rows);
            // The threads are never joined; completion is seen only through the two events.
            Thread[] tthreads = new Thread[2];
            
            // Thread 1
            tthreads[0] = new Thread( () =>
                {
                    Multiply(m1, m2, resMatrix, 0, m1.rows / 2);
                    ((AutoResetEvent)waitHandles[0]).Set();
                });
            
            // Thread 2
            tthreads[1] = new Thread( () =>
                {
                    Multiply(m1, m2, resMatrix, m1.rows / 2, m1.rows);
                    ((AutoResetEvent)waitHandles[1]).Set();
                });

            tthreads[0].Start();
            tthreads[1].Start();

            // Waiting on several handles at once needs an MTA thread, which Program's Main
            // provides.
            WaitHandle.WaitAll(waitHandles);

            return resMatrix;
        }

        // Multiplication using ThreadPool
        public static Matrix MultiplyThreadPool(Matrix m1, Matrix m2)
        {
            if (m1.columns != m2.rows)
            {
                throw new Exception("Columns and rows number must match in both matrices");
            }
            Matrix resMatrix = new Matrix(m1.rows);

            // Thread 1
            ThreadPool.QueueUserWorkItem(new WaitCallback(delegate
                {
                    // Same half split as MultiplyThreads, run on pool threads instead of dedicated
                    // ones.
                    Multiply(m1, m2, resMatrix, 0, m1.rows / 2);
                    ((AutoResetEvent)waitHandles[0]).Set();
                })); 
            
            // Thread 2
            ThreadPool.QueueUserWorkItem(new WaitCallback(delegate
                {
                    Multiply(m1, m2, resMatrix, m1.rows / 2, m1.rows);
                    ((AutoResetEvent)waitHandles[1]).Set();
                }));

            WaitHandle.WaitAll(waitHandles);
            return resMatrix;
        }
        #endregion
    }
}
