/*
 * Value-type set of filters; unset dates default to DateTime.MinValue and unset strings to null.
 */
using System;

namespace cyriLia.Certificati
{
  public struct RetrieveParameters
  {
    public string PractitionerId;
    public string Status;

    public DateTime PublishedMin;
    public DateTime PublishedMax;

    public string RelativeAddress;
  }
}
