/*
 * View contracts: one accepts navigation arguments, and the generic one also holds a view model
 * derived from ViewModelBase.
 */
using System.Collections.Generic;
using cyriLia.Certificati.Core.ViewModels;

namespace cyriLia.Certificati
{
  public interface IView
  {
    void SetNavigationArguments(IDictionary<string, object> arguments);
  }

  public interface IView<TModel> : IView where TModel : ViewModelBase
  {
    TModel ViewModel { get; set; }
  }
}
