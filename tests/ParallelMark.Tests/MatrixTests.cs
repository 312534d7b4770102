/*
 * Checks every multiplication method of Matrix against one fixed 3×3 product and one size
 * mismatch. Each theory runs once per name in Methods, and Run picks the method by that name. Left
 * and Right build fresh matrices on each call, so no run sees another run's output.
 */
using System;
using ParallelMark;
using Xunit;

namespace ParallelMark.Tests
{
    public class MatrixTests
    {
        public static TheoryData<string> Methods = new TheoryData<string>
        {
            "MultiplyLinear", "MultiplyThreads", "MultiplyFXDo", "MultiplyFXFor", "MultiplyThreadPool"
        };

        /// <summary>
        /// Any name that matches no case falls to MultiplyThreadPool, so a misspelt entry in
        /// Methods would test that method instead.
        /// </summary>
        private static Matrix Run(string method, Matrix m1, Matrix m2)
        {
            switch (method)
            {
                case "MultiplyLinear":
                    return Matrix.MultiplyLinear(m1, m2);
                case "MultiplyThreads":
                    return Matrix.MultiplyThreads(m1, m2);
                case "MultiplyFXDo":
                    return Matrix.MultiplyFXDo(m1, m2);
                case "MultiplyFXFor":
                    return Matrix.MultiplyFXFor(m1, m2);
                default:
                    return Matrix.MultiplyThreadPool(m1, m2);
            }
        }

        private static Matrix Fill(double[,] values)
        {
            // The matrix is built square from the row count alone, so values must be n×n; the
            // column count only bounds the copy loop.
            Matrix m = new Matrix(values.GetLength(0));
            for (int i = 0; i < values.GetLength(0); i++)
            {
                for (int j = 0; j < values.GetLength(1); j++)
                {
                    m[i, j] = values[i, j];
                }
            }
            return m;
        }

        private static void AssertProduct(Matrix result)
        {
            // Worked product of Left and Right: row 0 is 1·2+2·1+3·0=4, 1·0+2·3+3·1=9 and
            // 1·1+2·0+3·4=13; the last entry is 7·1+8·0+10·4=47.
            double[,] expected = { { 4, 9, 13 }, { 13, 21, 28 }, { 22, 34, 47 } };
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    Assert.Equal(expected[i, j], result[i, j]);
                }
            }
        }

        private static Matrix Left()
        {
            return Fill(new double[,] { { 1, 2, 3 }, { 4, 5, 6 }, { 7, 8, 10 } });
        }

        private static Matrix Right()
        {
            return Fill(new double[,] { { 2, 0, 1 }, { 1, 3, 0 }, { 0, 1, 4 } });
        }

        // Three rows split into halves of one and two rows.
        [Theory]
        [MemberData(nameof(Methods))]
        public void MultipliesOddSizedMatrices(string method)
        {
            AssertProduct(Run(method, Left(), Right()));
        }

        [Theory]
        [MemberData(nameof(Methods))]
        public void MismatchedSizesThrow(string method)
        {
            // Assert.Throws demands exactly Exception, not a subclass, and the message must match
            // word for word.
            Exception e = Assert.Throws<Exception>(() => Run(method, new Matrix(2), new Matrix(3)));
            Assert.Equal("Columns and rows number must match in both matrices", e.Message);
        }

        // MultiplyThreads and MultiplyThreadPool share static events, which must be unset again
        // after each multiply.
        [Fact]
        public void ThreadedMultipliesShareEventsInTurn()
        {
            // Two rounds interleave the methods, so each multiply starts after the other one has
            // already used the shared events.
            for (int run = 0; run < 2; run++)
            {
                AssertProduct(Matrix.MultiplyThreads(Left(), Right()));
                AssertProduct(Matrix.MultiplyThreadPool(Left(), Right()));
            }
        }
    }
}
