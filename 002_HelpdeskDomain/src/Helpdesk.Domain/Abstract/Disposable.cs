using System;

namespace Helpdesk.Domain.Abstract
{
  /// <summary>
  /// Represents a base class that disposes its resources once, through DisposeCore.
  /// </summary>
  public abstract class Disposable : IDisposable
  {
    private bool isDisposed;

    ~Disposable()
    {
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
      if (!isDisposed && disposing)
        DisposeCore();

      isDisposed = true;
    }

    protected virtual void DisposeCore()
    {
    }
  }
}
