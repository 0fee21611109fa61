/*
 * Checks whether the product at the given install path needs updating and builds the list of files
 * to fetch, reporting through SendMessage. Execute gets a version object for the install path and
 * takes one of two routes. With downloadAll it always takes the full file list of
 * UpdateDefinition.newXML. Otherwise it calls IsNeedUpdate first and, when an update is needed,
 * takes the full list if there is no old description, or else the list of files that differ from
 * it. The list is stored in the shared UpdateDefinition.updateFileList and also sent with
 * CheckFillUpdateListMessage just before CheckFinishMessage.
 */
using System;
using Renlera.QP.Update.UpdateCommon;
using Renlera.QP.Update.UpdateTransfer;
using Renlera.QP.Update.CheckVersion;

namespace Renlera.QP.Update.EUSOperation
{
    public class CheckOperation : Operation
    {
        private UpdateConfigItem config;
        private string productInstallPath;
        private bool   downloadAll = false;
        
        public CheckOperation(UpdateConfigItem config, string productInstallPath,bool downloadAll)
        {
            this.config = config;
            this.productInstallPath = productInstallPath;
            this.downloadAll = downloadAll;
        }

        public override void Execute()
        {
            IVersion eusVersion = VersionFactory.NewInstance(productInstallPath);
            if(downloadAll)
                DealWithDownLoadAll(eusVersion);
            else
                DealWithNotDownLoadAll(eusVersion);
        }

        private void DealWithDownLoadAll(IVersion eusVersion)
        {
            SendMessage(UpdateDefinition.CheckStartMessage,null,null);

            try
            {
                // The result is ignored here; the full list is taken whatever it returns.
                eusVersion.IsNeedUpdate();
                UpdateDefinition.updateFileList = UpdateDefinition.newXML.GetFileList(UpdateDefinition.newXML);
                // The stop flag is checked only after the work above has returned, so a stop
                // discards a finished list and reports a halt.
                if(stopFlag)
                {
                    this.SendMessage(UpdateDefinition.CheckHaltMessage,null,null);
                    return;
                }
                else
                {
                    this.SendMessage(UpdateDefinition.CheckFillUpdateListMessage,UpdateDefinition.updateFileList,null);
                    this.SendMessage(UpdateDefinition.CheckFinishMessage,null,null);
                }
            }
            catch(Exception e)
            {
                // Any exception ends the check; it is reported as a halt if a stop was requested,
                // and otherwise as a failure with the exception text.
                if(!stopFlag)
                    this.SendMessage(UpdateDefinition.CheckFailMessage,e.Message,null);
                else
                    this.SendMessage(UpdateDefinition.CheckHaltMessage,null,null);	
            }
        }

        private void DealWithNotDownLoadAll(IVersion eusVersion)
        {
            bool needUpdate = false;
            SendMessage(UpdateDefinition.CheckStartMessage,null,null);

            try
            {
                needUpdate = eusVersion.IsNeedUpdate();
                if(stopFlag)
                {
                    this.SendMessage(UpdateDefinition.CheckHaltMessage,null,null);
                    return;
                }
                else if(!needUpdate)
                {
                    this.SendMessage(UpdateDefinition.CheckNotNeedDownloadMessage,null,null);
                    return;
                }
                else  //needUpdate==true
                {
                    // With no old file description every file in the new one is listed; otherwise
                    // only the files that differ from the old one.
                    if(UpdateDefinition.oldXML==null)
                        UpdateDefinition.updateFileList = 
                            UpdateDefinition.newXML.GetFileList(UpdateDefinition.newXML);
                    else
                        UpdateDefinition.updateFileList = 
                            UpdateDefinition.newXML.GetDifferFileList(UpdateDefinition.oldXML);
                    
                    if(stopFlag)
                    {
                        this.SendMessage(UpdateDefinition.CheckHaltMessage,null,null);
                        return;
                    }
                    else
                    {
                        this.SendMessage(UpdateDefinition.CheckFillUpdateListMessage,UpdateDefinition.updateFileList,null);
                        this.SendMessage(UpdateDefinition.CheckFinishMessage,null,null);
                    }
                }
            }
            catch(Exception e)
            {
                if(!stopFlag)
                    this.SendMessage(UpdateDefinition.CheckFailMessage,e.Message,null);
                else
                    this.SendMessage(UpdateDefinition.CheckHaltMessage,null,null);	
            }
        }
    }
}
