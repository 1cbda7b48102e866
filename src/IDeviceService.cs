namespace cyriLia.Certificati
{
  /// <summary>
  /// Marker of the services that the platform registers with ApplicationController.
  /// </summary>
  public interface IDeviceService
  {
  }
}
