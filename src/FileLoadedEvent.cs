using System;

namespace DependencyViewer
{
    /// <summary>
    /// 文件载入事件
    /// </summary>
    /// <param name="sender">消息发送者</param>
    /// <param name="args">fileLoadedEventArgs对象，其中包含载入的文件</param>
    public delegate void FileLoadedEvent(Object sender, Object args);
}
