using System;
using System.Drawing;
using DependencyViewer.IO;
using DependencyViewer.Draw;

namespace DependencyViewer.Draw
{
    /// <summary>
    /// 控件相应事件接口
    /// </summary>
    /// <param name="sender">事件发送者</param>
    /// <param name="args">接口参数</param>
    internal delegate void ControlUpdatedEvent(Object sender, Object args);

    /// <summary>
    /// 句子变动时间接口
    /// </summary>
    /// <param name="sender">事件发送者</param>
    /// <param name="args">eventargs，应为包含dependencysentence指针的SentenceChangedEventArgs对象</param>
    internal delegate void SentenceChangedEvent(Object sender, Object args);

    /// <summary>
    /// IDrawControl，具有DrawToGraphics接口
    /// 可用于绘制到图像
    /// </summary>
    internal interface IDrawToGraphics
    {
        /// <summary>
        /// 绘图引擎callback
        /// </summary>
        /// <param name="graphics">绘图环境Graphics</param>
        void DrawToGraphics(Graphics graphics);
    }
}
