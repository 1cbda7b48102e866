/*
 * Application mode values, with Default as zero and SingleCall as one.
 */
namespace cyriLia.Certificati.Core
{
  public enum AppMode
  {
    Default = 0,
    SingleCall = 1
  }
}
