namespace BrareMex.Client.OutlookAddin
{
    using System.ComponentModel;

    /// <summary>
    /// Class OutlookBackgroundWorker.
    /// </summary>
    /// <seealso cref="System.ComponentModel.BackgroundWorker" />
    internal class OutlookBackgroundWorker : BackgroundWorker
    {
        /// <summary>
        /// The m outlook item
        /// </summary>
        private object m_oOutlookItem;
        /// <summary>
        /// The call
        /// </summary>
        private object m_oCall;

        /// <summary>
        /// Initializes a new instance of the <see cref="OutlookBackgroundWorker" /> class.
        /// </summary>
        public OutlookBackgroundWorker()
            : base()
        {
            // Only the Outlook item is cleared here; the call field starts as null by default.
            m_oOutlookItem = null;
        }

        /// <summary>
        /// Dispose. Releases the outlook item.
        /// </summary>
        /// 
        protected override void Dispose(bool disposing)
        {
            // Only an explicit Dispose, on the owner's thread, releases the COM reference; the
            // finalizer thread leaves the item to the runtime.
            if (disposing && m_oOutlookItem != null)
            {
                // Drops this wrapper's reference count on the Outlook item; other holders of the
                // same runtime callable wrapper can no longer use it afterwards.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_oOutlookItem);
                // Clearing the field stops a second release of the same wrapper if this code runs
                // again.
                m_oOutlookItem = null;
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Gets or sets the outlook item.
        /// </summary>
        /// <value>The outlook item.</value>
        public object OutlookItem
        {
            // Stores the reference as given; a previously held item is not released here, and only
            // the item held at Dispose is released.
            set { m_oOutlookItem = value; }
            get { return m_oOutlookItem; }
        }

        /// <summary>
        /// Gets or sets the call.
        /// </summary>
        /// <value>The call.</value>
        public object Call
        {
            // The call object is never released by this class, unlike the Outlook item.
            set { m_oCall = value; }
            get { return m_oCall; }
        }

        /// <summary>
        /// Raises the <see cref="E:DoWork" /> event.
        /// </summary>
        /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            // The base call raises DoWork; leaving it out means the handlers never run.
            base.OnDoWork(e);
        }

        /// <summary>
        /// Raises the <see cref="E:ProgressChanged" /> event.
        /// </summary>
        /// <param name="e">The <see cref="ProgressChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnProgressChanged(ProgressChangedEventArgs e)
        {
            // The base call raises ProgressChanged; leaving it out silences progress handlers.
            base.OnProgressChanged(e);
        }

        /// <summary>
        /// Raises the <see cref="E:RunWorkerCompleted" /> event.
        /// </summary>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        protected override void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e)
        {
            // The base call raises RunWorkerCompleted; leaving it out means completion and error
            // results never reach handlers.
            base.OnRunWorkerCompleted(e);
        }
    }
}
