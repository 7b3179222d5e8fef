/*
 * Shows one of five status frames on the print progress page, picked by an integer state that a
 * view model binds into VisibleViewMode. A change to that bindable property reaches
 * SwitchViewVisible, whether it comes through a binding or through the CLR setter.
 * SwitchViewVisible hides every frame and then reveals the one that matches the state. The
 * constructor hides all frames, so nothing shows before the first state arrives.
 */
using FENLEDEX.Common.NavigationService;
using FENLEDEX.ViewModels.Pages;
using FENLEDEX.Views.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrintProgressPage : BasePage, INavigationView<PrintProgressViewModel>
    {
        public int VisibleViewMode
        {
            get => (int)GetValue(VisibleViewModeProperty);
            set
            {
                SetValue(VisibleViewModeProperty, value);
                SwitchViewVisible(value);
            }
        }

        /// <summary>
        /// The property binds one way from the view model. Its default of 0 does not raise the
        /// change callback, so the constructor has to hide the frames itself.
        /// </summary>
        public static BindableProperty VisibleViewModeProperty =
            BindableProperty.Create(nameof(VisibleViewMode), typeof(int), typeof(PrintProgressPage), default(int),
                BindingMode.OneWay, null, (bindable, oldValue, newValue) =>
                {
                    var control = bindable as PrintProgressPage;
                    // Bindings write through SetValue, not the CLR setter, so this callback is
                    // what routes bound state changes into SwitchViewVisible (going through the
                    // setter would set the value by hand, which drops the one-way binding).
                    if (control != null)
                        control.SwitchViewVisible((int)newValue);
                }
            );

        public PrintProgressPage()
        {
            InitializeComponent();

            IndicatorFrame.IsVisible = false;
            ProgressFrame.IsVisible = false;
            WarningFrame.IsVisible = false;
            FinishFrame.IsVisible = false;
            PauseFrame.IsVisible = false;
        }

        void SwitchViewVisible(int state)
        {
            // Values outside the numeric span from Indicating to Calcel return early and leave the
            // current frames as they are, rather than blanking the page.
            if (state < (int)PrintProgressViewModel.PrintProgressState.Indicating ||
                   state > (int)PrintProgressViewModel.PrintProgressState.Calcel) return;

            // Resetting all five first means at most one frame is visible after any accepted
            // state. For example, going from Printing to Paused hides ProgressFrame before
            // PauseFrame shows.
            IndicatorFrame.IsVisible = false;
            ProgressFrame.IsVisible = false;
            WarningFrame.IsVisible = false;
            FinishFrame.IsVisible = false;
            PauseFrame.IsVisible = false;

            switch (state)
            {
                case (int)PrintProgressViewModel.PrintProgressState.Indicating:
                    IndicatorFrame.IsVisible = true;
                    break;
                case (int)PrintProgressViewModel.PrintProgressState.Printing:
                    ProgressFrame.IsVisible = true;
                    break;
                case (int)PrintProgressViewModel.PrintProgressState.PrintError:
                    WarningFrame.IsVisible = true;
                    break;
                case (int)PrintProgressViewModel.PrintProgressState.Paused:
                    PauseFrame.IsVisible = true;
                    break;
                // Finished reveals no frame, so every frame stays hidden after the reset.
                case (int)PrintProgressViewModel.PrintProgressState.Finished:
                    break;
                // Calcel is the state that reveals FinishFrame.
                case (int)PrintProgressViewModel.PrintProgressState.Calcel:
                    FinishFrame.IsVisible = true;
                    break;
                default: break;
            }
        }
    }
}
