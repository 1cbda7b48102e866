/*
 * Contract for searching items by text, either directly or as a task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace cyriLia.Certificati.Core
{
  public interface ISearchable<T>
  {
    IEnumerable<T> Search(string text);
    Task<IEnumerable<T>> BeginSearch(string text);
  }
}
