/*
 * Groups string constants for page identifiers and argument names into two nested static classes.
 * The identifiers have the string form that IApplicationWorkflow.NavigateTo takes as its
 * identifier. The argument names have the string form of the keys in its argument dictionaries and
 * of the names GetArgument takes.
 */
namespace cyriLia.Certificati
{
  public static class Pages
  {
    public static class Identifiers
    {
      public static string AccessCode = "accessCode";
      public static string SetAccessCode = "setAccessCode";
      public static string Patients = "patientList";
      public static string SogeiAuthorization = "sogeiAuthorization";
      public static string UsageRights = "usageRights";
      public static string Welcome = "welcome";
      public static string PatientDetail = "patientDetail";
      public static string EditPatient = "editPatient";
      public static string SendMEF = "sendMEF";
      public static string SendSMS = "sendSMS";
      public static string SendMail = "sendMail";
      public static string Map = "map";
      public static string Phone = "phone";
      public static string SicknessNotesSent = "sentSicknessNotes";
      public static string Settings = "settings";
      public static string AslAndRegionalCode = "aslAndRegionalCode";
      public static string NewCertificate = "newCertificate";
      public static string RegionSelector = "regionSelector";
      public static string AslSelector = "aslSelector";
    }

    public static class Arguments
    {
      public static string ProtocolId = "protocolId";
      public static string Patient = "patient";
      public static string Practitioner = "practitioner";
      public static string ReleaseDate = "releaseDate";
      /// <summary>
      /// This field is declared as object although it holds a string, so using it as a key of an
      /// IDictionary&lt;string, object&gt; needs a cast to string.
      /// </summary>
      public static object ChooseType = "chooseType";
      public static string SicknessNote = "sicknessNote";
      public static string CallbackListener = "callbackListener";
      public static string RegionCode = "regionCode";
      public static string SentCloud = "sentCloud";
    }
  }
}
