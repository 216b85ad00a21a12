using System;
using System.Collections.Generic;

namespace Taldavex.Functional
{
    public static class FunctionalExtensions
    {
        /// <summary>
        ///  Takes a parameterized function and returns a chain of unary functions to produce the same result
        /// </summary>
        public static Func<T1, Func<T2, TResult>> Curry<T1, T2, TResult>(this Func<T1, T2, TResult> func)
        {
            // Curry((a, b) => a - b)(5)(2) gives 3; nothing runs until the second argument
            // arrives.
            return p1 => p2 => func(p1, p2);
        }

        /// <summary>
        ///  Takes a parameterized function and an argument to produce new function with an argument bound (and not bindable)
        /// </summary>
        public static Action<TArg2> Apply<TArg1, TArg2>(this Action<TArg1, TArg2> action, TArg1 arg1)
        {
            // arg1 is captured when Apply is called, so later changes to the caller's variable
            // have no effect.
            return arg2 => action(arg1, arg2);
        }

        /// <summary>
        ///  Takes a parameterized function and an argument to produce new function with an argument bound (and not bindable)
        /// </summary>
        public static Func<TArg2, TResult> Apply<TArg1, TArg2, TResult>(this Func<TArg1, TArg2, TResult> func, TArg1 arg1)
        {
            return arg2 => func(arg1, arg2);
        }

        /// <summary>
        /// Forward compose two functions to create a third, func1 is executed first then func2.
        ///
        /// e.g. `func1.ForwardCompose(func2).Invoke(2) == func2(func1(2))`
        /// </summary>
        public static Func<TSource, TResult> ForwardCompose<TSource, TIntermediate, TResult>(this Func<TSource, TIntermediate> func1, Func<TIntermediate, TResult> func2)
        {
            return source => func2(func1(source));
        }

        /// <summary>
        /// Turns a Func into an Action so it fits callbacks that take no result; the result is
        /// discarded.
        /// </summary>
        public static Action<T> IgnoreReturnValue<T, TResult>(this Func<T, TResult> func)
        {
            return args =>
            {
                func(args);
            };
        }

        public static void Map<T>(this ICollection<T> c, Action<T> f)
        {
            foreach (var e in c)
                f(e);
        }

        /// <summary>
        /// The list is sized from c.Count and keeps the order in which c is enumerated.
        /// </summary>
        public static ICollection<V> Map<T, V>(this ICollection<T> c, Func<T, V> f)
        {
            var output = new List<V>(c.Count);
            foreach (var e in c)
                output.Add(f(e));
            return output;
        }

        /// <summary>
        /// Keeps only the left values, in order; an empty input or one with only right values gives
        /// an empty list.
        /// </summary>
        public static ICollection<L> Left<L, R>(this ICollection<Either<L, R>> c)
        {
            var output = new List<L>();

            c.Map((e) => {
                if (e.IsLeft)
                    output.Add(e.LeftValue);
            });

            return output;
        }

        public static ICollection<R> Right<L, R>(this ICollection<Either<L, R>> c)
        {
            var output = new List<R>();

            c.Map((e) => {
                if (!e.IsLeft)
                    output.Add(e.RightValue);
            });

            return output;
        }

        /// <summary>
        /// Catches every exception from f and returns it as a value, so the caller never sees a
        /// throw here.
        /// </summary>
        public static Exceptional<T> TryRun<T>(this Func<T> f)
        {
            try
            {
                return Exceptional<T>.Value(f());
            }
            catch(Exception ex)
            {
                return Exceptional<T>.Exception(ex);
            }
        }
    }
}
