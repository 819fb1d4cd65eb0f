/*
 * Yields the index sequence 0 to n-1 for a count, an array, a Buffer or an Axes, so foreach can
 * walk positions rather than elements. Each overload is a lazy iterator and yields nothing for
 * zero or empty length.
 */
using System;
using System.Collections;

namespace zenveDor
{
  internal class Indices
  {
    internal static IEnumerable Of(int value)
    {
      // A negative value yields nothing, since the loop condition fails at once.
      for (int i = 0; i < value; i++)
      {
        yield return i;
      }
    }

    internal static IEnumerable Of(object[] array)
    {
      for (int i = 0; i < array.Length; i++)
      {
        yield return i;
      }
    }

    internal static IEnumerable Of(byte[] array)
    {
      for (int i = 0; i < array.Length; i++)
      {
        yield return i;
      }
    }

    internal static IEnumerable Of(Buffer buffer)
    {
      for (int i = 0; i < buffer.Length; i++)
      {
        yield return i;
      }
    }

    internal static IEnumerable Of(Axes axes)
    {
      for (int i = 0; i < axes.Length; i++)
      {
        yield return i;
      }
    }

    public Indices()
    {
    }
  }
}
