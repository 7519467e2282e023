/*
 * Assertion helpers that check a condition and throw when it fails: AssertException for internal
 * invariants, and ArgumentNullException or ArgumentOutOfRangeException for the Argument* checks on
 * parameters. Each method returns normally when its check passes and otherwise throws at once, so
 * a call acts as a gate before the code that follows it. The caller's text reaches AssertException
 * either as one string or as a format string with arguments. The equality, range and collection
 * checks build their own format string that carries the caller's message together with the values
 * involved.
 */
using System.Collections;
using System.Collections.Generic;
using System;

static class Guard 
{
    #region Boolean assert common
    public static void IsTrue (bool condition, string formatString, params object [] args) 
    {
        if (!condition) throw new AssertException (formatString, args);
    }

    public static void IsTrue (bool condition, string invariant) 
    {
        if (!condition) throw new AssertException (invariant);
    }


    public static void IsFalse (bool condition, string formatString, params object [] args) 
    {
        if (condition) throw new AssertException (formatString, args);
    }

    public static void IsFalse (bool condition, string invariant) 
    {
        if (condition) throw new AssertException (invariant);
    }
    #endregion

    #region Equality
    /// <summary>
    /// Compares with the static Object.Equals, so two nulls count as equal and value types are
    /// boxed and compared through their Equals override.
    /// </summary>
    public static void AreEqual<T> (T expected, T actual, string message)
    {
        if (!Object.Equals (expected, actual)) 
        {
            throw new AssertException ("{0}\r\n Expected {1} actual {2}", new object[] { message, expected, actual });
        }
    }

    /// <summary>
    /// The caller's message is filled in with String.Format first and then becomes argument {0} of
    /// the outer format string, which adds the expected and actual values.
    /// </summary>
    public static void AreEqual<T> (T expected, T actual, string message, params object[] args)
    {
        if (!Object.Equals (expected, actual)) 
        {
            throw new AssertException ("{0}\r\n Expected {1} actual {2}", new object[] { String.Format (message, args), expected, actual });
        }

    }

    public static void AreNotEqual<T> (T expected, T actual, string message)
    {
        if (Object.Equals (expected, actual)) 
        {
            throw new AssertException ("{0}\r\n Didn't expect {1} actual {2}", new object[] { message, expected, actual });
        }
    }
    #endregion

    #region Range
    /// <summary>
    /// Both bounds are inclusive. With min 1 and max 10, an actual of 10 passes and 11 throws with
    /// the "at most" text. The lower bound is checked first.
    /// </summary>
    public static void InRange (long min, long max, long actual, string message)
    {
        if (actual < min) 
        {
            throw new AssertException ("{0}\r\n Expected at least {1} actual {2}", new object[] { message, min, actual }); 
        }

        if (actual > max) 
        {
            throw new AssertException ("{0}\r\n Expected at most {1} actual {2}", new object[] { message, max, actual });
        }
    }

    /// <summary>
    /// Passing long.MaxValue as the upper bound means only the lower check can ever fail.
    /// </summary>
    public static void AtLeast (long min, long actual, string message)
    {
        InRange (min, long.MaxValue, actual, message);
    }
    #endregion

    #region Nullness
    public static void IsNotNull<T> (T target, string formatString, params object [] args) 
        where T : class
    {
        if (target == null)
        {
            throw new AssertException (formatString, args);
        }
    }

    public static void IsNotNull<T> (T target, string message) 
        where T : class
    {
        if (target == null)
        {
            throw new AssertException (message);
        }
    }

    /// <summary>
    /// Null fails with the same message. Emptiness is found by starting enumeration and returning
    /// at the first element, so at most one element is read and a lazy sequence is not walked in
    /// full; an empty one reaches Fail with no format arguments.
    /// </summary>
    public static void IsNotEmpty<T> (T target, string message) 
        where T : class, IEnumerable
    {
        IsNotNull (target, message);

        foreach (object t in target)
        {
            return; 
        }

        Fail (message);
    }

    public static void ArgumentNotNull<T> (T target, string paramName) 
        where T : class
    {
        if (target == null)
        {
            throw new ArgumentNullException (paramName);
        }
    }

    /// <summary>
    /// Uses the same one-element probe as IsNotEmpty but throws the standard argument exceptions
    /// naming paramName: null gives ArgumentNullException and an empty sequence gives
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static void ArgumentNotEmpty<T> (T target, string paramName)
        where T : class, IEnumerable
    {
        ArgumentNotNull (target, paramName);

        foreach (object t in target)
        {
            return;
        }

        throw new ArgumentOutOfRangeException (paramName, "This parameter cannot be empty");
    }


    public static void IsNull<T> (T target, string message) 
        where T : class
    {
        if (target != null)
        {
            throw new AssertException (message);
        }
    }
    #endregion

    #region Collections
    public static void Contains<T> (System.Collections.Generic.ICollection<T> set,
                                    T element,
                                    string message)
    {
        if (!set.Contains (element)) 
        {
            throw new AssertException ("{0}\r\n Actual {1}", new object[] { message, element });
        }
    }

    public static void IsNotEmpty<T> (System.Collections.Generic.ICollection<T> collection, 
                                      string message, 
                                      params object [] args)
    {
        if (collection.Count == 0)
        {
            throw new AssertException ("{0}\r\nCollection was unexpectedly empty", new object[] { String.Format (message, args) });
        }
    }

    /// <summary>
    /// Throws on the first element found and includes that element in the message; an empty
    /// sequence returns without effect.
    /// </summary>
    public static void IsEmpty<T> (System.Collections.Generic.IEnumerable<T> collection,
                                   string message)
    {
        foreach (T t in collection) 
        {
            throw new AssertException ("{0}\r\nCollection was unexpectedly nonempty.  Contained {1}", new object[] { message, t });
        }
    }

    #endregion

    public static void Fail (string message, params object [] args)
    {
        throw new AssertException (message, args);
    }

    /// <summary>
    /// Checks at run time that T is an enum that carries FlagsAttribute directly (inherited
    /// attributes are not searched), that its member values use disjoint bits, and that together
    /// they set at least one bit.
    /// </summary>
    public static void IsFlagsEnum<T>()
    {
        Type t = typeof(T);
        IsTrue (t.IsEnum, "{0} is not an enum at all!", t);
        object[] foo = t.GetCustomAttributes (typeof(FlagsAttribute), false);
        // GetCustomAttributes returns object[], which as an array satisfies the
        // ICollection<object> overload of IsNotEmpty.
        IsNotEmpty<object> (foo, "{0} is not marked as flags!", t);
        int seenSofar = 0;
        // Each value is tested against the bits gathered so far and then merged into them. Values
        // 1, 2 and 4 pass and leave 7; values 1, 2 and 3 fail at 3 because 3 & 3 is 3. A
        // zero-valued member always passes this test, since 0 & anything is 0.
        foreach (int xxx in Enum.GetValues (t)) 
        {
            AreEqual (0, xxx & seenSofar, "{0} is not disjoint!", t);
            seenSofar |= xxx;
        }
        IsFalse (0 == seenSofar, "Enum {0} has no nonzero members!", t);
    }
}
