/*
 * Drives the recovery program's main window through startup inside the test process, answers the
 * modal dialogs it raises, then reads the window's private controls by reflection. Start shows the
 * form and pumps its messages on the test thread for three seconds. Meanwhile a background thread
 * closes each new modal dialog with a scripted result and records the dialogs in the order it saw
 * them. Each test sets Launcher's startup arguments first, since the steps the window shows depend
 * on them. Each test also restores a neutral state in a finally block, because the tests share the
 * "Forms" collection and run one after another.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests.UI
{
    /// <summary>
    /// Starting the recovery program through Launcher and RecoveryForm under Xvfb: which steps the
    /// main window shows for each product kind, the trial gate, and the startup arguments being
    /// used once. Dialogs the window opens are answered by a watcher thread.
    /// </summary>
    [Collection("Forms")]
    public class StartupTests
    {
        /// <summary>
        /// Reads a private instance field by reflection so a test can inspect controls the form
        /// does not expose; a misspelt name makes GetField return null and the call then fails with
        /// a NullReferenceException.
        /// </summary>
        static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Shows the main window and pumps its messages for a while; each dialog it opens is
        /// recorded and then closed with the next of the given results (the last one for the rest).
        /// </summary>
        static List<Form> Start(RecoveryForm form, params DialogResult[] answers)
        {
            // Only the watcher thread adds to this list, and the caller reads it after Join, so
            // the list is complete when returned.
            List<Form> dialogs = new List<Form>();
            bool stop = false;
            // Polls every 50 ms because the dialogs open inside the form's own startup code, with
            // their modal loops running on the test thread.
            Thread watcher = new Thread(delegate()
            {
                while (!stop)
                {
                    Form[] open;
                    // Copies OpenForms first; the collection can change while dialogs open or
                    // close, and the copy then throws, so the loop simply tries again.
                    try { open = new List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms)).ToArray(); }
                    catch (InvalidOperationException) { continue; }
                    foreach (Form f in open)
                    {
                        // Only a modal dialog that already has a window handle can be answered
                        // through BeginInvoke; the Contains check keeps a dialog that is still
                        // closing from being counted and answered twice.
                        if (f != form && f.Modal && f.IsHandleCreated && !dialogs.Contains(f))
                        {
                            // Picks the answer by dialog order and reuses the last one: with OK,
                            // Cancel the first dialog gets OK and the second and any later ones
                            // get Cancel; callers pass at least one result.
                            DialogResult answer = answers[Math.Min(dialogs.Count, answers.Length - 1)];
                            dialogs.Add(f);
                            // Setting DialogResult on a modal form ends its ShowDialog;
                            // BeginInvoke makes the change on the thread that owns the dialog.
                            f.BeginInvoke(new MethodInvoker(delegate { f.DialogResult = answer; }));
                        }
                    }
                    Thread.Sleep(50);
                }
            });
            watcher.IsBackground = true;
            watcher.Start();
            form.Show();
            // Three seconds of pumping gives startup time to open and close its dialogs; a dialog
            // that appears later is not recorded.
            DateTime end = DateTime.Now.AddSeconds(3);
            while (DateTime.Now < end)
            {
                // DoEvents processes the form's messages; while a dialog is modal, that dialog's
                // own loop runs inside this call.
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // The flag ends the watcher's loop and Join waits for it, so no dialog is added after
            // the list is returned.
            stop = true;
            watcher.Join();
            return dialogs;
        }

        [Fact]
        public void NativeProductShowsTheTrialFirstThenTwoRenumberedSteps()
        {
            // With no arguments the window hides the server panel and numbers the source and
            // object steps 1 and 2.
            Launcher.SetStartupArgs(new string[0]);
            // A serial number written by hand in the registry is no licence.
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\ZalriLio\ObjectLevelRecovery"))
                key.SetValue("SerialNumber", "ABCDE-12345-FGHIJ");
            try
            {
                using (RecoveryForm form = new RecoveryForm())
                {
                    // One OK answer is enough because the trial dialog is the only dialog expected
                    // here.
                    List<Form> dialogs = Start(form, DialogResult.OK);
                    // No licence exists here, so the trial dialog comes before anything else.
                    TrialForm trial = Assert.IsType<TrialForm>(Assert.Single(dialogs));
                    Assert.Same(form, trial.Owner);
                    Assert.Equal(ZalriLio.ObjectLevelRecovery.Properties.Resources.OlrNativeProductSlogan, trial.Slogan);
                    Assert.False(Field<Panel>(form, "m_panelServer").Visible);
                    // Step labels start with their number, so the first character shows the
                    // renumbering after the server step is hidden.
                    Assert.Equal("1", Field<Label>(form, "m_labelSource").Text.Substring(0, 1));
                    Assert.Equal("2", Field<Label>(form, "m_labelSelectObject").Text.Substring(0, 1));
                    Assert.True(Field<Label>(form, "m_labelSource").Enabled);
                }
            }
            finally
            {
                // Passing false means no exception if the key is already gone, so the registry is
                // left as before in every case.
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\ZalriLio\ObjectLevelRecovery", false);
            }
        }

        [Fact]
        public void RestrictedProductShowsTheTrialThenTheDestinationAndUsesTheArgumentsOnce()
        {
            // With "SRV" as the first argument the trial shows the other slogan and the window
            // asks for a destination.
            Launcher.SetStartupArgs(new[] { "SRV", "two", "three" });
            try
            {
                using (RecoveryForm form = new RecoveryForm())
                {
                    // The trial gets OK and the instance selection gets Cancel, so no destination
                    // is chosen.
                    List<Form> dialogs = Start(form, DialogResult.OK, DialogResult.Cancel);
                    Assert.Equal(2, dialogs.Count);
                    Assert.Equal(ZalriLio.ObjectLevelRecovery.Properties.Resources.OlrSqbProductSlogan, Assert.IsType<TrialForm>(dialogs[0]).Slogan);
                    Assert.IsType<SQLInstanceSelectionForm>(dialogs[1]);
                    // Both values are null after startup, so the arguments are not applied a
                    // second time.
                    Assert.Null(Launcher.InstanceName);
                    Assert.Null(Launcher.StartupArgTwo);
                    // The restricted window removes its menu strip from its controls.
                    Assert.False(form.Controls.Contains(Field<MenuStrip>(form, "m_menu")));
                    Assert.True(Field<Panel>(form, "m_panelServer").Visible);
                    // The backup step waits for a destination.
                    Assert.False(Field<Label>(form, "m_labelSource").Enabled);
                }
            }
            finally
            {
                // Clears the arguments so the next test starts with none, even after a failed
                // assertion.
                Launcher.SetStartupArgs(new string[0]);
            }
        }

        [Fact]
        public void EnteringASerialNumberLeavesTheProductUnlicensed()
        {
            Launcher.SetStartupArgs(new string[0]);
            List<Form> dialogs = new List<Form>();
            // A WinForms timer ticks on the test thread inside the serial number dialog's modal
            // loop, so this test needs no second thread.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                // Copies OpenForms before looping, because closing a dialog changes the
                // collection.
                foreach (Form f in System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Cast<Form>(Application.OpenForms)))
                {
                    if (f.Modal && !dialogs.Contains(f))
                    {
                        dialogs.Add(f);
                        SerialNumberForm serial = f as SerialNumberForm;
                        if (serial != null)
                            serial.SerialNumber = "ABCDE-12345-FGHIJ";
                        // Setting DialogResult closes the dialog; any modal dialog that follows is
                        // also recorded and closed with OK.
                        f.DialogResult = DialogResult.OK;
                    }
                }
            };
            timer.Start();
            try
            {
                // The false result means the serial was not accepted, and Version.Exists confirms
                // that no licence was stored.
                Assert.False(MenuCommands.EnterSerialNumber(null));
                Assert.False(Launcher.Version.Exists());
                Assert.IsType<SerialNumberForm>(dialogs[0]);
            }
            finally
            {
                // Disposing the timer stops its ticks, so it cannot close the dialogs of later
                // tests.
                timer.Dispose();
            }
        }
    }
}
