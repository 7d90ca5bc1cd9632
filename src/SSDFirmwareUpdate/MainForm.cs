/*
 * Builds a window from an IPersonalization's texts and turns its two buttons into the
 * AcceptedLicense and QuitNow events. The constructor stacks four labels (banner, main text, TCG
 * note, license question) from top to bottom, then a row holding Accept and Quit. The form itself
 * neither closes nor updates anything, so the subscribers decide what each button does.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SSDFirmwareUpdate
{
    /// <summary>
    /// The window: shows the texts of a branding and lets the user accept the license or quit.
    /// </summary>
    class MainForm : Form
    {
        public event AcceptedLicenseHandler AcceptedLicense;
        public event QuitNowHandler QuitNow;

        public MainForm(IPersonalization personalization)
        {
            Text = personalization.GetMainTitle();
            ClientSize = new Size(520, 260);

            FlowLayoutPanel layout = new FlowLayoutPanel();
            layout.Dock = DockStyle.Fill;
            layout.FlowDirection = FlowDirection.TopDown;
            // With wrapping off, every item stays in one column; with wrapping on, items that
            // overflow the panel's height would start a second column.
            layout.WrapContents = false;
            layout.Padding = new Padding(12);
            AddText(layout, personalization.GetBanner(), new Font(Font.FontFamily, 14, FontStyle.Bold));
            AddText(layout, personalization.GetMainText(), Font);
            AddText(layout, personalization.GetTCGLockedText(), new Font(Font, FontStyle.Italic));
            AddText(layout, personalization.GetSLATitle(), new Font(Font, FontStyle.Bold));

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.AutoSize = true;
            Button accept = new Button();
            accept.Text = "Accept";
            // The null-conditional call makes a click with no subscriber do nothing, and the form,
            // not the button, is passed as sender.
            accept.Click += (sender, e) => AcceptedLicense?.Invoke(this, e);
            Button quit = new Button();
            quit.Text = "Quit";
            quit.Click += (sender, e) => QuitNow?.Invoke(this, e);
            buttons.Controls.Add(accept);
            buttons.Controls.Add(quit);
            layout.Controls.Add(buttons);
            Controls.Add(layout);
        }

        private static void AddText(Control layout, String text, Font font)
        {
            Label label = new Label();
            label.Text = text;
            label.Font = font;
            label.AutoSize = true;
            // A maximum width of 480 with height 0 makes an auto-sized label wrap long text onto
            // more lines, so it stays inside the 520-pixel client area (480 plus 12 padding on
            // each side).
            label.MaximumSize = new Size(480, 0);
            label.Margin = new Padding(0, 0, 0, 12);
            layout.Controls.Add(label);
        }
    }
}
