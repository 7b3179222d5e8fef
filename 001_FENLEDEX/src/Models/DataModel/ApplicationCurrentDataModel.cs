namespace FENLEDEX.Models.DataModel
{
    /// <summary>
    /// FENLEDEX application data model
    /// </summary>
    public class ApplicationCurrentDataModel : DataModelBase
    {
        public ApplicationCurrentDataModel()
        {
            // Both sub-models are created here, so they are never null once this object exists.
            // PrinterDataModel loads the saved printer type as it is constructed.
            PrinterDataModel = new PrinterDataModel();
            ApplicationLinkDataModel = new ApplicationLinkDataModel();
        }

        /// <summary>
        /// FENLEDEX printer data model
        /// </summary>
        public PrinterDataModel PrinterDataModel { get; private set; }

        /// <summary>
        /// FENLEDEX application link data model
        /// </summary>
        public ApplicationLinkDataModel ApplicationLinkDataModel { get; private set; }
    }
}
