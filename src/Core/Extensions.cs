/*
 * Provides extension methods used across the app: null-tolerant ordinal string comparisons, a
 * logged-in flag kept as a string property on Xamarin.Auth accounts, bulk insert-or-replace on a
 * SQLite-net connection, and small collection helpers. ContainsIgnoreCase routes through the
 * Contains overload below, so both share its null and empty handling. Login and Logout write the
 * property that IsLogged reads, and IsLogged treats an account with no such property as logged in.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SQLite;
using Xamarin.Auth;

namespace cyriLia.Certificati.Core
{
    public static class Extensions
    {
        public static bool ContainsIgnoreCase(this string source, string target)
        {
            return Extensions.Contains(source, target, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns false when either string is null or empty, so an empty target gives false rather
        /// than the match that string.IndexOf would report at position 0.
        /// </summary>
        public static bool Contains(this string source, string target, StringComparison comparison)
        {
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(target))
            {
                return false;
            }

            return source.IndexOf(target, comparison) >= 0;
        }

        /// <summary>
        /// Null and empty count as the same value, so null compared with "" gives true; otherwise
        /// the comparison is ordinal and culture-independent, e.g. "abc" and "ABC" give true.
        /// </summary>
        public static bool EqualsIgnoreCase(this string source, string target)
        {
            if (string.IsNullOrEmpty(source) && string.IsNullOrEmpty(target))
            {
                return true;
            }

            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(target))
            {
                return false;
            }

            return source.Equals(target, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A null account is never logged in.
        /// </summary>
        public static bool IsLogged(this Account account)
        {
            var result = false;
            if (account != null)
            {
                if (account.Properties.ContainsKey("IsLogged"))
                {
                    // TryParse leaves result false on unparsable text, so "True" or "true" gives
                    // true but "yes" gives false.
                    bool.TryParse(account.Properties["IsLogged"].ToString(), out result);
                }
                else
                {
                    // An account with no flag stored counts as logged in.
                    result = true;
                }
            }
            return result;
        }
        /// <summary>
        /// Stores bool.TrueString ("True"), which IsLogged parses back as true; Logout stores
        /// "False" the same way.
        /// </summary>
        public static void Login(this Account account)
        {
            if (account == null) { return; }

            if (account.Properties.ContainsKey("IsLogged"))
            {
                account.Properties["IsLogged"] = bool.TrueString;
            }
            else
            {
                account.Properties.Add("IsLogged", bool.TrueString);
            }
        }
        public static void Logout(this Account account)
        {
            if (account == null) { return; }

            if (account.Properties.ContainsKey("IsLogged"))
            {
                account.Properties["IsLogged"] = bool.FalseString;
            }
            else
            {
                account.Properties.Add("IsLogged", bool.FalseString);
            }
        }


        /// <summary>
        /// The source is copied to an array first; the result is -1 when no item matches.
        /// </summary>
        public static int FirstIndex<T>(this IEnumerable<T> items, Predicate<T> func)
        {
            return Array.FindIndex(items.ToArray(), func);
        }

        /// <summary>
        /// The source must not be null; e.g. "ABCDEF" with 3 gives "DEF", and a string no longer
        /// than numOfChars comes back unchanged.
        /// </summary>
        public static string LastChars(this string source, int numOfChars)
        {
            return source.Length > numOfChars ? source.Substring(source.Length - numOfChars, numOfChars) : source;
        }

        public static int InsertOrReplaceAll(this SQLiteConnection connection, System.Collections.IEnumerable objects)
        {
            return InsertOrReplaceAll(connection, objects, true);
        }

        /// <summary>
        /// The result is the sum of the row counts reported by each InsertOrReplace call.
        /// </summary>
        public static int InsertOrReplaceAll(this SQLiteConnection connection, System.Collections.IEnumerable objects, bool runInTransaction)
        {
            int count = 0;

            Action insertAll = delegate ()
            {
                foreach (var obj in objects)
                {
                    count += connection.InsertOrReplace(obj);
                }
            };

            // Inside a transaction an exception rolls back every row already written and
            // propagates, so no count is returned; without one, rows written before a failure
            // stay.
            if (runInTransaction)
            {
                connection.RunInTransaction(insertAll);
            }
            else
            {
                insertAll();
            }

            return count;
        }


        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        public static ObservableCollection<T> ToObservable<T>(this IEnumerable<T> items)
        {
            return new ObservableCollection<T>(items);
        }

        /// <summary>
        /// Yields the first item of each key group, ordered by where each key first appears;
        /// GroupBy buffers the whole source before the first item comes out.
        /// </summary>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> items, Func<T, TKey> keySelector)
        {
            TKey lastKey = default(TKey);
            bool hasLastKey = false;
            foreach (var group in items.GroupBy(keySelector))
            {
                if (hasLastKey && Equals(group.Key, lastKey))
                {
                    continue;
                }

                hasLastKey = true;
                lastKey = group.Key;
                yield return group.FirstOrDefault();
            }
        }

        /// <summary>
        /// defaultValue is invoked only when the sequence is null or empty; a non-empty sequence
        /// yields its first item even if that item is itself a default value.
        /// </summary>
        public static T FirstOrDefault<T>(this IEnumerable<T> items, Func<T> defaultValue)
        {
            // Count() walks the full sequence and FirstOrDefault walks it again, so the source is
            // enumerated twice.
            return items is null || items.Count() == 0
                ? defaultValue()
                : items.FirstOrDefault();
        }
    }
}
