/*
 * Shows an exception's details in a modal WinForms dialog. GetDescription builds a text with the
 * message, the type, codes and file names for particular exception types, the stack frames and
 * then each inner exception in turn. The static Show methods create the box, show it modally and
 * dispose it. The user can copy the text to the clipboard or pass exception pointers to a native
 * function in krut32.dll. If building or showing the box fails, a plain MessageBox with the new
 * error's message and type appears instead.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using System.IO;
using System.Diagnostics;
using System.ComponentModel;

namespace PyramidCRMConnect
{
    public class ExceptionBox : Form
    {
        /// <summary>
        /// Native function called only from the dump button.
        /// </summary>
        [DllImport("krut32.dll")]
        static extern int KRUTUnhandledExceptionFilter(IntPtr pExceptionInfo);

        private Button OKButton;
        private Button copyToClipBoardButton;
        private Panel scrollPanel;
        private Label descriptionLabel;
        private Button dumpButton;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Constructors are private, so callers go through Show; the window title is the
        /// exception's Source.
        /// </summary>
        private ExceptionBox(Exception ex)
        {
            InitializeComponent();
            this.Text = ex.Source;
            descriptionLabel.Text = GetDescription(ex);
        }

        /// <summary>
        /// Appends the Outlook version after the whole description, including inner exceptions.
        /// </summary>
        private ExceptionBox(Exception ex, string outlookVersionString)
        {
            InitializeComponent();
            this.Text = ex.Source;
            descriptionLabel.Text = GetDescription(ex) + "\nOutlookversion: " + outlookVersionString;
        }

        private string GetDescription(Exception ex)
        {
            string s = ex.Message + "\n\n" + ex.GetType().Name + "\n";

            // The type checks are independent, so one exception can add several lines; a
            // Win32Exception is also an ExternalException and gets both ErrorCode and
            // NativeErrorCode.
            ExternalException exEx = ex as ExternalException;
            if (exEx != null)
            {
                // Codes appear in hex and decimal; a negative code prints its two's-complement
                // bits, e.g. -1 gives "0xffffffff (-1)".
                s = s + "ErrorCode: 0x" + exEx.ErrorCode.ToString("x") + " (" + exEx.ErrorCode + ")\n";
            }

            Win32Exception win32Ex = ex as Win32Exception;
            if (win32Ex != null)
            {
                s = s + "NativeErrorCode: 0x" + win32Ex.NativeErrorCode.ToString("x") + " (" + win32Ex.NativeErrorCode + ")\n";
            }

            SEHException sehEx = ex as SEHException;
            if (sehEx != null)
            {
                int code = Marshal.GetExceptionCode();
                s = s + "ExceptionCode: 0x" + code.ToString("x") + " (" + code + ")\n";
            }

            FileNotFoundException fnfEx = ex as FileNotFoundException;
            if (fnfEx != null)
            {
                s = s + "FileName: " + fnfEx.FileName + '\n' + "FusionLog: " + fnfEx.FusionLog + '\n';
            }

            FileLoadException flEx = ex as FileLoadException;
            if (flEx != null)
            {
                s = s + "FileName: " + flEx.FileName + '\n' + "FusionLog: " + flEx.FusionLog + '\n';
            }

            ArgumentException aEx = ex as ArgumentException;
            if (aEx != null)
            {
                s = s + "ParamName: " + aEx.ParamName + '\n';
            }

            s = s + '\n';

            // Passing true requests file names and line numbers, which exist only with symbols;
            // otherwise the file name is null, printed as empty, and the line is 0.
            StackTrace st = new StackTrace(ex, true);
            if (st.FrameCount > 0)
            {
                StackFrame[] frames = st.GetFrames();

                foreach (StackFrame frame in frames)
                {
                    string fname = System.IO.Path.GetFileName(frame.GetFileName());
                    s = s + string.Format("{0} ({1}:{2})\n", frame.GetMethod().Name, fname, frame.GetFileLineNumber());
                }
            }

            // The recursion adds each inner exception under its own heading until InnerException
            // is null.
            if (ex.InnerException != null)
                s = s + "\nInre undantag:\n" + GetDescription(ex.InnerException);

            return s;
        }

        public static void Show(Exception ex)
        {
            try
            {
                // The using block disposes the form once the modal dialog closes.
                using (ExceptionBox box = new ExceptionBox(ex))
                    box.ShowDialog();
            }

            catch (Exception e)
            {
                MessageBox.Show(e.Message + " (" + e.GetType().Name + ")", "Pyramid CRM Connect (ExceptionBox.cs)");
            }
        }

        public static void Show(Exception ex, string outlookVersionString)
        {
            try
            {
                using (ExceptionBox box = new ExceptionBox(ex, outlookVersionString))
                    box.ShowDialog();
            }

            catch (Exception e)
            {
                MessageBox.Show(e.Message + " (" + e.GetType().Name + ")", "Pyramid CRM Connect (ExceptionBox.cs)");
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void copyToClipBoardButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Copies the full description, including any part scrolled out of view.
                Clipboard.SetDataObject(descriptionLabel.Text);
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " (" + ex.GetType().Name + ")", "Pyramid CRM Connect (ExceptionBox.cs)");
            }
        }

        private void dumpButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Hands whatever exception pointers Marshal.GetExceptionPointers reports at click
                // time to the native function.
                IntPtr exceptionPointers = Marshal.GetExceptionPointers();
                KRUTUnhandledExceptionFilter(exceptionPointers);
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " (" + ex.GetType().Name + ")", "Pyramid CRM Connect (ExceptionBox.cs)");
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a fixed-size dialog: the auto-sizing label sits in a white, auto-scrolling panel
        /// docked at the top, so long traces scroll, with three buttons below and OK as the accept
        /// button.
        /// </summary>
        void InitializeComponent()
        {
            this.OKButton = new System.Windows.Forms.Button();
            this.copyToClipBoardButton = new System.Windows.Forms.Button();
            this.scrollPanel = new System.Windows.Forms.Panel();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.dumpButton = new System.Windows.Forms.Button();
            this.scrollPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(333, 241);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 0;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // copyToClipBoardButton
            // 
            this.copyToClipBoardButton.Location = new System.Drawing.Point(12, 241);
            this.copyToClipBoardButton.Name = "copyToClipBoardButton";
            this.copyToClipBoardButton.Size = new System.Drawing.Size(113, 23);
            this.copyToClipBoardButton.TabIndex = 1;
            this.copyToClipBoardButton.Text = "Kopiera till Urklipp";
            this.copyToClipBoardButton.UseVisualStyleBackColor = true;
            this.copyToClipBoardButton.Click += new System.EventHandler(this.copyToClipBoardButton_Click);
            // 
            // scrollPanel
            // 
            this.scrollPanel.AutoScroll = true;
            this.scrollPanel.BackColor = System.Drawing.Color.White;
            this.scrollPanel.Controls.Add(this.descriptionLabel);
            this.scrollPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.scrollPanel.Location = new System.Drawing.Point(0, 0);
            this.scrollPanel.Name = "scrollPanel";
            this.scrollPanel.Size = new System.Drawing.Size(420, 224);
            this.scrollPanel.TabIndex = 2;
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.AutoSize = true;
            this.descriptionLabel.Location = new System.Drawing.Point(12, 9);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new System.Drawing.Size(90, 13);
            this.descriptionLabel.TabIndex = 0;
            this.descriptionLabel.Text = "(descriptionLabel)";
            // 
            // dumpButton
            // 
            this.dumpButton.Location = new System.Drawing.Point(131, 241);
            this.dumpButton.Name = "dumpButton";
            this.dumpButton.Size = new System.Drawing.Size(127, 23);
            this.dumpButton.TabIndex = 3;
            this.dumpButton.Text = "Skapa Pyramiddump";
            this.dumpButton.UseVisualStyleBackColor = true;
            this.dumpButton.Click += new System.EventHandler(this.dumpButton_Click);
            // 
            // ExceptionBox
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(420, 276);
            this.Controls.Add(this.dumpButton);
            this.Controls.Add(this.scrollPanel);
            this.Controls.Add(this.copyToClipBoardButton);
            this.Controls.Add(this.OKButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExceptionBox";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.scrollPanel.ResumeLayout(false);
            this.scrollPanel.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
