/*
 * Contract for handing an action to a device dispatcher.
 */
using System;

namespace cyriLia.Certificati
{
  public interface IDispatcherService : IDeviceService
  {
    void Dispatch(Action action);
  }
}
