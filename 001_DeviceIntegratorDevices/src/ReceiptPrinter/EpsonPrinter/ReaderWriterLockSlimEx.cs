/*
 * Wraps ReaderWriterLockSlim modes in disposable objects so a lock can be held by a using block.
 * Each extension method builds an RLock, WLock or RWLock, which enters its mode in the constructor
 * and leaves it once on Dispose, guarded by the disposed flag in RWLockBase. RWLock.Upgrade takes
 * a write lock while the upgradeable read is held. ReaderLockEnumerator holds a read lock from
 * construction until Dispose and forwards enumeration to the wrapped enumerator.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter
{
  public static class ReaderWriterLockSlimEx
  {
    public static RWLockBase GetReaderLock(this ReaderWriterLockSlim l)
    {
      return new RLock(l);
    }

    public static RWLockBase GetWriterLock(this ReaderWriterLockSlim l)
    {
      return new WLock(l);
    }

    public static RWLock GetUpgradeableReaderLock(this ReaderWriterLockSlim l)
    {
      return new RWLock(l);
    }
  }


  public class ReaderLockEnumerator<T>
    : IEnumerator<T>
  {
    private readonly IEnumerator<T> _Default;
    private bool _Disposed;
    private readonly ReaderWriterLockSlim _Lock;

    public ReaderLockEnumerator(ReaderWriterLockSlim theLock, IEnumerator<T> collection)
    {
      _Lock = theLock;
      _Default = collection;
      // The lock is entered here, so the enumerator must be disposed, as foreach does, and on the
      // same thread, because ReaderWriterLockSlim ties each held lock to the thread that entered
      // it.
      _Lock.EnterReadLock();
    }

    #region IEnumerator<T> Members

    public T Current
    {
      get { return _Default.Current; }
    }

    public void Dispose()
    {
      // A second Dispose must not exit the read lock again, because exiting a lock that is not
      // held throws.
      if (!_Disposed)
      {
        _Disposed = true;
        _Lock.ExitReadLock();
        GC.SuppressFinalize(this);
      }
    }

    #endregion

    #region IEnumerator Members

    object IEnumerator.Current
    {
      get { return _Default.Current; }
    }

    public bool MoveNext()
    {
      return _Default.MoveNext();
    }

    public void Reset()
    {
      _Default.Reset();
    }

    #endregion
  }

  #region ** RWBase

  public abstract class RWLockBase : IDisposable
  {
    private bool _Disposed;
    /// <summary>
    /// Records which mode this wrapper holds, for callers that need to check it.
    /// </summary>
    public readonly LockType Type;
    protected ReaderWriterLockSlim _Parent;

    public ReaderWriterLockSlim Lock { get { return _Parent; } }

    protected RWLockBase(ReaderWriterLockSlim parent, LockType type)
    {
      _Parent = parent;
      Type = type;
    }

    public void Dispose()
    {
      if (!_Disposed)
      {
        // The flag is set before OnDispose, so repeated Dispose calls never release the lock
        // twice.
        _Disposed = true;
        OnDispose();
        GC.SuppressFinalize(this);
      }
    }

    protected abstract void OnDispose();
  }

  public class RLock : RWLockBase
  {
    public RLock(ReaderWriterLockSlim r)
      : base(r, LockType.Read)
    {
      _Parent.EnterReadLock();
    }

    protected override void OnDispose()
    {
      _Parent.ExitReadLock();
    }
  }

  public class WLock : RWLockBase
  {
    public WLock(ReaderWriterLockSlim r)
      : base(r, LockType.Write)
    {
      _Parent.EnterWriteLock();
    }

    protected override void OnDispose()
    {
      _Parent.ExitWriteLock();
    }
  }

  public class RWLock : RWLockBase
  {
    public RWLock(ReaderWriterLockSlim r)
      : base(r, LockType.UpgradeableRead)
    {
      _Parent.EnterUpgradeableReadLock();
    }

    protected override void OnDispose()
    {
      _Parent.ExitUpgradeableReadLock();
    }

    /// <summary>
    /// Enters write mode while the upgradeable read is still held; dispose the returned WLock
    /// before this RWLock so the locks are released in reverse order.
    /// </summary>
    public WLock Upgrade()
    {
      return new WLock(_Parent);
    }
  }

  #endregion ** RWBase
}
