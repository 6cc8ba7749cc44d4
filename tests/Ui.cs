namespace NORSALIO.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;
    using NORSALIO.ControlLibrary;
    using NORSALIO.ControlModel;
    using NORSALIO.DynamixelWizard;
    using Xunit;

    /// <summary>
    /// Drives the program's windows: reads their private fields, clicks, pumps messages, and closes the
    /// modal windows that a click opens, recording their texts.
    /// </summary>
    public static class Ui
    {
        public static T Get<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Pumps messages until done, failing after the given seconds unless mustEnd is false.
        /// </summary>
        public static void Wait(Func<bool> done, int seconds = 10, bool mustEnd = true)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    Assert.False(mustEnd, "timed out");
                    return;
                }
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Runs action; each modal window that opens meanwhile gets handle called on it, and is closed
        /// unless handle closed it. Returns the texts of the windows and their controls.
        /// </summary>
        public static List<string> Modal(Action action, Action<Form> handle = null)
        {
            var texts = new List<string>();
            var before = Application.OpenForms.Cast<Form>().ToList();
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Except(before).Where(f => f.Modal).ToList())
                {
                    timer.Stop();
                    texts.Add(form.Text);
                    texts.AddRange(All(form).Select(c => c.Text));
                    texts.Add(form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) as string);
                    handle?.Invoke(form);
                    if (form.Visible)
                    {
                        form.Close();
                    }
                    timer.Start();
                }
            };
            timer.Start();
            action();
            timer.Dispose();
            return texts;
        }

        public static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>
        /// Shows a new main window; the port events of the windows of earlier tests are dropped first.
        /// </summary>
        public static MainForm Start()
        {
            foreach (var model in new[] { typeof(DynamixelModel), typeof(Dynamixel2Model) })
            {
                model.GetField("COMPortClosed", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            var form = new MainForm();
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Opens the bus's port, which starts a search, and waits until it has found that many devices.
        /// </summary>
        public static DXLTreeView Open(MainForm form, Bus bus, int found, int seconds)
        {
            var tree = Get<DXLTreeView>(form, "m_DXLTreeView");
            Get<ToolStripComboBox>(form, "TS_ComboBox_Ports").SelectedItem = bus.Port;
            Get<ToolStripButton>(form, "TS_Button_Open").PerformClick();
            Wait(() => tree.m_FoundNum == found, seconds);
            return tree;
        }
    }

    /// <summary>
    /// The servo bus stand-in on its own port name, stopped on Dispose.
    /// </summary>
    public sealed class Bus : IDisposable
    {
        public readonly string Port;
        private readonly Process m_Process;

        public Bus(string port, params string[] devices)
        {
            Port = port;
            m_Process = Process.Start(new ProcessStartInfo("python3", $"{Root}/stubs/dxlbus.py --port {port} {string.Join(" ", devices)}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            m_Process.StandardOutput.ReadLine();
        }

        public static string Root => Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));

        public void Dispose()
        {
            if (!m_Process.HasExited)
            {
                m_Process.Kill();
                m_Process.WaitForExit();
            }
            File.Delete(Port);
        }
    }
}
