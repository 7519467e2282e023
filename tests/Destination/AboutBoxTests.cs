/*
 * Opens the recovery program's about box on a shown owner form and uses a timer to read it and
 * close it. On the first tick the timer records the version label and license id and asks for
 * details. It then records the program's executable row from the module list and closes that list,
 * and afterwards closes the about box so ShowAboutBox returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZalriLio.Shared.Controls.UI;

namespace Tests.Destination
{
    [Collection("Forms")]
    public class AboutBoxTests
    {
        static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// The about box of an unlicensed product shows its version; "Show details" on the version
        /// label lists the program's own assemblies.
        /// </summary>
        [Fact]
        public void AboutBoxShowsVersionAndItsDetailsListTheLoadedAssemblies()
        {
            List<string> seen = new List<string>();
            Timer timer = new Timer();
            timer.Interval = 200;
            bool detailsAsked = false;
            // Ticks arrive through the about box's modal message loop while ShowAboutBox blocks.
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray())
                {
                    SharedProductIDControl about = f as SharedProductIDControl;
                    // detailsAsked makes sure the details menu item is clicked only once.
                    if (about != null && !detailsAsked)
                    {
                        detailsAsked = true;
                        seen.Add(Get<Label>(about, "m_VersionLabel").Text + " / " + about.LicenseId);
                        // The version label's context menu item, as a right click offers it.
                        about.BeginInvoke(new MethodInvoker(Get<Label>(about, "m_VersionLabel").ContextMenu.MenuItems[0].PerformClick));
                    }
                    else if (f is LoadedModulesForm)
                    {
                        DataGridView grid = Get<DataGridView>(f, "gridView1");
                        // Cell 0 and cell 4 of each row are joined, keeping only the program's
                        // executable.
                        seen.Add(string.Join(",", grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + " " + r.Cells[4].Value)
                            .Where(s => s.StartsWith("ZalriLio.ObjectLevelRecovery.exe"))));
                        f.Close();
                    }
                    else if (about != null && seen.Count == 2)
                    {
                        f.Close();
                    }
                }
            };
            timer.Start();
            using (Form owner = new Form())
            {
                owner.Show();
                AboutBoxLauncher.ShowAboutBox(owner, typeof(AboutBoxLauncher).Assembly, false, null, "", ZalriLio.ObjectLevelRecovery.Properties.Resources.ZalriLioLogoDull, null, null);
            }
            timer.Dispose();

            // ToString(4) prints all four version parts, matching the label's text.
            Version version = typeof(AboutBoxLauncher).Assembly.GetName().Version;
            Assert.Equal(new[] { "ZalriLio SQL Object Level Recovery " + version.ToString(4) + " / Unlicensed trial", "ZalriLio.ObjectLevelRecovery.exe False" }, seen);
        }
    }
}
