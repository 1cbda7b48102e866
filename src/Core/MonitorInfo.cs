/*
 * Carries the outcome of one synchronization run, meaning its times, status, error text and
 * per-kind counts, plus the practitioner it ran for, and Send reads every property into the
 * report.
 */
using cyriLia.Certificati.Core.Model;
using System;

namespace cyriLia.Certificati.Core
{
  public class MonitorInfo
  {
    public string ErrorMessage { get; set; }

    public DateTime LastSuccessful { get; set; }

    public DateTime Finish { get; set; }

    public DateTime Start { get; set; }

    public string Status { get; set; }

    public int Failed { get; set; }

    public int Deleted { get; set; }

    public int Updated { get; set; }

    public int Created { get; set; }

    public Practitioner Practitioner { get; set; }
  }
}
