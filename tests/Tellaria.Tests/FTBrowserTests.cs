/*
 * Drives FTBrowser's navigation watchdogs, its new-window handling and its message-box hook. The
 * engine events are fired by hand through a subclass. Timer-based checks keep the message queue
 * running while waiting, because the timeout is only observed through the pumped queue.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Tellaria.Browser;
using Xunit;

namespace Tellaria.Tests
{
    public class FTBrowserTests
    {
        // Mono's WebBrowser has no page engine, so the tests raise what the engine would through
        // the protected overrides.
        private class EngineBrowser : FTBrowser
        {
            /// <summary>
            /// Exposes the protected engine handlers and the site factory so each test can feed
            /// events in the order a real navigation produces.
            /// </summary>
            public EngineBrowser(int open_timeout) : base(open_timeout) { }
            public void RaiseNavigating(string url) { OnNavigating(new WebBrowserNavigatingEventArgs(new Uri(url), "")); }
            public void RaiseNavigated(string url) { OnNavigated(new WebBrowserNavigatedEventArgs(new Uri(url))); }
            public void RaiseDocumentCompleted(string url) { OnDocumentCompleted(new WebBrowserDocumentCompletedEventArgs(new Uri(url))); }
            public void RaiseNewWindow(CancelEventArgs e) { OnNewWindow(e); }
            /// <summary>
            /// The returned site is what the engine would talk to, and it implements
            /// IDocHostShowUI.
            /// </summary>
            public WebBrowserSiteBase CreateSite() { return CreateWebBrowserSiteBase(); }
        }

        /// <summary>
        /// Sleeps in 10 ms steps but calls DoEvents on every pass, so queued work such as the
        /// timeout can run on this thread.
        /// </summary>
        private static void Pump(int ms)
        {
            DateTime until = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < until) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
        }

        [Fact]
        public void Navigate_RaisesTimeoutOnce()
        {
            // A 100 ms limit waited out for 500 ms covers five periods, yet exactly one Timeout is
            // expected, so the timer must not repeat.
            var browser = new EngineBrowser(100);
            int timeouts = 0;
            browser.Timeout += delegate { timeouts++; };

            browser.Navigate("http://example.test/slow.html");
            Pump(500);

            Assert.Equal(1, timeouts);
        }

        [Fact]
        public void AnAnchorJumpAfterItsDocumentCompleted_StopsTheTimer()
        {
            var browser = new EngineBrowser(200);
            int timeouts = 0;
            browser.Timeout += delegate { timeouts++; };

            browser.Navigate("http://example.test/page.html");
            // DocumentCompleted arrives for the anchor address before Navigated, as it does for an
            // in-page jump. The pair must stop the timer.
            browser.RaiseDocumentCompleted("http://example.test/page.html#part");
            browser.RaiseNavigated("http://example.test/page.html#part");
            Pump(500);

            Assert.Equal(0, timeouts);
        }

        [Fact]
        public void EndlessLoop_FiresFromThe101stNavigationToOneUrl_AndNavigateStartsTheCountAgain()
        {
            var browser = new EngineBrowser(0);
            int loops = 0;
            browser.EndlessLoop += delegate { loops++; };

            // One hundred Navigating events to the same address are allowed, and the 101st raises
            // EndlessLoop.
            for (int i = 0; i < 100; i++) browser.RaiseNavigating("http://example.test/again.html");
            Assert.Equal(0, loops);
            browser.RaiseNavigating("http://example.test/again.html");
            Assert.Equal(1, loops);

            // Navigate resets the count, so another hundred repeats stay under the limit.
            browser.Navigate("http://example.test/start.html");
            for (int i = 0; i < 100; i++) browser.RaiseNavigating("http://example.test/again.html");
            Assert.Equal(1, loops);
        }

        [Fact]
        public void NewWindow_IsCancelled()
        {
            var e = new CancelEventArgs();

            // OnNewWindow must set Cancel so no pop-up window opens.
            new EngineBrowser(0).RaiseNewWindow(e);

            Assert.True(e.Cancel);
        }

        [Fact]
        public void AnAlertBox_IsKeptAsLastAlertContent()
        {
            var browser = new EngineBrowser(0);
            var ui = (UnsafeNativeMethods.IDocHostShowUI)browser.CreateSite();
            // The handle is left zeroed because ShowMessage only needs the text.
            var hwnd = new UnsafeNativeMethods._RemotableHandle();
            int result;

            // S_OK: the host handled the message, so the engine shows no dialog of its own.
            Assert.Equal(0, ui.ShowMessage(ref hwnd, "Saved!", "Message", 0, null, 0, out result));

            Assert.Equal("Saved!", browser.LastAlertContent);
            // plResult reports the message box as answered with OK.
            Assert.Equal((int)DialogResult.OK, result);
        }
    }
}
