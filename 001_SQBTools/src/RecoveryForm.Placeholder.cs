/// <summary>
/// Placeholder while RecoveryForm.cs waits outside this branch's build (its other dialogs come
/// with another issue): an empty part of the partial RecoveryForm, so that Launcher.cs, which
/// RecoverObjectForm needs, compiles unchanged. It adds nothing once RecoveryForm.cs builds; delete
/// it then.
/// </summary>
internal partial class RecoveryForm : System.Windows.Forms.Form
{
}
