/*
 * Contract that exposes device, application, archive and operating system details as read-only
 * strings.
 */
namespace cyriLia.Certificati
{
  public interface IDeviceInfo : IDeviceService
  {
    string DeviceId { get; }
    string DeviceName { get; }

    string ApplicationName { get; }
    string ApplicationVersion { get; }

    string ArchiveId { get;  }

    string OS { get; }
    string OSVersion { get; }
    string OSArchitecture { get; }
  }
}
