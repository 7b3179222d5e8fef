using System.Runtime.CompilerServices;
using FENLEDEX.DataIO;
using FENLEDEX.DataIO.DataProviders;
using FENLEDEX.DataIO.SimpleDB;
using FENLEDEX.Views.Controls;
using FENLEDEX.Views.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX
{
	[XamlCompilation(XamlCompilationOptions.Compile)]

	public partial class App : Application
    {

        public App ()
		{
		    InitializeComponent();
            // The server must exist before ServerCheck below, which is given Global.Server.
            Global.Server = new WebServer(Global.IP);

            Global.DsConfigSimpleDB = new DsConfigSimpleDB();
            Global.DsGlobalSimpleDB = new DsGlobalSimpleDB(); //이거 먼저 해서 config의 테이블 생성!!
            // DpConfig is created only after both SimpleDB stores, so their tables are already in
            // place.
            Global.DpConfig = new DpConfig();
            Global.DsConfigSimpleDB.ServerCheck(Global.Server);

            // The main page is set last, so it starts with Global's server and stores already
            // filled in.
            Current.MainPage = new MainPage();
        }

        protected override void OnStart ()
		{
			// Handle when your app starts
		}

		/// <summary>
		/// This only sets the flag. Background refresh pauses only where that flag is read.
		/// </summary>
		protected override void OnSleep ()
		{
            // Handle when your app sleeps
            Global.stopTimer = true;
        }

		protected override void OnResume ()
		{
            // Handle when your app resumes
            Global.stopTimer = false;
        }
	}
}
