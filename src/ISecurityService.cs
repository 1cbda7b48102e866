/*
 * Contract for checking for, validating, setting and reading the access code.
 */
namespace cyriLia.Certificati
{
  public interface ISecurityService : IDeviceService
  {
    bool HasAccessCode();
    bool IsAccessCodeValid(string accessCode);
    void SetAccessCode(string accessCode);
    string GetAccessCode();
  }
}
