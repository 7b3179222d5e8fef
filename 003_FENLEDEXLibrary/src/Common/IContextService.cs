/*
 * Exposes an untyped current context object and a call that ends the application.
 */
namespace FENLEDEX.Library.Common
{
    public interface IContextService
    {
        object Current { get; }
        void FinishApp();
    }
}
