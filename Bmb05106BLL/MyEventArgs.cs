/*
 * Event data that carries a single string through Str.
 */
using System;

namespace Bmb05106BLL
{
    /// <summary>
    /// 自定义事件
    /// </summary>
   public class MyEventArgs : EventArgs
    {
        public string Str { get; set; }

    }



}
