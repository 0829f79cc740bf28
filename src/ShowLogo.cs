using System.Threading;
using System.Windows.Forms;

namespace PlateDraw_Pxml
{
    /// <summary>
    /// shows the logo form with a progress bar in its own thread
    /// </summary>
    public class ShowLogo
    {

        /// <summary>
        /// form to display
        /// </summary>
        public Show_Logo form;
        /// <summary>
        /// thread which opens the form
        /// </summary>
        public Thread LogoThread;
        /// <summary>
        /// internal thread sync object for open logo form
        /// </summary>
        public ManualResetEvent syncLogoThreadInit = new ManualResetEvent(false);

        private bool aborted = false;

        private void create()
        {

            if (LogoThread != null)
                return;

            Thread newWindowThread = new Thread(new ParameterizedThreadStart(Show_Logo.ApplicationRunProc));
            // Windows Forms needs a single-threaded apartment on the thread that runs the form.
            newWindowThread.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the process alive if the window is never closed.
            newWindowThread.IsBackground = true;
            // Passes this object, so the form thread can reach its fields and the sync event.
            newWindowThread.Start(this);

           
             // Blocks the caller until the event is signalled, so form calls made after
             // construction find a form to reach.
             syncLogoThreadInit.WaitOne();
             syncLogoThreadInit.Dispose();

        }

        /// <summary>
        /// constructor which creates the logo form and thread
        /// </summary>
        public ShowLogo()
        {
            create();
        }

        /// <summary>
        /// hides form
        /// </summary>
        public void hide()
        {
             // Every form call goes through the invoke helper, since the form lives on its own
             // thread.
             extensionCommon.invoke(form, new MethodInvoker(delegate { form.Hide(); }));

        }

        /// <summary>
        /// shows form
        /// </summary>
        public void show()
        {
            extensionCommon.invoke(form, new MethodInvoker(delegate { form.Show(); }));
        }

        /// <summary>
        /// intializes form wold progress bar
        /// </summary>
        /// <param name="maxStepCount">count to initialize progress bar</param>
        public void start(int maxStepCount) {
            // A new run clears an earlier abort, so step, setDesc and setMaxStep act again.
            aborted = false;
            extensionCommon.invoke(form, new MethodInvoker(delegate { form.start(maxStepCount); }));
        }

        /// <summary>
        /// sets the maximum progress bar steps
        /// </summary>
        /// <param name="maxStepCount">count to set progress bar</param>
        public void setMaxStep(int maxStepCount) {
            // After abort, updates are dropped until start is called again.
            if (aborted) return;
                extensionCommon.invoke(form, new MethodInvoker(delegate { form.setMaxStep(maxStepCount); }));
        }
        /// <summary>
        /// closes the form and terminates the thread
        /// </summary>
        public void close()
        {
            extensionCommon.invoke(form, new MethodInvoker(delegate { form.close(); }));
            form = null;
            LogoThread = null;
        }

        /// <summary>
        /// one step in form wold progress bar
        /// </summary>
        /// <param name="delta"></param>
        public void step(int delta = 1) {
            // Steps after an abort are ignored, so the bar stays where it stopped.
            if (aborted) return;
                extensionCommon.invoke(form, new MethodInvoker(delegate { form.step(delta); }));
        }

        /// <summary>
        /// checks, if form was canceled by user
        /// </summary>
        /// <returns>true, if form was canceled</returns>
        public bool isCanceled() {
            // An abort counts as a cancel without asking the form.
            if (aborted) return aborted;
            else return form.isCanceled();
        }

        /// <summary>
        /// aboarts forms processing
        /// </summary>
        public void abort()
        {
            // Set before the form is told, so later update calls are already skipped.
            aborted = true;
            form.abort();
        }

        /// <summary>
        /// sets the describing text in the form
        /// </summary>
        /// <param name="desc">text to display</param>
        public void setDesc(string desc) {
            if (aborted) return;
                extensionCommon.invoke(form, new MethodInvoker(delegate { form.setDesc(desc); }));
        }
    }
}
