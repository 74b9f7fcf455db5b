using DependencyViewer.IO;

namespace DependencyViewer.Search
{
    /// <summary>
    /// 句子匹配接口，用于双栏句子搜索
    /// </summary>
    interface ISentenceMatcher
    {
        /// <summary>
        /// 两个句子是否匹配
        /// </summary>
        /// <param name="sentence"></param>
        /// <param name="contrastSentence"></param>
        /// <returns></returns>
        bool IsMatch(DependencySentence sentence, DependencySentence contrastSentence);
    }
}
