/*
 * Contract for the main window state: the open model and its file, the details and the selected
 * one, settings, recent files, window size and scale, a work-mode flag, and open, exit and rotate
 * commands.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;

namespace ProGen.CIL.Contracts
{
    public interface IMain
    {
        string Model { get; set; }

        FileInfo ModelFile { get; set; }

        IList SelectedCnc { get; set; }

        ObservableCollection<IDetailSource> Dets { get; set; }

        IDetailSource SelectedDet { get; set; }

        IParameter Par { get; set; }

        ObservableCollection<string> RecentFiles { get; set; }

        double WinLen { get; set; }

        double WinWid { get; set; }

        double Scale { get; set; }

        bool WorkMode { get; set; }


        /// <summary>
        /// Callers that omit fileName pass null.
        /// </summary>
        void Open(string fileName = null);

        void Exit();

        /// <summary>
        /// Takes an int, while the other Rotate members take RotationDir.
        /// </summary>
        void Rotate(int dir);
    }


}
