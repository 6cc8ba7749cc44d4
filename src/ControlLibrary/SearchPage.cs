/*
 * Clears the tree and starts a background scan in the constructor. For each baud, it pings IDs 0
 * to 253 one at a time in protocol 1.0 and reads model and firmware from each device that answers,
 * then sends one protocol 2.0 broadcast ping. Every bus exchange holds SerialPortModel.m_Lock and
 * checks again for a stop request and an open port. Found devices go to the UI thread through
 * Invoke, and progress through BeginInvoke. Disposing the page sets m_Stop, which ends the scan at
 * its next check.
 */
namespace NORSALIO.ControlLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows.Forms;
    using NORSALIO.ControlModel;

    /// <summary>
    /// Searches every baud of the bus as soon as it is created: protocol 1.0 by pinging each ID,
    /// protocol 2.0 by broadcast ping. Each device found goes to the tree on the UI thread.
    /// </summary>
    public class SearchPage : UserControl
    {
        /// <summary>
        /// GetBaud also snaps its result to this list.
        /// </summary>
        public static readonly int[] BaudList = { 9600, 19200, 57600, 115200, 200000, 250000, 400000, 500000, 1000000 };

        private readonly DXLTreeView m_Tree;
        /// <summary>
        /// Each baud takes 255 steps: 254 single pings for IDs 0 to 253, plus one broadcast ping.
        /// </summary>
        private readonly ProgressBar m_Progress = new ProgressBar { Dock = DockStyle.Top, Maximum = BaudList.Length * 255, Step = 1 };
        private readonly Label m_Label = new Label { Dock = DockStyle.Top };
        /// <summary>
        /// The field is volatile so the scan thread sees a stop set by the thread that disposes the
        /// page.
        /// </summary>
        private volatile bool m_Stop;

        public SearchPage(ref DXLTreeView tree)
        {
            m_Tree = tree;
            Dock = DockStyle.Fill;
            Controls.Add(m_Progress);
            Controls.Add(m_Label);

            m_Tree.NodeClear();
            // As a background thread, it does not keep the process alive.
            new Thread(Search) { IsBackground = true }.Start();
        }

        protected override void Dispose(bool disposing)
        {
            m_Stop = true;
            base.Dispose(disposing);
        }

        private void Search()
        {
            try
            {
                foreach (var baud in BaudList)
                {
                    for (var id = 0; id < DynamixelModel.BroadcastID; id++)
                    {
                        byte[] info = null;
                        // The lock is taken per ID, so polls and writes can use the port between
                        // pings.
                        lock (SerialPortModel.m_Lock)
                        {
                            if (m_Stop || SerialPortModel.m_Port == null)
                            {
                                return;
                            }
                            SerialPortModel.ChangeBaudNum(baud);
                            if (DynamixelModel.Ping(id))
                            {
                                // The three bytes from address 0 are the model low byte, model
                                // high byte and firmware. For example, 0x0C, 0x00, 0x18 gives
                                // model 12 and firmware 24.
                                info = DynamixelModel.Read(id, 0, 3);
                            }
                        }
                        // Found runs outside the lock because Invoke waits for the UI thread,
                        // whose timer poll also takes the lock.
                        if (info != null)
                        {
                            Found(baud, DXLTreeView.MakeNode(id, info[0] + (info[1] << 8), info[2], 1));
                        }
                        ShowProgress(baud, id);
                    }

                    List<int[]> devices;
                    lock (SerialPortModel.m_Lock)
                    {
                        if (m_Stop || SerialPortModel.m_Port == null)
                        {
                            return;
                        }
                        SerialPortModel.ChangeBaudNum(baud);
                        devices = Dynamixel2Model.BroadcastPing();
                    }
                    foreach (var device in devices)
                    {
                        Found(baud, DXLTreeView.MakeNode(device[0], device[1], device[2], 2));
                    }
                    ShowProgress(baud, DynamixelModel.BroadcastID);
                }
            }
            catch (Exception) when (m_Stop)
            {
            }
        }

        private void Found(int baud, TreeNode node)
        {
            if (!m_Stop)
            {
                // Invoke blocks until the node has been handed to the tree, so devices arrive in
                // the order they were found.
                m_Tree.Invoke((Action)(() => m_Tree.RaiseUpdateTreeView(baud, node, UpdateState.Normal)));
            }
        }

        private void ShowProgress(int baud, int id)
        {
            if (!m_Stop)
            {
                // BeginInvoke does not wait, so the label may lag behind the scan.
                BeginInvoke((Action)(() =>
                {
                    m_Progress.PerformStep();
                    m_Label.Text = $"Baud-rate {baud}, ID {id}";
                }));
            }
        }
    }
}
