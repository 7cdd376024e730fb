/*
 * Wraps a function so its results are read with index syntax; nothing is stored.
 */
using System;

public class ReadOnlyPropertyIndexer<TIndex, TValue>
{
  private readonly Func<TIndex, TValue> callback;

  public ReadOnlyPropertyIndexer(Func<TIndex, TValue> callback)
  {
    this.callback = callback;
  }

  public TValue this[TIndex idx]
  {
    get
    {
      return this.callback(idx);
    }
  }
}
