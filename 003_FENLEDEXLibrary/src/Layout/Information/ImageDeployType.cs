/*
 * Image placement choice; None is 0, the default for unset fields.
 */
namespace FENLEDEX.Library.Layout.Information
{
    /// <summary>
    /// 画像の配置方法
    /// </summary>
    public enum ImageDeployType
    {
        None,
        Once,
        Repeat,
        Shuffle,
    }
}
