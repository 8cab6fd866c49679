/*
 * The application entry point creates the app, sets its startup window address, loads its markup
 * once, and then runs the message loop.
 */
using System;
using System.Windows;

namespace App.Forms
{
    public sealed class MainApplication : Application
    {
        private bool _contentLoaded;

        public void InitializeApplication() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            this.StartupUri = new System.Uri(StringLookup.gg(30591603), System.UriKind.Relative);
            System.Uri resourceLocater = new System.Uri(StringLookup.gg(30591501), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        /// <summary>
        /// WPF requires an STA thread. Run blocks until the application shuts down, after opening
        /// the window named by StartupUri.
        /// </summary>
        [System.STAThreadAttribute()]
        public static void Main() {
            MainApplication app = new MainApplication();
            app.InitializeApplication();
            app.Run();
        }
    }
}
