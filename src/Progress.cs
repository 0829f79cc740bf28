/*
 * Drives a progress window that runs on its own background STA thread. The constructor starts that
 * thread with this object as its argument, then blocks until syncThreadInit is set. Later calls
 * reach form through extensionCommon.invoke. After abort, step, setMaxStep and setDesc do nothing
 * until start clears the flag.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Resources;

namespace PlateDraw_Pxml {
    public class Progress {
        /// <summary>
        /// Set by abort and cleared only by start; while it is set, isCanceled returns true without
        /// asking form.
        /// </summary>
        private bool aborted;
        private void create() {
            if (formThread != null)
                return;//already created

            Thread thread = new Thread(Progress_Form.ApplicationRunProc);
            // Windows Forms needs an STA thread to host its UI.
            thread.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the process alive at exit.
            thread.IsBackground = true;
            thread.Start(this);
            syncThreadInit.WaitOne();
            // The event is disposed after this single wait, so it cannot be waited on again.
            syncThreadInit.Dispose();
        }
        public ManualResetEvent syncThreadInit = new ManualResetEvent(false);
        public Progress() {
            create();
        }
        public void hide() {
            extensionCommon.invoke(form, new MethodInvoker(() => form.Hide()));
        }
        public void show() {
            extensionCommon.invoke(form, new MethodInvoker(() => form.Show()));
        }
        public void start(int maxStepCount) {
            aborted = false;
            extensionCommon.invoke(form, new MethodInvoker(() => form.start(maxStepCount)));
        }
        public void setMaxStep(int maxStepCount) {
            if (!aborted)
                extensionCommon.invoke(form, new MethodInvoker(() => form.setMaxStep(maxStepCount)));
        }
        public void close() {
            extensionCommon.invoke(form, new MethodInvoker(() => form.close()));
            form = null;
            formThread = null;
        }
        public void step(int delta = 1) {
            if (!aborted)
                extensionCommon.invoke(form, new MethodInvoker(() => form.step(delta)));
        }
        public bool isCanceled() {
            if (aborted)
                return aborted;
            return form.isCanceled();
        }
        public void abort() {
            aborted = true;
            form.abort();
        }
        public void setDesc(string desc) {
            if (!aborted)
                extensionCommon.invoke(form, new MethodInvoker(() => form.setDesc(desc)));
        }

        public Progress_Form form;
        public Thread formThread;
    }
}
