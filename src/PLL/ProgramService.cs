using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ProGen.CIL.Contracts;
using ProGen.CIL.Models;

namespace ProGen.PLL
{
    /// <summary>
    /// The program's services, as the view models reach them.
    /// </summary>
    public static class GC
    {
        public static ProgramService ProgramService() => new ProgramService(ServiceLocator.INotifier);
    }

    /// <summary>
    /// Opens technology files and hands the open panels to the CNC export.
    /// </summary>
    public class ProgramService
    {
        private readonly INotifier _notifier;

        public ProgramService(INotifier notifier)
        {
            _notifier = notifier;
        }

        /// <summary>
        /// Replaces the open project with the panels of the file; without a name the user picks
        /// one. A file that cannot be read is reported and leaves the open project as it was.
        /// </summary>
        public void OpenFile(IMain main, string fileName)
        {
            fileName ??= AskFileName(main.Par.LastFolderName);
            if (fileName == null) return;

            var dets = new ObservableCollection<IDetailSource>();
            var nodes = new List<XElement>();
            try
            {
                foreach (var node in XElement.Load(fileName).Elements("Panel"))
                {
                    var det = (IDetailSource)Bootstrapper.GetInstance(typeof(IDetailSource));
                    det.Code = node.Attribute("Code")?.Value;
                    det.Name = node.Attribute("Name")?.Value;
                    det.Type = Enum.Parse<DetType>(node.Attribute("Type")?.Value ?? nameof(DetType.Simple));
                    det.MatDescr = node.Attribute("Mat")?.Value;
                    det.ProgName = node.Attribute("ProgName")?.Value;
                    det.ModelPath = fileName;
                    det.Spec = (ISpecification)Bootstrapper.GetInstance(typeof(ISpecification));
                    det.Spec.ReadData(det, node);
                    det.Spec.ResetHoles();
                    dets.Add(det);
                    nodes.Add(node);
                }
            }
            catch (Exception e)
            {
                _notifier.Error("Открытие файла", "Файл {0} не прочитан: {1}", fileName, e.Message);
                return;
            }

            main.Dets = dets;
            main.Model = Path.GetFileNameWithoutExtension(fileName);
            main.ModelFile = new FileInfo(fileName);
            main.RecentFiles = new ObservableCollection<string>(new[] { main.ModelFile.FullName }
                .Concat((main.RecentFiles ?? new ObservableCollection<string>()).Where(f => f != main.ModelFile.FullName)));
            main.Par.LastFolderName = main.ModelFile.DirectoryName;

            // Route steps are computed on the selected panel, so each panel is selected in turn.
            for (var i = 0; i < dets.Count; i++)
            {
                if (dets[i].HasError) continue;
                main.SelectedDet = dets[i];
                if (main.Par.AutoRoute)
                    dets[i].AutoRoute();
                foreach (var route in nodes[i].Elements("Route"))
                    dets[i].Add(route, dets[i].Type);
            }
            main.SelectedDet = dets.FirstOrDefault();
        }

        /// <summary>
        /// Hands the open panels to the export pipeline. Its bodies are hidden and refuse to run
        /// here, which the user is told; no file is written.
        /// </summary>
        public void Export(IMain main, string exportPar)
        {
            try
            {
                new DetSet(main.Dets.ToList());
            }
            catch (Exception e)
            {
                _notifier.Error("Экспорт ЧПУ", (e.InnerException ?? e).Message);
            }
        }

        private static string AskFileName(string folder)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "XML|*.xml", InitialDirectory = folder };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }
    }
}
