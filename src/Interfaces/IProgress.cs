namespace QUADATO.Harness.Common.Interfaces
{
    /// <summary>
    /// Interface IProgress
    /// </summary>
    public interface IProgress
    {
        /// <summary>
        /// This method starts a new progress with the specified caption.
        /// </summary>
        ///<param name="caption"> Denotes the name of the function for which the status is displayed.</param>
        ///<remarks>
        /// Each BeginProgress call must be accompanied by an EndProgress call.
        /// </remarks>
        void BeginProgress(string caption, bool cancellable);

        /// <summary>
        /// This method adds a new progress and return the progress ID of the added progress.
        /// </summary>
        /// <returns>
        ///  The progress ID.
        /// </returns>
        int AddProgress();

        /// <summary>
        /// This method removes the progress by specifying the progress ID.
        /// </summary>
        /// <param name="progressId">
        /// The progress ID.
        /// </param>
        void RemoveProgress(int progressId);

        /// <summary>
        /// This method sets the current state of the process. The value is between 0.0 and 1.0.
        /// </summary>
        ///<param name="value">
        /// A value between 0.0 and 1.0 inclusive means the progress in the process.
        ///</param> <param name="progressCaption">
        /// Text drawn in the main window.
        ///</param> <param name="progressId">
        /// The progress ID.
        ///</param>
        void DoProgress(float value, string progressCaption, int progressId = 0);

        /// <summary>
        /// This procedure is used, if you need a synchronous display of the progress status.
        /// </summary>
        ///<param name="value">
        /// A value between 0.0 and 1.0, denoting the relative time that has elapsed in the process, inclusive.
        ///</param> <param name="progressCaption">
        /// Text drawn in the main window.
        ///</param> <param name="progressId">
        /// The progress ID.
        ///</param>
        void DoProgressSynchronously(float value, string progressCaption, int progressId = 0);

        /// <summary>
        /// This method ends the progress and clears the status information.
        /// </summary>
        void EndProgress();

        /// <summary>
        /// Cancelation can be switched on after BeginProgress.
        /// </summary>
        void SetCancelable(bool cancelable);

        /// <summary>
        /// This reports whether the user cancelled the current progress.
        /// </summary>
        bool IsCancelled { get; }

        /// <summary>
        /// Returns the value of the progress at the given index. It is expected in the same 0.0 to
        /// 1.0 range that DoProgress takes.
        /// </summary>
        float GetProgress(int index);
    }
}
