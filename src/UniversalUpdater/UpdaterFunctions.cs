/*
 * Checks a remote descriptor for a newer version, then downloads and launches the installer. The
 * form creates this object with the installed version and the descriptor URL. CheckForUpdate must
 * run first: it fills in the current version, the web page, the download link and the file name
 * that DownloadFile uses to build its temp-folder target. A single WebClient is shared by all
 * calls. Its progress events update the form, and a successful completion starts the downloaded
 * file and closes the form.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Mime;
using System.ComponentModel;
using System.Xml;

namespace UniversalUpdater
{
    class UpdaterFunctions
    {
        private Version _InstalledVersion;
        private string _AppUpdateUrl;

        private Version _CurrentVersion;
        private string _AppWebPage;
        private string _DownloadLink;
        private string _ProductName;

        /// <summary>
        /// Taken from the Content-Disposition header of the download link and appended to tempPath.
        /// </summary>
        private string fileName;
        private UpdaterForm form;
        WebClient webClient;

        /// <summary>
        /// GetTempPath returns a path ending in a directory separator, so plain concatenation with
        /// fileName yields a full file path.
        /// </summary>
        private string tempPath = Path.GetTempPath();

        public Version InstalledVersion { get { return _InstalledVersion; } }
        public string AppUpdateUrl { get { return _AppUpdateUrl; } }
        public Version CurrentVersion { get { return _CurrentVersion; } }
        public string AppWebPage { get { return _AppWebPage; } }
        public string DownloadLink { get { return _DownloadLink; } }
        public string ProductName { get { return _ProductName; } }

        public UpdaterFunctions(UpdaterForm form, Version InstalledVersion, string AppUpdateUrl)
        {
            webClient = new WebClient();
            this.form = form;
            this._InstalledVersion = InstalledVersion;
            this._AppUpdateUrl = AppUpdateUrl;
            // Only the XML descriptor can set ProductName, so with a plain-text descriptor it
            // stays empty.
            this._ProductName = "";
            // The handlers are attached once here and fire for every asynchronous download on this
            // client.
            webClient.DownloadProgressChanged += 
                new DownloadProgressChangedEventHandler(webClient_DownloadProgressChanged);
            webClient.DownloadFileCompleted +=
                new AsyncCompletedEventHandler(webClient_DownloadFileCompleted);
        }

        public bool CheckForUpdate(bool IsXML=false)
        {
            try {
                // The plain-text descriptor has three lines in a fixed order: the version, the web
                // page and the download link.
                if (!IsXML)
                {
                    WebRequest request = WebRequest.Create(AppUpdateUrl);
                    WebResponse response = request.GetResponse();
                    StreamReader sr = new StreamReader(response.GetResponseStream());

                    //Wyluskuj parametry
                    _CurrentVersion = new Version(sr.ReadLine());
                    _AppWebPage = sr.ReadLine();
                    _DownloadLink = sr.ReadLine();
                    sr.Close();
                }
                else
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.IgnoreWhitespace = true;
                    settings.IgnoreComments = true;
                    settings.ProhibitDtd = false;
                    settings.XmlResolver = null;
                    string currEl = "";
                    // Given a URL string, XmlReader.Create fetches the remote document. Text is
                    // matched to elements through currEl, in the same way as in Program.
                    using (XmlReader reader = XmlReader.Create(AppUpdateUrl, settings))
                    {
                        while (reader.Read())
                        {
                            switch (reader.NodeType)
                            {
                                case XmlNodeType.Element:
                                    currEl = reader.Name;
                                    break;
                                case XmlNodeType.Text:
                                    if (currEl == "CurrentVersion")
                                    {
                                        _CurrentVersion = new Version(reader.Value);
                                    }
                                    if (currEl == "AppWebPage")
                                    {
                                        _AppWebPage = reader.Value;
                                    }
                                    if (currEl == "DownloadLink")
                                    {
                                        _DownloadLink = reader.Value;
                                    }
                                    if (currEl == "ProductName")
                                    {
                                        _ProductName = reader.Value;
                                    }
                                    break;
                            }
                        }
                    }
                }

                //Pobierz info o pliku
                webClient.OpenRead(DownloadLink).Close();
                fileName = new ContentDisposition(
                    webClient.ResponseHeaders["content-disposition"]).FileName;

                //Zwróc
                return CurrentVersion > InstalledVersion;
            }
            catch
            {
                // Every failure, whether from the network, version parsing or a missing header,
                // becomes this single message. The original exception is not passed on.
                throw new Exception("Cannot contact update server.");
            }
        }

        public void DownloadFile()
        {
            // DownloadLink stays null until CheckForUpdate has filled it in.
            if (string.IsNullOrEmpty(DownloadLink))
            {
                throw new Exception("No download link");
            }
            // Returns immediately, and completion is reported through
            // webClient_DownloadFileCompleted.
            webClient.DownloadFileAsync(new Uri(DownloadLink), tempPath + fileName);
        }

        public void CancelDownload()
        {
            // After a cancel, the completion event arrives with Cancelled set to true, so the
            // downloaded file is not launched.
            webClient.CancelAsync();
        }


        private void webClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Only a download that finished without error is executed. After a cancel or a
            // failure, the form stays open.
            if (!e.Cancelled && e.Error == null)
            {
                // Wykonaj plik
                Process.Start(tempPath + fileName);
                //zamknij program
                form.Close();
            }
        }

        private void webClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // When the download is started from the UI thread, WebClient raises this event on that
            // thread, which lets the handler set controls directly. The title then shows a value
            // such as "42%".
            form.DownloadProgress.Value = e.ProgressPercentage;
            form.Text = e.ProgressPercentage.ToString() + "%";
        }

    }
}
