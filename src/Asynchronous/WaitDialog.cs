/*
 * Shows a borderless modal form while an IAsyncExecution runs, then returns its result. RunAsync
 * stores the execution, raises BeforeShown and blocks in ShowDialog. The Shown handler starts the
 * operation. Its completion callback calls End and stores the outcome as a deferred function in
 * result, then hides the form so that ShowDialog returns. An exception from Begin or End is
 * captured in that function and is rethrown when RunAsync calls it.
 */
using System;
using System.Windows.Forms;

namespace QUADATO.Harness.Common.Asynchronous
{
    public partial class WaitDialog : Form
    {
        private IAsyncResult asyncResult;
        private Func<object> result;
        private IAsyncExecution asyncExecution;

        /// <summary>
        /// The empty default handler lets the event be raised without a null check.
        /// </summary>
        public event EventHandler BeforeShown = ( a, b ) => { };

        public WaitDialog()
        {
            this.InitializeComponent();
        }

        public object RunAsync(IAsyncExecution asyncExecution)
        {
            this.asyncExecution = asyncExecution;

            this.BeforeShown(this, EventArgs.Empty);

            this.ShowDialog();

            return this.result();
        }

        /// <summary>
        /// The typed overload casts the boxed result back to TResult.
        /// </summary>
        public TResult RunAsync<TResult>(IAsyncExecution<TResult> asyncExecution)
        {
            return (TResult)this.RunAsync((IAsyncExecution)asyncExecution);
        }

        private void WaitDialog_Shown(object sender, EventArgs e)
        {
            try
            {
                this.asyncResult = this.asyncExecution.Begin(completedResult =>
                {
                    object resultCall = null;

                    try
                    {
                        resultCall = this.asyncExecution.End(completedResult);
                        this.result = () => resultCall;
                    }
                    catch (Exception ex)
                    {
                        this.result = () => { throw ex; };
                    }

                    // The completion callback may run on a worker thread, so Hide is marshalled to
                    // the form's thread through Invoke. result is set first, so it is ready when
                    // ShowDialog returns.
                    this.Invoke(new Action(this.Hide));

                }, null);
            }
            catch (Exception ex)
            {
                this.result = () => { throw ex; };

                // This path already runs on the form's thread, so Hide is called directly.
                this.Hide();
            }
        }
    }
}
