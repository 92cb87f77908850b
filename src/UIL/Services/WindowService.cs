/*
 * Static helpers that open dialogs and documents through DevExpress services resolved once from
 * ServiceContainer.Default in the static constructor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Xpf;

namespace ProGen.UIL.Services
{
    public class WindowService
    {
        private static readonly IDialogService? _dialogService;
        private static readonly IDocumentManagerService? _documentService;
        private static int _lastId;

        static WindowService()
        {
            _dialogService = ServiceContainer.Default.GetService<IDialogService>();
            _documentService = ServiceContainer.Default.GetService<IDocumentManagerService>();
        }

        /// <summary>
        /// Returns the standard button that closed the dialog; by default the dialog offers OK and
        /// Cancel.
        /// </summary>
        public static MessageBoxResult
            ShowDialog(string view, object viewModel, string title,
                MessageBoxButton dialogButtons = MessageBoxButton.OKCancel)
        {
            return _dialogService.ShowDialog(dialogButtons, title, view, viewModel);
        }

        /// <summary>
        /// Returns the UICommand the user picked from the given commands.
        /// </summary>
        public static UICommand ShowDialog(string view, object viewModel, string title, List<UICommand> commands)
        {
            return _dialogService.ShowDialog(commands, title, view, viewModel);
        }

        public static IDocument ShowDocument(string view, object viewModel, string title)
        {
            // A document already open for the same view model is reused and only shown again,
            // keeping its title and Id.
            var doc = _documentService.FindDocument(viewModel);
            if (doc == null)
            {
                doc = _documentService.CreateDocument(view, viewModel);
                doc.Title = title;
                // Closing destroys the document, so a later call for the same view model creates a
                // new one.
                doc.DestroyOnClose = true;
                // Id comes from a counter kept here: the document count repeats once one is closed.
                doc.Id = ++_lastId;
            }

            doc.Show();
            return doc;
        }
    }
}
