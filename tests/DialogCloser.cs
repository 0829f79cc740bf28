using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

// Windows Forms and the add-in's static state want one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PlateDraw_Pxml.Tests
{
    /// <summary>
    /// Answers the modal windows that a test's call opens, so that an unattended run never blocks:
    /// a timer on the test's own thread ticks inside the modal loop and hands each open modal form
    /// to answer, which closes it and returns true. The captions of the forms answered are kept.
    /// </summary>
    internal sealed class DialogCloser : IDisposable
    {
        readonly Timer timer = new Timer { Interval = 100 };
        public readonly List<string> captions = new List<string>();

        public DialogCloser(Func<Form, bool> answer)
        {
            timer.Tick += (sender, e) =>
            {
                foreach (Form form in new ArrayList(Application.OpenForms))
                    if (form.Modal && form.Visible && answer(form))
                        captions.Add(form.Text);
            };
            timer.Start();
        }

        /// <summary>Closes every modal window with the given result.</summary>
        public DialogCloser(DialogResult result) : this(form => { form.DialogResult = result; return true; })
        {
        }

        public static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                yield return control;
                foreach (Control child in AllControls(control))
                    yield return child;
            }
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }
    }
}
