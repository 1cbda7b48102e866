/*
 * Dialog contract that returns which of two buttons was chosen; Button2 is the zero value, so an
 * unset result reads as Button2.
 */
using System;
using System.Threading.Tasks;

namespace cyriLia.Certificati
{
  [Flags]
  public enum MessagingResult
  {
    Button2 = 0,
    Button1 = 1
  }

  public interface IDialogService : IDeviceService
  {
    Task<MessagingResult> Ask(string title, string message, string button1Text, string button2Text);
    Task<MessagingResult> Inform(string title, string message, string buttonText);
  }
}
