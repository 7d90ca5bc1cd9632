/*
 * Builds MainForm with the default branding, shows it, and checks that the title and the four
 * texts appear on visible controls and that each button raises only its own event.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SSDFirmwareUpdate.Tests
{
    public class WindowTests
    {
        /// <summary>
        /// Walks the control tree depth-first, giving each child before its descendants, because
        /// the labels and buttons sit inside nested FlowLayoutPanels rather than directly on the
        /// form.
        /// </summary>
        private static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        [Fact]
        public void TheWindowShowsTheBrandingAndRaisesAcceptAndQuit()
        {
            IPersonalization branding = new DefaultPersonalization();
            using (MainForm form = new MainForm(branding))
            {
                int accepted = 0, quit = 0;
                form.AcceptedLicense += (sender, e) => accepted++;
                form.QuitNow += (sender, e) => quit++;
                // Visible reads true only when the control's parents up to the form are shown, so
                // the form must be shown before the checks below.
                form.Show();

                Assert.Equal(branding.GetMainTitle(), form.Text);
                foreach (string text in new[] { branding.GetBanner(), branding.GetMainText(), branding.GetTCGLockedText(), branding.GetSLATitle() })
                {
                    Assert.Contains(All(form), c => c.Text == text && c.Visible);
                }
                ((Button)All(form).Single(c => c.Text == "Accept")).PerformClick();
                // PerformClick raises Click without a mouse; the counts show that Accept raised
                // AcceptedLicense once and left QuitNow alone.
                Assert.Equal(new[] { 1, 0 }, new[] { accepted, quit });
                ((Button)All(form).Single(c => c.Text == "Quit")).PerformClick();
                Assert.Equal(new[] { 1, 1 }, new[] { accepted, quit });
            }
        }
    }
}
