/*
 * Rows name a child table, a subchild table and the subchild's key; DataBase.TrackUpdate reads
 * them to back up subchild rows.
 */
using System.Data;

namespace Common.Model
{
	public class RelationData : DataSet
	{
		public RelationData()
		{
			DataSetName = "RelationData";
			DataTable table = Tables.Add("RelationData");
			table.Columns.Add("child");
			table.Columns.Add("subchild");
			table.Columns.Add("subchildForeignKey");
		}
	}
}
