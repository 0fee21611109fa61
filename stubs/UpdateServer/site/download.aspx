<%-- Stand-in for the update site's download page: sends a published file with UpdateTransfer's server half. --%>
<%@ Page Language="C#" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="Renlera.QP.Update.UpdateTransfer" %>
<script runat="server">
	// OpType=1: <files>\<MajorSysName>\<FileName>; OpType 0 and 3: <files>\<MajorSysName>\<FileID>_<FileVer>.
	void Page_Load(object sender, EventArgs e)
	{
		string folder = Path.Combine((string)AppDomain.CurrentDomain.GetData("FilesFolder"), Request.Form["MajorSysName"]);
		string fileName = Request.Form["OpType"] == "1" ? Request.Form["FileName"] : Request.Form["FileID"] + "_" + Request.Form["FileVer"];
		string errString = string.Empty;
		if (HttpTransferFile.SendFile(Path.Combine(folder, fileName), Request, Response, ref errString) != 0)
			Response.StatusCode = 404;
		Response.End();
	}
</script>
