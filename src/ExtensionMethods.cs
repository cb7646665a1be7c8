/*
 * Null-guarded helpers call a function on a non-null object or else fall back to ifNull or a
 * default; Dump writes an object to the console.
 */
using System;

public static class ExtensionMethods
{
    public static TResult attemptTo<T, TResult>(this T obj, Func<T, TResult> func, Func<TResult> ifNull = null) where TResult : class
    {
        return obj == null ? ifNull == null ? (TResult) null : ifNull() : func(obj);
    }
    public static TResult? IfNotNullVal<T, TResult>(this T obj, Func<T, TResult> func, Func<TResult> ifNull = null) where TResult : struct
    {
        // Without ifNull, a null object gives default(TResult), such as 0, rather than null.
        return obj == null ? ifNull == null ? default(TResult) : ifNull() : func(obj);
    }

    public static void Dump(this object obj)
    {
        Console.WriteLine(obj);
    }
}
