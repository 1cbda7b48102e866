/*
 * Names the two kinds of choice, region or Asl, as enum values.
 */
namespace cyriLia.Certificati
{
  public enum ChooseTypes
  {
    Region,
    Asl
  }
}
