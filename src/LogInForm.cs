using System.Drawing;
using System.Windows.Forms;

namespace DllDataMan
{
    /// <summary>
    /// The login window of LoginFunc: the server address and port to log in to, the id, the
    /// password, "Save ID" and "Auto login". OK closes it with DialogResult.OK and the caller reads
    /// what was typed; Cancel closes it with DialogResult.Cancel.
    /// </summary>
    public class LogInForm : Form
    {
        private readonly TextBox m_txtAddress;
        private readonly NumericUpDown m_numPort;
        private readonly TextBox m_txtID;
        private readonly TextBox m_txtPassword;
        private readonly CheckBox m_chkSaveID;
        private readonly CheckBox m_chkAutoLogin;

        public LogInForm(string strAddress, int nPort, string strID, string strPassword, bool bSaveID, bool bAutoLogin)
        {
            InitDialog(this, "Log in", 220);
            StartPosition = FormStartPosition.CenterScreen;

            m_txtAddress = (TextBox)AddRow(this, "Server", new TextBox(), "Address", 16);
            m_txtAddress.Text = strAddress ?? "";
            m_numPort = (NumericUpDown)AddRow(this, "Port", new NumericUpDown(), "Port", 48);
            m_numPort.Maximum = 65535;
            m_numPort.Value = nPort < 0 || nPort > 65535 ? 0 : nPort;
            m_txtID = (TextBox)AddRow(this, "ID", new TextBox(), "ID", 80);
            m_txtID.Text = strID ?? "";
            m_txtPassword = (TextBox)AddRow(this, "Password", new TextBox(), "Password", 112);
            m_txtPassword.UseSystemPasswordChar = true;
            m_txtPassword.Text = strPassword ?? "";
            ActiveControl = m_txtID.Text.Length == 0 ? m_txtID : m_txtPassword;

            m_chkSaveID = new CheckBox();
            m_chkSaveID.Name = "SaveID";
            m_chkSaveID.Text = "Save ID";
            m_chkSaveID.Location = new Point(110, 144);
            m_chkSaveID.Checked = bSaveID;
            m_chkAutoLogin = new CheckBox();
            m_chkAutoLogin.Name = "AutoLogin";
            m_chkAutoLogin.Text = "Auto login";
            m_chkAutoLogin.Location = new Point(230, 144);
            m_chkAutoLogin.Checked = bAutoLogin;
            Controls.Add(m_chkSaveID);
            Controls.Add(m_chkAutoLogin);
        }

        public string Address { get { return m_txtAddress.Text.Trim(); } }
        public int Port { get { return (int)m_numPort.Value; } }
        public string ID { get { return m_txtID.Text; } }
        public string Password { get { return m_txtPassword.Text; } }
        public bool SaveID { get { return m_chkSaveID.Checked; } }
        public bool AutoLogin { get { return m_chkAutoLogin.Checked; } }

        /// <summary>
        /// A fixed dialog of the given title and client height with OK and Cancel at its bottom
        /// (Enter is OK, Esc is Cancel), last in the tab order.
        /// </summary>
        internal static void InitDialog(Form form, string strTitle, int nHeight)
        {
            form.Text = strTitle;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.AutoScaleMode = AutoScaleMode.Font;
            form.ClientSize = new Size(360, nHeight);

            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.Size = new Size(88, 28);
            btnOK.Location = new Point(160, nHeight - 40);
            btnOK.DialogResult = DialogResult.OK;
            btnOK.TabIndex = 100;
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.Size = new Size(88, 28);
            btnCancel.Location = new Point(256, nHeight - 40);
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.TabIndex = 101;
            form.Controls.Add(btnOK);
            form.Controls.Add(btnCancel);
            form.AcceptButton = btnOK;
            form.CancelButton = btnCancel;
        }

        /// <summary>
        /// A labelled field at the given top; the control is named strName.
        /// </summary>
        internal static Control AddRow(Form form, string strLabel, Control ctrl, string strName, int nTop)
        {
            Label label = new Label();
            label.Text = strLabel;
            label.Location = new Point(16, nTop + 3);
            label.Size = new Size(90, 20);
            ctrl.Name = strName;
            ctrl.Location = new Point(110, nTop);
            ctrl.Size = new Size(230, 23);
            form.Controls.Add(label);
            form.Controls.Add(ctrl);
            return ctrl;
        }
    }
}
