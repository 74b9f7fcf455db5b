namespace DependencyViewer.IO
{
    /// <summary>
    /// 修改类型，包括修改词的HEAD，CPOSTAG
    /// </summary>
    public enum DependencySentenceEditType
    {
        /// <summary>
        /// 修改HEAD
        /// </summary>
        ModifyHead,

        /// <summary>
        /// 修改CPosTag
        /// </summary>
        ModifyCPosTag,

        /// <summary>
        /// 修改PosTag
        /// </summary>
        ModifyPosTag,

        /// <summary>
        /// 修改DepRel
        /// </summary>
        ModifyDepRel
    }
}
