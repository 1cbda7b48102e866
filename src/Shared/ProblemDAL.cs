/*
 * Searches the read-only base database's CIM table for problems whose description or code contains
 * the text; for example, "flu" becomes the bound pattern %flu%.
 */
using System;
using System.Collections.Generic;
using cyriLia.Certificati.Core.Model;
using cyriLia.Certificati.Code.Data;
using cyriLia.Certificati.Core;

namespace cyriLia.Certificati.Shared
{
	public class ProblemDAL : IDAL
	{
		public static List<Problem> GetProblemsByFilter(String searchText)
		{
			var conn = ConnectionProvider.Get(Databases.Base);

			var pattern = "%" + searchText + "%";
			return conn.Query<Problem>("SELECT * FROM CIM WHERE Description LIKE ? OR Code LIKE ?", pattern, pattern);
		}
	}
}
