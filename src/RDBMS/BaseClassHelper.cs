using System;
using System.Configuration;

namespace DataAccess.RDBMS
{
	public class BaseClassHelper
	{
		//Using reflection to instantiate the corresponding data access layer
		public static BaseClassDB GetRDBMSLayer()
		{
			//options: SqlServer,Oracle
			string strClassNamespace = "DataAccess.RDBMS." + ConfigurationManager.AppSettings["DatabaseType"] + "DB" ;
			
			// Passing true makes a missing class throw a TypeLoadException here instead of
			// returning null.
			Type tp = Type.GetType(strClassNamespace, true);

			// Checks only the direct base type, so a class that derives from BaseClassDB through
			// an intermediate class is rejected.
			if(tp.BaseType != Type.GetType("DataAccess.RDBMS.BaseClassDB"))
			{
				// This is a generic exception, don't get confused by it...it should never happen
				throw(new Exception("Data Access Layer does not inherit DataAccessLayerBaseClass!"));
			}

			BaseClassDB objBase;
		
			objBase = (BaseClassDB)Activator.CreateInstance(tp);
					
			return objBase;
		}
	}
}
