/*
 * Declares export of a DataTable as CSV or Excel output, or as an in-memory Excel or HTML stream
 * with an optional header and table style.
 */
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;

namespace Fenbeto.Econtent.Ecm.Library.Helper
{
	public interface IExportHelper
	{
		void ExportToCSV(DataTable table, string name);
		void ExportToExcel(DataTable table, string fileName, string header);
		MemoryStream GetStreamExportExcel(DataTable table, string header = null);
		MemoryStream GetStreamExportHtml(DataTable table, string tableStyle = null, string header = null);
	}


}
