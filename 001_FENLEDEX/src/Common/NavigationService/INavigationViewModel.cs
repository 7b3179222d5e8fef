/*
 * Declares what navigable view models expose, namely initialization with an untyped param,
 * navigation state, a title image and back-button settings, along with the generic view interface
 * that holds such a view model.
 */
using System;

namespace FENLEDEX.Common.NavigationService
{
    public interface INavigationViewModel 
    {
        void Initialize(object param);
        void ReInitialize(object param);
        NavigationState NavigationState 
        {
            get;
            set;
        }

        string TitleImageName { get; set; }

        bool IsHideLeftBackButton { get; set; }

        // OnAppearingでUpdateNavigationBar()を呼んで修正しない方がよいケースがあった場合にTrueをセットする
        // SkipUpdateNavigationBar = falseなら、各Viewで実装が必要
        bool SkipUpdateNavigationBar { get; set; }
    }

    public interface INavigationView<T> : INavigationView
        where T : INavigationViewModel
    {
        /// <summary>
        /// Typed as INavigationViewModel rather than T, so using members of the concrete view model
        /// needs a cast.
        /// </summary>
        INavigationViewModel ViewModel 
        {
            get;
            set;
        }
        void ShowProgressDialog(string message, Action cancelDelegate);
        void DissmissProgressDialog();
    }
}
