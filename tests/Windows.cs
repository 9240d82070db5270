using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Answers the windows the code opens (under xvfb), found through Application.OpenForms, as the user does.
    /// </summary>
    public static class Windows
    {
        /// <summary>
        /// Runs a call that opens a modal window on a thread of its own; the returned function waits for its result.
        /// </summary>
        public static Func<T> Start<T>(Func<T> call)
        {
            T result = default(T);
            Thread thread = new Thread(() => result = call());
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return () => { Assert.True(thread.Join(30000)); return result; };
        }

        public static T Wait<T>() where T : Form
        {
            for (int i = 0; i < 100; i++)
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (form != null && form.IsHandleCreated)
                    return form;
                Thread.Sleep(100);
            }
            throw new TimeoutException("no " + typeof(T).Name + " opened");
        }

        /// <summary>
        /// Types the name/value pairs into the named fields (a check box takes "True" or "False") of the open window of type T and clicks OK
        /// (bOK) or Cancel. Returns what the named fields held before.
        /// </summary>
        public static Dictionary<string, string> Answer<T>(bool bOK, params string[] fields) where T : Form
        {
            T form = Wait<T>();
            Dictionary<string, string> before = new Dictionary<string, string>();
            form.Invoke((Action)(() =>
            {
                foreach (Control ctrl in form.Controls)
                    if (!string.IsNullOrEmpty(ctrl.Name))
                        before[ctrl.Name] = ctrl is CheckBox ? ((CheckBox)ctrl).Checked.ToString() : ctrl.Text;
                for (int i = 0; i + 1 < fields.Length; i += 2)
                {
                    Control field = form.Controls[fields[i]];
                    if (field is CheckBox)
                        ((CheckBox)field).Checked = bool.Parse(fields[i + 1]);
                    else
                        field.Text = fields[i + 1];
                }
                ((Button)(bOK ? form.AcceptButton : form.CancelButton)).PerformClick();
            }));
            return before;
        }
    }
}
