/*
 * Contract for reading and writing named string settings on the device.
 */
namespace cyriLia.Certificati
{
  public interface IApplicationSettings : IDeviceService
  {
    string Get(string name);
    void Set(string name, string value);
  }
}
