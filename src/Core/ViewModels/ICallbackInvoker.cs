/*
 * Paired contracts: an invoker holds a listener, which carries a return value.
 */
namespace cyriLia.Certificati.Core.ViewModels
{
  public interface ICallbackInvoker<T>
  {
    ICallbackListener<T> Callback { get; set; }
  }

  public interface ICallbackListener<T>
  {
    T ReturnValue { get; set; }
  }
}
