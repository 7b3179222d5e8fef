/*
 * Overcoat editing state, either None at rest or Selecting; None is the default.
 */
namespace FENLEDEX.Models.Layout
{
    public enum OvercoatSettingMode
    {
        None,
        Selecting,
    }
}
