namespace FENLEDEX.Models.FileAccess
{
    /// <summary>
    /// File access of the platform (implemented by the platform's FileEx; nothing calls through it yet).
    /// </summary>
    public interface IFileEx
    {
    }
}
