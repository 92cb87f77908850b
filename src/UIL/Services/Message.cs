/*
 * Implements INotifier over DevExpress services taken from ServiceContainer.Default when an
 * instance is created. Warnings become notifications and errors become message boxes, both queued
 * through the dispatcher service so callers do not wait. Questions block on a Yes/No/Cancel box,
 * and the answer is mapped to MessageResult. Text goes through string.Format only when arguments
 * are given, so text containing braces but no arguments is shown unchanged.
 */
using System;
using System.Windows;
using DevExpress.Mvvm;

namespace ProGen.UIL.Services
{
    public class Message : INotifier
    {
        #region ctor

        private readonly IDispatcherService? _dispatcherService;
        private readonly IMessageBoxService? _messageBoxService;
        private readonly INotificationService? _notificationService;

        /// <summary>
        /// The services are looked up once, and the instance keeps whatever
        /// ServiceContainer.Default returns at this moment.
        /// </summary>
        public Message()
        {
            _dispatcherService = ServiceContainer.Default.GetService<IDispatcherService>();
            _messageBoxService = ServiceContainer.Default.GetService<IMessageBoxService>();
            _notificationService = ServiceContainer.Default.GetService<INotificationService>();
        }

        #endregion

        public void Info(string message, params object[] pars)
        {
            
        }

        /// <summary>
        /// The message is formatted inside the queued action, so a bad format string fails when the
        /// dispatcher runs it, not here.
        /// </summary>
        public void Warning(string title, string message, params object[] pars)
        {
            if (pars?.Length > 0)
                _dispatcherService.BeginInvoke(() =>
                    _notificationService
                        .CreatePredefinedNotification(title, string.Format(message, pars), null, null)
                        .ShowAsync());
            else
                _dispatcherService.BeginInvoke(() =>
                    _notificationService.CreatePredefinedNotification(title, message, null, null).ShowAsync());
        }

        public void Error(string title, string message, params object[] pars)
        {
            if (pars?.Length > 0)
                _dispatcherService.BeginInvoke(() =>
                    _messageBoxService.Show(string.Format(message, pars), title, MessageBoxButton.OK,
                        MessageBoxImage.Hand));
            else
                _dispatcherService.BeginInvoke(() =>
                    _messageBoxService.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Hand));
        }

        /// <summary>
        /// Not queued: the box is shown on the calling thread and its answer is returned directly.
        /// </summary>
        public MessageResult Question(string title, string message, params object[] pars)
        {
            return pars?.Length > 0
                ? ConvertResult(_messageBoxService.Show(string.Format(message, pars), title,
                    MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
                : ConvertResult(_messageBoxService.Show(message, title, MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question));
        }

        /// <summary>
        /// OK and Yes both map to Yes; any result other than None, OK, Yes, No or Cancel throws.
        /// </summary>
        private MessageResult ConvertResult(MessageBoxResult result)
        {
            switch (result)
            {
                case MessageBoxResult.None: return MessageResult.None;
                case MessageBoxResult.OK:
                case MessageBoxResult.Yes: return MessageResult.Yes;
                case MessageBoxResult.No: return MessageResult.No;
                case MessageBoxResult.Cancel: return MessageResult.Cancel;

                default:
                    throw new ArgumentOutOfRangeException(nameof(result), result, null);
            }
        }
    }
}
