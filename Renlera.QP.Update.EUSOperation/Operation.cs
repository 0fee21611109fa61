/*
 * Base class for long-running steps such as the check and backup operations. Subclasses implement
 * Execute and report progress with SendMessage, which forwards each message to the registered
 * IHandleMessage handlers or, when none are registered, prints progress percentages to the
 * console. A stop request only sets a flag, which Execute polls between its steps.
 */
using System;
using Renlera.QP.Update.UpdateCommon;
using System.Collections;

namespace Renlera.QP.Update.EUSOperation
{
    public abstract class Operation
    {
        /// <summary>
        /// Elements are cast to IHandleMessage when a message is sent, so only handlers added
        /// through AddControl belong here.
        /// </summary>
        protected ArrayList controlList = new ArrayList();

        protected bool stopFlag = false;

        public abstract void Execute();

        public void AddControl(IHandleMessage handler)
        {
            controlList.Add(handler);
        }

        public void RemoveControl(IHandleMessage handler)
        {
            controlList.Remove(handler);
        }

        public void SendMessage(int msgType, object param1, object param2)
        {
            if(controlList.Count==0)
            {
                decimal pc = 0;
                // Message types are grouped by numeric range: download from DownloadStartMessage
                // up to BackupStartMessage, backup from there up to UpdateStartMessage, and update
                // from there on; a type below all three ranges prints nothing.
                if((msgType>=UpdateDefinition.DownloadStartMessage)
                    &&
                    (msgType<UpdateDefinition.BackupStartMessage))
                {
                    if(msgType==UpdateDefinition.DownloadStartMessage)
                    {
                        Console.Write("下载文件，已完成"+"0%".PadLeft(6));
                    }
                    else if(msgType==UpdateDefinition.DownloadProgressMessage)
                    {
                        // param2 is a boxed decimal fraction, so 0.25 prints 25.00%. Each value is
                        // written without a newline, so progress builds up on one line until the
                        // finish message ends it.
                        pc = decimal.Round(((decimal)param2)*100,2);
                        Console.Write(""+(pc+"%").PadLeft(6));
                    }
                    else  if(msgType==UpdateDefinition.DownloadFinishMessage)
                    {
                        Console.WriteLine();
                    }
                }
                else if((msgType>=UpdateDefinition.BackupStartMessage)
                    &&
                    (msgType<UpdateDefinition.UpdateStartMessage))
                {
                    if(msgType==UpdateDefinition.BackupStartMessage)
                    {
                        Console.Write("备份文件，已完成"+"0%".PadLeft(6));
                    }
                    else if(msgType==UpdateDefinition.BackupProgressMessage)
                    {
                        pc = decimal.Round(((decimal)param2)*100,2);
                        Console.Write(""+(pc+"%").PadLeft(6));
                    }
                    else  if(msgType==UpdateDefinition.BackupFinishMessage)
                    {
                        Console.WriteLine();
                    }
                }
                else if(msgType>=UpdateDefinition.UpdateStartMessage)
                {
                    if(msgType==UpdateDefinition.UpdateStartMessage)
                    {
                        Console.Write("更新文件，已完成"+"0%".PadLeft(6));
                    }
                    else if(msgType==UpdateDefinition.UpdateProgressMessage)
                    {
                        pc = decimal.Round(((decimal)param2)*100,2);
                        Console.Write(""+(pc+"%").PadLeft(6));
                    }
                    else  if(msgType==UpdateDefinition.UpdateFinishMessage)
                    {
                        Console.WriteLine();
                    }
                }
                
            }
            else
            {
                // Handlers are called in the order they were registered.
                foreach(object o in controlList)
                {
                    ((IHandleMessage)o).deal( msgType,param1, param2);
                }
            }
        }

        /// <summary>
        /// Write-only; the setter also copies the value into the shared
        /// UpdateDefinition.stopOperation.
        /// </summary>
        public  bool StopFlag
        {
            set
            {
                stopFlag = value;
                UpdateDefinition.stopOperation = value;
            }
        }
    }
}
