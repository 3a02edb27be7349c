using System;
using System.Collections.Generic;
using System.Windows.Forms;
using mshtml;
using System.ComponentModel;

namespace Tellaria.Browser
{
      public class FTBrowser : WebBrowser
        {

        private Timer timer_timeout = null;

        /// <summary>
        /// A URL's first sighting stores 0, so the value counts repeats rather than visits;
        /// Navigate empties the dictionary.
        /// </summary>
        private Dictionary<string, int> nav_url_dict = new Dictionary<string, int>();  //导航指定URL,显示次数
        /// <summary>
        /// OnNavigating resets this, so it is non-empty only between a DocumentCompleted and the
        /// next navigation.
        /// </summary>
        private string latest_completed = String.Empty; //最近的DocumentComplete对应的Url

        /// <summary>
        /// Supplies a 60000 ms timeout by default.
        /// </summary>
        public FTBrowser() : this(60000) { }

        public FTBrowser(int open_timeout = 0)
        {
            timer_timeout = new Timer();
            // The lambda passes this control as the sender, not the timer.
            timer_timeout.Tick += (object sender, EventArgs e) => { OnTimeout(this, e); };
            OpenTimeout = open_timeout; //检查timeout时间, 若为0，表示不检查时间
            // Counts start at 0, so EndlessLoop first fires on the 101st navigation to one URL
            // since the last Navigate call (count 100 >= 100).
            EndlessLoopThreshold = 100;

            ProcOpenTimeout = true;
            ProcCantOpen = true;
        }


        //超时处理
        public event EventHandler Timeout;

        //导航错误
        public event WebBrowserDocumentCompletedEventHandler CantOpen;

        //导航阻塞
        public event WebBrowserNavigatingEventHandler EndlessLoop;

        //浏览器控件的脚本交互
        public string LastAlertContent { get; set; }


        //事件开关
        public bool ProcOpenTimeout { get; set; }
        public bool ProcCantOpen { get; set; }


        //最近一次导航的URL
        public string LatestNavUrl { get; set; }


        /// <summary>
        /// Stopping first makes each timer start fire at most once; the timer stops even when
        /// ProcOpenTimeout suppresses the event.
        /// </summary>
        private void OnTimeout(object sender, EventArgs e)
        {
            timer_timeout.Stop();
            EventHandler handler = Timeout;

            if (handler != null && ProcOpenTimeout) { handler(sender, e); }
        }

        private void OnCantOpen(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            WebBrowserDocumentCompletedEventHandler handler = CantOpen;

            if (handler != null && ProcCantOpen) { handler(sender, e); }
        }

        private void OnEndlessLoop(object sender, WebBrowserNavigatingEventArgs e)
        {
            WebBrowserNavigatingEventHandler handler = EndlessLoop;

            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public int OpenTimeout { set; get; } //超时时间

        private int EndlessLoopThreshold { set; get; } //指定URL阻塞阈值(指定URL show次数>=阈值)


        protected override void OnNewWindow(CancelEventArgs e)
        {
            // Popups are suppressed before the base class raises NewWindow.
            e.Cancel = true;
            base.OnNewWindow(e);
        }

        /// <summary>
        /// Hides rather than overrides the base method, so calls made through a WebBrowser-typed
        /// reference skip this bookkeeping.
        /// </summary>
        public new void Navigate(string url)
        {
            nav_url_dict.Clear();
            LatestNavUrl = url;
            // LatestNavUrl must be set first, because EnableTimeoutTimer only starts when the URL
            // equals it.
            EnableTimeoutTimer(url);
            base.Navigate(url);
        }

        public new void Navigate(Uri uri)
        {
            Navigate(uri.ToString());
        }

        /// <summary>
        /// 开启超时计时器
        /// </summary>
        /// <param name="url"></param>
        protected void EnableTimeoutTimer(string url)
        {
            // A zero OpenTimeout disables the check, and any scheme not starting with "http"
            // (https passes) is ignored; the interval is in milliseconds.
            if (OpenTimeout != 0 && url.StartsWith("http") && url == LatestNavUrl)
            {
                // Restarting gives every qualifying call a full OpenTimeout window, not the
                // remainder of an earlier one.
                if ( timer_timeout.Enabled) timer_timeout.Stop();

                timer_timeout.Interval = OpenTimeout;
                timer_timeout.Start(); //超时监控
            }
        }

        /// <summary>
        /// 导航至URL处理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigating(WebBrowserNavigatingEventArgs e)
        {
            latest_completed = String.Empty;

            string nav_url = e.Url.ToString();
            // Navigations to the current URL and to non-http schemes are not counted.
            if (Url != e.Url && nav_url.StartsWith("http"))
            {
                if (nav_url_dict.ContainsKey(nav_url)) nav_url_dict[nav_url] += 1;
                else nav_url_dict[nav_url] = 0;

                if (nav_url_dict[nav_url] >= EndlessLoopThreshold) OnEndlessLoop(this, e);//浏览页面计数，若达到100，则为URL(可能)导航异常
            }

            base.OnNavigating(e);
        }

    //导航完成事件
    protected override void OnNavigated(WebBrowserNavigatedEventArgs e)
        {
            string event_url = e.Url.ToString();

            // Frames report their own URLs here, so only the top-level document updates
            // LatestNavUrl and restarts the timer.
            if (Url == e.Url)
            {
                LatestNavUrl = Url.ToString();
                EnableTimeoutTimer(event_url);
            }

           // A fragment URL equal to the last completed document means an in-page anchor jump
           // after loading, so the timer restarted above is stopped.
           if(-1 != event_url.IndexOf("#") && latest_completed == event_url) //加载锚点后发起的复位信号
            {
                timer_timeout.Stop();
            }

            base.OnNavigated(e);
        }


        //网页导航完成事件
        //可以监视res:// navigate

        //注:frame完成也触发该事件(使用e.Url判断)
        protected override void OnDocumentCompleted(WebBrowserDocumentCompletedEventArgs e)
        {
            latest_completed = e.Url.ToString();

            //全部加载完成
            if (!IsBusy && Url == e.Url && ReadyState == WebBrowserReadyState.Complete)
            {
                // Frames also fire DocumentCompleted; the timer stops only when the top-level
                // document is complete and the control is idle.
                timer_timeout.Stop();

                HtmlDocument doc = Document;

                if (null != doc)
                {
                    Uri uri = doc.Url;
                    if (uri.ToString().StartsWith("res://")) //res://ieframe.dll/http_xx.htm 浏览器导航失败页
                    {
                        OnCantOpen(this, e);
                    }
                }
            }

            // Exceptions thrown by the base class or by DocumentCompleted subscribers are
            // swallowed here.
            try
            {
                base.OnDocumentCompleted(e);
            }
            catch (Exception) { }
        }

        //截获并处理alert框
        protected override WebBrowserSiteBase CreateWebBrowserSiteBase()
        {
            // The custom site lets the control answer the engine's message-box requests itself.
            return new ExtendedWebBrowserSite(this);
        }

        //重载消息方法
        private class ExtendedWebBrowserSite : WebBrowserSite, UnsafeNativeMethods.IDocHostShowUI
        {
            private FTBrowser host;

            public ExtendedWebBrowserSite(FTBrowser host)
                : base(host)
            {
                this.host = host;
            }

            int UnsafeNativeMethods.IDocHostShowUI.ShowMessage(
                ref UnsafeNativeMethods._RemotableHandle hwnd,
                string lpstrText,
                string lpstrCaption,
                uint dwType,
                string lpstrHelpFile,
                uint dwHelpContext,
                out int plResult)
            {
                // Only the latest alert text is kept; S_OK (0) tells the engine the host handled
                // it, so no dialog is shown.
                host.LastAlertContent = lpstrText;

                // The dialog is reported as answered with OK, and the return value 0 means the
                // host handled it.
                plResult = (int)DialogResult.OK;
                return 0;
            }


            /// <summary>
            /// Help requests are accepted and ignored.
            /// </summary>
            void UnsafeNativeMethods.IDocHostShowUI.ShowHelp(
                ref UnsafeNativeMethods._RemotableHandle hwnd,
                string pszHelpFile,
                uint uCommand,
                uint dwData,
                UnsafeNativeMethods.tagPOINT ptMouse,
                object pDispatchObjectHit)
            {
            }
        }
    }
}
