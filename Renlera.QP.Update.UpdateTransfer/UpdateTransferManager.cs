/*
 * Fetches update data from a web host: both public methods pass host, URL and request to
 * LoadInitializeInfo.QueryByForm, return its DataTable through the out parameter and turn a
 * negative result into an exception. The class keeps no state, so calls need no order.
 */
using System;
using System.Data;
namespace Renlera.QP.Update.UpdateTransfer
{
    public class UpdateTransferManager
    {
        public UpdateTransferManager()
        {
        }


        /// <summary>
        /// 获取客户端信息，根据客户端和系统名称查服务器发布的文件夹信息
        /// </summary>
        /// <param name="webHost"></param>
        /// <param name="url"></param>
        /// <param name="request"></param>
        /// <param name="dataTableOfFile"></param>
        /// <param name="errString"></param>
        /// <returns></returns>
        public void GetRemoteClientInfoXML( string webHost, string url, string request, out DataTable dataTableOfFile, ref string errString )
        {
            int result = 0;

            dataTableOfFile = null;

            result = LoadInitializeInfo.QueryByForm( webHost, url, request, out dataTableOfFile, ref errString );

            // Any negative result is failure; zero or positive returns normally. The exception
            // carries errString as QueryByForm left it, and the caller's ref variable holds the
            // same text.
            if ( result < 0 )
            {
                throw new Exception( errString );
            }

        }
        /// <summary>
        /// 根据获取到的文件更新信息和地址及版本信息，从服务器上获取文件列表
        /// </summary>
        /// <param name="webHost"></param>
        /// <param name="url"></param>
        /// <param name="request"></param>
        /// <param name="dataTableOfFile"></param>
        /// <param name="errString"></param>
        /// <returns></returns>
        public void GetRemoteFile( string webHost, string url, string request, out DataTable dataTableOfFile, ref string errString )
        {
            int result = 0;

            dataTableOfFile = null;

            result =  LoadInitializeInfo.QueryByForm( webHost, url, request, out dataTableOfFile, ref errString );

            // Same failure rule as GetRemoteClientInfoXML; the two differ only in the request the
            // caller sends.
            if ( result < 0 )
            {
                throw new Exception( errString );
            }
        }

    }
}
