<%-- Stand-in for the update site's query page read by LoadInitializeInfo.QueryByForm. --%>
<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="Renlera.QP.Update.UpdateCommon" %>
<%@ Import Namespace="Renlera.QP.Update.UpdateTransfer" %>
<script runat="server">
	// One row per file published for MajorSysName, then the result row: "0", or
	// WebServerException.IllegalResult when nothing is published for that system.
	void Page_Load(object sender, EventArgs e)
	{
		DataTable table = new DataTable("Files");
		table.Columns.Add("FileName", typeof(string));
		string folder = Path.Combine((string)AppDomain.CurrentDomain.GetData("FilesFolder"), Request.Form["MajorSysName"] + "");
		if (Request.Form["MajorSysName"] == null || !Directory.Exists(folder))
			table.Rows.Add(QPErrorDefinition.WebServerException.IllegalResult.ToString());
		else
		{
			foreach (string file in Directory.GetFiles(folder))
				table.Rows.Add(Path.GetFileName(file));
			table.Rows.Add("0");
		}
		string errString = string.Empty;
		HttpTransferDataTable.SendDataTable(table, Response, ref errString);
		Response.End();
	}
</script>
