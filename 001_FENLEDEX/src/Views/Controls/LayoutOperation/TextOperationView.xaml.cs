/*
 * Loads its compiled XAML layout at construction and writes verbose debug log entries when an
 * instance is created and when it is finalized.
 */
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Layout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

/// <summary>
/// テキスト編集
/// </summary>
namespace FENLEDEX.Views.Controls.LayoutOperation
{
    /// <summary>
    /// テキスト操作のビューです。
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TextOperationView : ContentView
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TextOperationView()
        {
            DebugLog.Verbose(this, "Called Constructor");

            // Builds the controls declared in the matching XAML; named elements stay unset until
            // this runs.
            InitializeComponent();
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~TextOperationView()
        {
            // Runs only when the garbage collector finalizes the instance, so this entry marks
            // reclamation, not removal from screen.
            DebugLog.Verbose(this, "Called Destructor");
        }
    }
}
