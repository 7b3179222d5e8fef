using Xunit;
namespace FENLEDEX.Tests.AppTests
{
    [Collection("App")]
    public class StartTrial
    {
        [Fact]
        public void Started()
        {
            Assert.NotNull(Xamarin.Forms.Application.Current?.MainPage);
            System.Console.WriteLine(Xamarin.Forms.Application.Current.MainPage.GetType() + " " + FENLEDEX.Common.NavigationService.NavigationService.Instance.CurrentPage?.GetType());
        }
    }
}
