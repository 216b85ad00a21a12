/*
 * Two-case value types: Either holds one of a left or a right value, flagged by IsLeft, and
 * Exceptional fixes the left side to an Exception so that a computation's failure or its result
 * can be passed along as data. The static factories fill the unused side with its default. Match
 * picks which branch runs. The Apply and Or methods transform or replace one side and carry the
 * other through unchanged.
 */
using System;

namespace Taldavex.Functional
{
    public class Either<TLeft, TRight>
    {
        /// <summary>
        /// Tells which of the two fields is meaningful; the other holds its default, e.g. Right(5)
        /// on Either&lt;string, int&gt; leaves LeftValue null.
        /// </summary>
        public readonly bool IsLeft;
        public readonly TLeft LeftValue = default(TLeft);
        public readonly TRight RightValue = default(TRight);

        private Either()
        {
        }

        internal Either(bool isLeft, TLeft leftValue, TRight rightValue)
        {
            IsLeft = isLeft;
            LeftValue = leftValue;
            RightValue = rightValue;
        }

        public static Either<TLeft, TRight> Left(TLeft value)
        {
            return new Either<TLeft, TRight>(true, value, default(TRight));
        }

        public static Either<TLeft, TRight> Right(TRight value)
        {
            return new Either<TLeft, TRight>(false, default(TLeft), value);
        }

        /// <summary>
        /// Runs only the delegate for the occupied side and returns what it produces.
        /// </summary>
        public U Match<U>(Func<TLeft, U> ifLeft, Func<TRight, U> ifRight)
        {
            return IsLeft ? ifLeft(LeftValue) : ifRight(RightValue);
        }

        public void Match(Action<TLeft> ifLeft, Action<TRight> ifRight)
        {
            if (IsLeft)
                ifLeft(LeftValue);
            else
                ifRight(RightValue);
        }

        public Either<U, TRight> ApplyLeft<U>(Func<TLeft, U> handler)
        {
            return IsLeft ? Either<U, TRight>.Left(handler(LeftValue)) : Either<U, TRight>.Right(RightValue);
        }

        public Either<TLeft, U> ApplyRight<U>(Func<TRight, U> handler)
        {
            return IsLeft ? Either<TLeft, U>.Left(LeftValue) : Either<TLeft, U>.Right(handler(RightValue));
        }

        /// <summary>
        /// Moves the held value to the opposite side, so a Left of type A becomes a Right of the
        /// swapped type.
        /// </summary>
        public Either<TRight, TLeft> Swap()
        {
            return IsLeft ? Either<TRight, TLeft>.Right(LeftValue) : Either<TRight, TLeft>.Left(RightValue);
        }
    }

    public class Exceptional<TRight> : Either<Exception, TRight>
    {
        internal Exceptional(bool isLeft, Exception ex, TRight value) : base(isLeft, ex, value)
        {
        }

        public static Exceptional<TRight> Exception(Exception ex)
        {
            return new Exceptional<TRight>(true, ex, default(TRight));
        }

        public static Exceptional<TRight> Value(TRight value)
        {
            return new Exceptional<TRight>(false, null, value);
        }

        /// <summary>
        /// Hides the base ApplyRight so the result stays an Exceptional; a call made through an
        /// Either reference binds to the base method and yields a plain Either instead. A stored
        /// exception is passed on without running the handler.
        /// </summary>
        public new Exceptional<U> ApplyRight<U>(Func<TRight, U> handler)
        {
            return IsLeft ? Exceptional<U>.Exception(LeftValue) : Exceptional<U>.Value(handler(RightValue));
        }

        /// <summary>
        /// Throws the stored exception object on failure, otherwise returns the value.
        /// </summary>
        public TRight ThrowOrExtract()
        {
            if (IsLeft)
                throw LeftValue;
            return RightValue;
        }

        /// <summary>
        /// The fallback runs only on failure; a success returns this same instance.
        /// </summary>
        public Exceptional<TRight> Or(Func<Exceptional<TRight>> handler)
        {
            if (IsLeft)
                return handler();
            return this;
        }

        public TRight Or(Func<TRight> handler)
        {
            if (IsLeft)
                return handler();
            return RightValue;
        }
    }
}
