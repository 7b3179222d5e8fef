// Stand-in for Rg.Plugins.Popup.Services.PopupNavigation and PopupNavigationImpl (Rg.Plugins.Popup
// package): an in-memory popup stack that runs each popup's lifecycle through Xamarin.Forms.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        private static readonly Lazy<IPopupNavigation> _instance =
            new Lazy<IPopupNavigation>(() => new PopupNavigationImpl());

        public static IPopupNavigation Instance => _instance.Value;
    }

    /// <summary>
    /// Pushing adds the page on top, puts it on the platform (the IPopupPlatform registered, if any),
    /// sends it Appearing, runs its appearing animation and then OnAppearingAnimationEnd; popping runs
    /// the disappearing animation, sends Disappearing, takes it off the platform and removes it. The
    /// work runs on the main thread, as the platform does it.
    /// </summary>
    public class PopupNavigationImpl : IPopupNavigation
    {
        private readonly object _lock = new object();
        private readonly List<PopupPage> _popupStack = new List<PopupPage>();
        private readonly Dictionary<PopupPage, Task> _removing = new Dictionary<PopupPage, Task>();

        /// <summary>A copy taken now, so callers may enumerate it while popups come and go.</summary>
        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (_lock)
                {
                    return _popupStack.ToArray();
                }
            }
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }
            return OnMainThread(async () =>
            {
                lock (_lock)
                {
                    if (_popupStack.Contains(page))
                    {
                        throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before pushing it again.");
                    }
                    _popupStack.Add(page);
                }

                page.Parent = Application.Current?.MainPage;
                await (DependencyService.Get<IPopupPlatform>()?.AddAsync(page) ?? Task.CompletedTask);
                var animation = animate ? page.Animation : null;
                animation?.Preparing(page.Content, page);
                ((IPageController)page).SendAppearing();
                if (animation != null)
                {
                    await animation.Appearing(page.Content, page);
                }
                page.SendAppearingAnimationEnd();
            });
        }

        public Task PopAsync(bool animate = true)
        {
            return OnMainThread(() =>
            {
                PopupPage page;
                lock (_lock)
                {
                    if (_popupStack.Count == 0)
                    {
                        throw new IndexOutOfRangeException("No Page in PopupStack");
                    }
                    page = _popupStack[_popupStack.Count - 1];
                }
                return RemovePageAsync(page, animate);
            });
        }

        /// <summary>
        /// Removes the page wherever it is in the stack. A page already being removed is not
        /// removed twice: the running removal is returned.
        /// </summary>
        internal async Task RemovePageAsync(PopupPage page, bool animate)
        {
            Task running;
            TaskCompletionSource<bool> removal = null;
            lock (_lock)
            {
                if (!_removing.TryGetValue(page, out running))
                {
                    if (!_popupStack.Contains(page))
                    {
                        throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
                    }
                    removal = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                    _removing[page] = removal.Task;
                }
            }
            if (removal == null)
            {
                await running;
                return;
            }
            try
            {
                await OnMainThread(() => RemoveCoreAsync(page, animate));
                removal.SetResult(true);
            }
            catch (Exception e)
            {
                removal.SetException(e);
                throw;
            }
        }

        private async Task RemoveCoreAsync(PopupPage page, bool animate)
        {
            try
            {
                var animation = animate ? page.Animation : null;
                if (animation != null)
                {
                    await animation.Disappearing(page.Content, page);
                }
                ((IPageController)page).SendDisappearing();
                await (DependencyService.Get<IPopupPlatform>()?.RemoveAsync(page) ?? Task.CompletedTask);
                animation?.Disposing(page.Content, page);
            }
            finally
            {
                lock (_lock)
                {
                    _popupStack.Remove(page);
                    _removing.Remove(page);
                }
                page.Parent = null;
            }
        }

        private static Task OnMainThread(Func<Task> action)
        {
            if (Device.IsInvokeRequired)
            {
                return Device.InvokeOnMainThreadAsync(action);
            }
            return action();
        }
    }
}
