using System.Drawing;
using System.Windows.Forms;

namespace DllDataMan
{
    /// <summary>
    /// The UI unlock window of LoginFunc: shows the logged-in id and asks its password, on the
    /// screen given (the primary screen when there is no such screen). OK closes it with
    /// DialogResult.OK; Cancel, or a Close from elsewhere, with DialogResult.Cancel.
    /// </summary>
    public class UnlockForm : Form
    {
        private readonly TextBox m_txtPassword;

        public UnlockForm(string strID, int nScreenID)
        {
            LogInForm.InitDialog(this, "Unlock", 124);

            TextBox txtID = (TextBox)LogInForm.AddRow(this, "ID", new TextBox(), "ID", 16);
            txtID.Text = strID ?? "";
            txtID.ReadOnly = true;
            m_txtPassword = (TextBox)LogInForm.AddRow(this, "Password", new TextBox(), "Password", 48);
            m_txtPassword.UseSystemPasswordChar = true;
            ActiveControl = m_txtPassword;

            Screen[] screens = Screen.AllScreens;
            Screen screen = nScreenID >= 0 && nScreenID < screens.Length ? screens[nScreenID] : Screen.PrimaryScreen;
            Rectangle area = screen.WorkingArea;
            StartPosition = FormStartPosition.Manual;
            Location = new Point(area.Left + (area.Width - Width) / 2, area.Top + (area.Height - Height) / 2);
        }

        public string Password { get { return m_txtPassword.Text; } }
    }
}
