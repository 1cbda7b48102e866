/*
 * Saves and reads Practitioner records in the AppData database through ConnectionProvider.
 */
using cyriLia.Certificati.Code.Data;
using cyriLia.Certificati.Shared;
using cyriLia.Certificati.Core.Model;

namespace cyriLia.Certificati.Core.Data
{
    public class PractitionerDAL : IDAL
    {
        public static Practitioner Save(Practitioner practitioner)
        {
            // Inserts a new row or replaces the one with the same key, then returns the same
            // instance it was given.
            ConnectionProvider.Get(Databases.AppData).InsertOrReplace(practitioner);
            return practitioner;
        }

        public static Practitioner Read(string subjectId)
        {
            // The id is lower-cased before the key lookup, so stored keys must be lower case to be
            // found.
            return ConnectionProvider
                   .Get(Databases.AppData)
                   .Find<Practitioner>(subjectId.ToLower());
        }
    }
}
