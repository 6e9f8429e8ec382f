namespace Renletec.Infrastructure.Interactivity.Resources
{
  /// <summary>
  /// Results of the confirmation dialogs, as the int that ShowDialog returns; Cancel, OK and Save
  /// have the values of Renletec.Common.Prism.Interactivity.DialogResult.
  /// </summary>
  public enum DialogResult
  {
    Cancel = 0,
    OK = 1,
    Save = 6,
    NoSave = 7,
  }
}
