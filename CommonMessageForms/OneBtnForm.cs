using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommonMessageForms
{
    /// <summary>
    /// A message box with a title, an icon, a message and one OK button. The caller sets
    /// MessageText and shows it with ShowDialog; OK closes it with DialogResult.OK.
    /// </summary>
    public class OneBtnForm : Form
    {
        private readonly PictureBox m_picImage;
        private readonly Label m_lblMessage;
        private readonly Button m_btnOK;

        public OneBtnForm(string strTitle, MSG_IMAGE_TYPE nImageType)
            : this(strTitle, nImageType, null)
        {
        }

        /// <summary>
        /// parent, when given, owns the box and the box opens centred on it.
        /// </summary>
        public OneBtnForm(string strTitle, MSG_IMAGE_TYPE nImageType, Form parent)
        {
            Text = strTitle ?? "";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(400, 150);

            if (parent != null)
            {
                Owner = parent;
                StartPosition = FormStartPosition.CenterParent;
            }
            else
            {
                StartPosition = FormStartPosition.CenterScreen;
            }

            Icon icon = nImageType == MSG_IMAGE_TYPE.ERR ? SystemIcons.Error : SystemIcons.Warning;
            m_picImage = new PictureBox();
            m_picImage.Location = new Point(16, 20);
            m_picImage.Size = new Size(32, 32);
            m_picImage.SizeMode = PictureBoxSizeMode.CenterImage;
            m_picImage.Image = icon.ToBitmap();

            m_lblMessage = new Label();
            m_lblMessage.Location = new Point(64, 20);
            m_lblMessage.Size = new Size(320, 80);
            m_lblMessage.AutoSize = false;

            m_btnOK = new Button();
            m_btnOK.Text = "OK";
            m_btnOK.Size = new Size(88, 28);
            m_btnOK.Location = new Point((ClientSize.Width - m_btnOK.Width) / 2, 108);
            m_btnOK.DialogResult = DialogResult.OK;

            Controls.Add(m_picImage);
            Controls.Add(m_lblMessage);
            Controls.Add(m_btnOK);
            AcceptButton = m_btnOK;
            CancelButton = m_btnOK;
        }

        /// <summary>
        /// The message shown; "\n" starts a new line.
        /// </summary>
        public string MessageText
        {
            get { return m_lblMessage.Text; }
            set { m_lblMessage.Text = value ?? ""; }
        }
    }
}
