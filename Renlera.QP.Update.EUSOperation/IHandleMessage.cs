namespace Renlera.QP.Update.EUSOperation
{
	/// <summary>
	/// 订阅更新消息的接口
	/// </summary>
	public interface IHandleMessage
    {
        /// <summary>
        /// 事件处理句柄
        /// </summary>
        /// <param name="msgType"></param>
        /// <param name="param1"></param>
        /// <param name="param2"></param>
        void deal(int msgType, object param1, object param2);
    }
}
