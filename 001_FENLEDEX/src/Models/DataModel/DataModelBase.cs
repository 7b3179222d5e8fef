using Newtonsoft.Json;
using FENLEDEX.Common.Binding;

namespace FENLEDEX.Models.DataModel
{
    /// <summary>
    /// Base data model class using data binding
    /// </summary>
    public class DataModelBase : BindableBase
    {
    }
}
