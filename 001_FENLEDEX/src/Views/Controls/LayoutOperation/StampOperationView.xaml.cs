/*
 * Builds the stamp operation panel from XAML, then picks tablet or phone grid rows and columns
 * from its resources and sets four or three flex items per row.
 */
using FENLEDEX.Common;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Controls.LayoutOperation {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StampOperationView : ContentView {

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public StampOperationView() {
			Library.Log.DebugLog.Verbose(this, "Called Constructor");
			// Initialize Xaml Component
			InitializeComponent();
			// UIタイプ  Tablet/Phone
			if (UIUtils.IsTablet()) {
				// RowColumn
				StampGrid.ColumnDefinitions = Resources["ColumnDefinition_Tablet"] as ColumnDefinitionCollection;
				// Lookups use as, so a missing or differently typed resource sets null instead of
				// throwing.
				StampGrid.RowDefinitions = Resources["RowDefinition_Tablet"] as RowDefinitionCollection;
				// Flex
				StampFlexLayout.ItemsPerRow = 4;
			}
			else {
				// RowColumn
				StampGrid.ColumnDefinitions = Resources["ColumnDefinition_Phone"] as ColumnDefinitionCollection;
				StampGrid.RowDefinitions = Resources["RowDefinition_Phone"] as RowDefinitionCollection;
				// Flex
				StampFlexLayout.ItemsPerRow = 3;
			}
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		~StampOperationView() {
			// Runs only when the garbage collector finalizes the view, marking its release in the
			// log.
			Library.Log.DebugLog.Verbose(this, "Called Destructor");
		}
	}
}
