/*
 * Marks a Windows Forms form as changed when the user edits one of its input controls. The
 * constructor walks the form's control tree once and hooks one shared handler onto the change
 * event of each leaf TextBox, ListBox, ComboBox, CheckBox or RadioButton. That handler sets a
 * sticky flag only while tracking is enabled, and tracking starts disabled, so values loaded into
 * the form before enable() is called leave the flag clear. Callers read the flag with isDirty and
 * reset it with setDirty.
 */
using System;
using System.Windows.Forms;

namespace PlateDraw_Pxml
{
    class DirtyTracker
    {
        private bool dirty;

        private bool enabled;

        /// <summary>
        /// One delegate instance is stored so that removeTracking unsubscribes exactly the handler
        /// addTracking subscribed, since event removal matches on the delegate's target and method.
        /// </summary>
        private EventHandler dirtyEvent;

        private Form form;

        public void enable()
        {
            enabled = true;
        }

        public void disable()
        {
            enabled = false;
        }

        /// <summary>
        /// Events are ignored while disabled, and the flag is never cleared here; only
        /// setDirty(false) resets it.
        /// </summary>
        private void dirty_Changed(object sender, EventArgs e)
        {
            if (enabled)
            {
                dirty = true;
            }
        }

        private void addTracking(Control.ControlCollection controls)
        {
            foreach (Control item in controls)
            {
                // A control with children is only recursed into and never hooked itself, so a
                // container's own events are not tracked.
                if (item.HasChildren)
                {
                    addTracking(item.Controls);
                    continue;
                }
                Type type = item.GetType();
                // Types are compared exactly, so a class derived from TextBox or from any other
                // listed control is not hooked.
                if (type == typeof(TextBox))
                {
                    (item as TextBox).TextChanged += dirtyEvent;
                }
                else if (type == typeof(ListBox))
                {
                    (item as ListBox).SelectedIndexChanged += dirtyEvent;
                }
                else if (type == typeof(ComboBox))
                {
                    (item as ComboBox).SelectedIndexChanged += dirtyEvent;
                }
                else if (type == typeof(CheckBox))
                {
                    (item as CheckBox).CheckedChanged += dirtyEvent;
                }
                else if (type == typeof(RadioButton))
                {
                    (item as RadioButton).CheckedChanged += dirtyEvent;
                }
            }
        }

        public void removeTracking(Control.ControlCollection controls)
        {
            foreach (Control item in controls)
            {
                removeTracking(item);
            }
        }

        /// <summary>
        /// Mirrors addTracking: it descends into containers and unsubscribes the shared handler
        /// from leaf controls of the same five exact types, leaving every other control untouched.
        /// </summary>
        public void removeTracking(Control control)
        {
            if (control.HasChildren)
            {
                removeTracking(control.Controls);
                return;
            }
            Type type = control.GetType();
            if (type == typeof(TextBox))
            {
                (control as TextBox).TextChanged -= dirtyEvent;
            }
            else if (type == typeof(ListBox))
            {
                (control as ListBox).SelectedIndexChanged -= dirtyEvent;
            }
            else if (type == typeof(ComboBox))
            {
                (control as ComboBox).SelectedIndexChanged -= dirtyEvent;
            }
            else if (type == typeof(CheckBox))
            {
                (control as CheckBox).CheckedChanged -= dirtyEvent;
            }
            else if (type == typeof(RadioButton))
            {
                (control as RadioButton).CheckedChanged -= dirtyEvent;
            }
        }

        /// <summary>
        /// The whole control tree is hooked at once, but with enabled still false no change marks
        /// the form dirty yet.
        /// </summary>
        public DirtyTracker(Form form)
        {
            this.form = form;
            dirtyEvent = dirty_Changed;
            addTracking(form.Controls);
        }

        public bool isDirty()
        {
            return dirty;
        }

        public void setDirty(bool flag)
        {
            dirty = flag;
        }
    }
}
