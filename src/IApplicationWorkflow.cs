/*
 * Contract for page navigation with optional state and argument maps, running actions on the main
 * thread, and fetching or clearing arguments stored under a handle.
 */
using System;
using System.Collections.Generic;

namespace cyriLia.Certificati
{
  public interface IApplicationWorkflow : IDeviceService
  {
    void NavigateTo(string identifier);
    void NavigateTo(string identifier, IDictionary<string, object> arguments);
    void NavigateTo(string identifier, object state, IDictionary<string,object> arguments);
    void NavigateBack();
    void NavigateBack(IDictionary<string, object> arguments);
    void RunOnMainThread(Action action);
    T GetArgument<T>(string handle, string name);
    void CleanUpArguments(string handle);
  }
}
