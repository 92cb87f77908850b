/*
 * Contract for messages to the user: info, warning, error, and a question returning MessageResult.
 */
using DevExpress.Mvvm;

public interface INotifier
{
    void Info(string message, params object[] data);
    void Warning(string caption, string message, params object[] data);
    void Error(string caption, string message, params object[] data);
    MessageResult Question(string caption, string message, params object[] data);
}
