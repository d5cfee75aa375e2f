using System;
using System.Net;

namespace Galsavel.Framework.Networking
{
    /// <summary>
    /// VersionChecker can download to remote text file, and 
    /// check that the current version is the same that can be retrieved remotly
    /// on the web.
    /// </summary>
    public class VersionChecker
    {
        /// <summary>
        /// webclient is our webClient to query ressource holding the version information.
        /// </summary>
        private WebClient webClient;

        /// <summary>
        /// The current version.
        /// </summary>
        private VersionInfo currentVersion;

        /// <summary>
        /// The retrieved version
        /// </summary>
        private VersionInfo retrievedVersion;

        /// <summary>
        /// url is represents URL that will be queried, to check the version of the file.
        /// <remarks>Consider to be a secure server to host this file.</remarks>
        /// </summary>
        private string versionUri;

        /// <summary>
        /// error is a global variable to check but no handled in this exemple
        /// </summary>
        private Exception error;

        /// <summary>
        /// result is a global variable to check but no handled in this exemple
        /// </summary>
        private string result;

        /// <summary>
        /// Represents a delegate listening on CompareComplete event.
        /// </summary>
        /// <param name="sender">The object triggering the event</param>
        /// <param name="currentVersion">The current version</param>
        /// <param name="retrievedVersion">The retrieved version</param>
        public delegate void VersionCompareHandler(object sender, VersionInfo currentVersion, VersionInfo retrievedVersion);

        /// <summary>
        /// Delegate listening on the compare complete event
        /// </summary>
        public event Networking.VersionCompareHandler OnCompare;

        /// <summary>
        /// Construct a VersionChecker providing information for checking version.
        /// </summary>
        /// <param name="versionUri">The website URL containing the version file.</param>
        protected VersionChecker(string versionUri)
        {
            this.versionUri = versionUri;
        }

        /// <summary>
        /// Construct a VersionChecker providing information for checking version.
        /// </summary>
        /// <param name="currentVersionPath">The path representing current version</param>
        /// <param name="versionUri">The website URL containing the version file.</param>
        public VersionChecker(string currentVersionPath, string versionUri) : this(versionUri)
        {
            this.currentVersion = VersionInfo.FromFile(currentVersionPath);
        }

        /// <summary>
        /// Construct a VersionChecker providing information for checking version.
        /// </summary>
        /// <param name="currentVersion">The current version information</param>
        /// <param name="versionUri">The website URL containing the version file.</param>
        public VersionChecker(VersionInfo currentVersion, string versionUri)
            : this(versionUri)
        {
            this.currentVersion = currentVersion;
        }

        /// <summary>
        /// CompareVersions will start an asynchronous web request that
        /// will evaluate current version and compare it with the one
        /// on the remote web site.
        /// When the web request is completed, GotVersion event handler is fired.
        /// </summary>
        public void CompareVersions()
        {
            // Check if a check is already in progress. if so throw an exception because
            // we are not supposed to download multiple version at once.
            if (webClient != null)
                throw new InvalidOperationException("Cannot compare versions, already comparing.");

            // Start a new web request to evaluate webpage that hosts version file.
            try
            {
                this.webClient = new WebClient();
                this.webClient.Proxy = null;
                this.webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(GotVersion);
                this.webClient.DownloadStringAsync(new Uri(versionUri));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// GotVersion is called when web request is complete and webpage is downloaded.
        /// It compares retrieved version with current version and fires OnCompare event
        /// which catches comparison result and informs.
        /// </summary>
        /// <param name="sender">The webclient object</param>
        /// <param name="e">The result of the web request</param>
        private void GotVersion(object sender, DownloadStringCompletedEventArgs e)
        {
            VersionInfo retrievedVersion;
            try
            {

                // check if download completed successfully       
                if (e.Cancelled == false && e.Error == null)
                    // Parse the version number from the string.
                    // and compare it with the current version.
                    retrievedVersion = new VersionInfo(e.Result);
                else
                {
                    error = e.Error;

                    // set the result to global string 
                    // for verification
                    this.result = e.Result;

                    retrievedVersion = new VersionInfo("0.0.0");
                }
            }
            catch (Exception)
            {
                retrievedVersion = new VersionInfo("0.0.0");
            }

            // Store the retrieved version locally
            this.retrievedVersion = retrievedVersion;

            // Notify the result
            if (OnCompare != null) OnCompare(this, currentVersion, retrievedVersion);

            // Dispose webclient
            try
            {
                webClient.Dispose();
            }
            catch (Exception)
            {
            }

            webClient = null;
        }

        /// <summary>
        /// Gets the retrieved version
        /// </summary>
        public VersionInfo RetrievedVersion
        {
            get { return this.retrievedVersion; }
        }

        /// <summary>
        /// Get the current version
        /// </summary>
        public VersionInfo CurrentVersion
        {
            get { return this.currentVersion; }
        }

        /// <summary>
        /// Get the error exception if eny.
        /// </summary>
        public Exception Error
        {
            get { return this.error; }
        }

        /// <summary>
        /// Get the resulting comparison message.
        /// </summary>
        public string Result
        {
            get { return this.result; }
        }
    }
}
