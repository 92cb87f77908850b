/*
 * Main window view model that holds a list of detail panels and the selected one, and turns
 * window, keyboard and mouse events into changes of selection, zoom and panel visibility. Virtual
 * properties and the OnSelectedDetChanged and OnSelectedCncChanged methods follow the DevExpress
 * POCO convention, where setting the property runs the matching method. _index is kept in step
 * with SelectedDet by OnSelectedDetChanged, and NextPanel, PrevPanel and the Delete key move
 * through Dets by that position. Opening and exporting go to the program service, and settings are
 * saved through Par.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;
using ProGen.CIL.Contracts;
using ProGen.UIL.Services;

namespace ProGen.PLL;

public class MainVM : IMain
{
    #region Fields
    /// <summary>
    /// Position of SelectedDet in Dets, or -1 when nothing is selected, since it comes from
    /// IndexOf.
    /// </summary>
    int _index;
    #endregion

    #region Properties
    public FileInfo ModelFile { get; set; }
    public IParameter Par { get; set; }
    public bool WorkMode { get; set; }

    public virtual string Model { get; set; }
    public virtual string ThemeName { get; set; }
    public virtual ObservableCollection<IDetailSource> Dets { get; set; }
    public virtual ObservableCollection<IDetailSource> SelectedDets { get; set; }
    public virtual int DetCount { get; set; }
    public virtual IDetailSource SelectedDet { get; set; }
    public virtual IList SelectedCnc { get; set; }
    public virtual int CncCount { get; set; }
    public virtual ObservableCollection<string> RecentFiles { get; set; }
    public virtual double WinLen { get; set; }
    public virtual double WinWid { get; set; }
    public virtual double Scale { get; set; }
    public virtual bool ShowNavPanel { get; set; }
    public virtual int NavIndex { get; set; }
    public virtual bool IsVisible { get; set; }
    public virtual bool ShowProps { get; set; }
    public virtual bool ShowTools { get; set; }
    #endregion

    #region Constructor
    public MainVM(IParameter par)
    {
        Par = par;
        ShowNavPanel = true;
        Dets = new ObservableCollection<IDetailSource>();
        SelectedDets = new ObservableCollection<IDetailSource>();
        Scale = 1;
    }
    #endregion

    #region Command Handlers
    [Command(false)]
    public void OnWindowLoaded()
    {
    }
    /// <summary>
    /// The viewport size is read first, then the panel list and scale are reset, Par is loaded, and
    /// the active CNC list is copied as objects into SelectedCnc.
    /// </summary>
    public void Loaded(ScrollViewer scrollViewer)
    {
        WinLen = scrollViewer.ActualWidth;
        WinWid = scrollViewer.ActualHeight;
        Dets = [];
        // DetCount is zero here because Dets was just replaced by an empty collection.
        DetCount = Dets.Count;
        Scale = 1;
        Par.Load();
        SelectedCnc = Par.ActiveCnc.Cast<object>().ToList();
    }
    public void Open(string fileName = null)
    {
        GC.ProgramService().OpenFile(this, fileName);
    }
    public void SizeChanged(SizeChangedEventArgs args)
    {
        WinLen = args.NewSize.Width;
        WinWid = args.NewSize.Height;
        // WinLen and WinWid are updated before the selected panel is loaded again.
        SelectedDet?.Loaded();
    }
    [Command(false)]
    public void Export(string exportPar)
    {
        GC.ProgramService().Export(this, exportPar);
    }
    [Command(false)]
    public void TableViewClick()
    {
        // The current selection is kept so it can be set again after all table documents are
        // closed and a new one is opened with this view model.
        var current = SelectedDet;
        var mService = this.GetService<IDocumentManagerService>(DockLayoutViewNames.TableBook);
        mService.Documents.ForEach(t => t.Close(true));
        var doc = mService.CreateDocument(DockLayoutViewNames.DetsTable, this);
        doc.DestroyOnClose = true;
        doc.Show();
        // The saved selection is assigned through the dispatcher, so it is set after the work
        // already queued there.
        this.GetService<IDispatcherService>(DockLayoutViewNames.DispatchViewModel).BeginInvoke(() => SelectedDet = current);
    }
    public bool CanPrint()
    {
        return SelectedDets.Any();
    }
    public void ErrorReport()
    {
    }

    [Command(false)]
    public void KeyDown(KeyEventArgs args)
    {
        // Handled keys break out of the switch to mark the event handled. End and unlisted keys
        // return early and leave it unhandled.
        switch (args.Key)
        {
            case Key.Space:
            case Key.Next:
                NextPanel();
                break;
            case Key.Prior:
                PrevPanel();
                break;
            case Key.Home:
                if (SelectedDet != null)
                    WindowService.ShowDocument(GroovesTableViewNames.Main, SelectedDet.Spec.Holes, GroovesTableViewNames.Title);
                break;
            case Key.O:
                Open();
                break;
            case Key.Delete:
                // Deleting needs a selected panel, NavIndex at zero or below, and WorkMode off.
                if (SelectedDet != null && NavIndex <= 0 && !WorkMode)
                {
                    var temp = _index;
                    Dets.Remove(SelectedDet);
                    // Keeps the same position so the next panel takes the removed one's place. If
                    // the last panel was removed, it steps back: with 5 panels and _index 4, the
                    // count becomes 4 and _index becomes 3. With no panel left nothing is selected.
                    _index = temp < Dets.Count - 1 ? temp : Dets.Count - 1;
                    if (Dets.Any())
                        SelectedDet = Dets[_index];
                    else
                        SelectedDet = null;
                }
                break;
            case Key.End:
                return;
            case Key.Add:
                // Add multiplies and Subtract divides by the same 1.1, so one press of each
                // restores the scale.
                if (SelectedDet != null)
                    Scale *= 1.1;
                break;
            case Key.Subtract:
                if (SelectedDet != null)
                    Scale /= 1.1;
                break;
            case Key.X:
                // Only Control alone counts. Ctrl+Shift+X does nothing.
                if (Keyboard.Modifiers == ModifierKeys.Control)
                    Exit();
                break;
            default:
                return;
        }
        args.Handled = true;
    }
    [Command(false)]
    public void Exit()
    {
        // Settings are saved before the application shuts down.
        Par.Save();
        Application.Current.Shutdown();
    }
    [Command(false)]
    public void Rotate(int dir)
    {
        // Assumes a selected panel. The route is cleared and the panel reloaded around the
        // rotation while IsVisible is false.
        IsVisible = false;
        SelectedDet.ClearRoute(false);
        SelectedDet.Spec.Rotate((RotationDir)dir);
        SelectedDet.Loaded();
        IsVisible = true;
    }
    public void MouseWheel(MouseWheelEventArgs args)
    {
        if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
            return;

        // The limit is checked before stepping, so the scale can pass it once. At 9.9 a wheel-up
        // gives 10.1 and the next sets 10. At 0.6 a wheel-down gives 0.4 and the next sets 0.5.
        if (args.Delta >= 0)
        {
            if (Scale < 10)
                Scale += 0.2;
            else
                Scale = 10;
        }
        else
        {
            if (Scale > 0.5)
                Scale -= 0.2;
            else
                Scale = 0.5;
        }
    }
    #endregion

    #region Other
    /// <summary>
    /// The old panel is unmarked, and the new one is loaded and marked while IsVisible is false.
    /// _index is recomputed last, so a null selection gives -1.
    /// </summary>
    protected void OnSelectedDetChanged(IDetailSource oldValue)
    {
        if (oldValue != null)
            oldValue.IsSelected = false;
        IsVisible = false;
        if (SelectedDet != null)
        {
            SelectedDet.Loaded();
            SelectedDet.IsSelected = true;
        }
        IsVisible = true;
        _index = Dets.IndexOf(SelectedDet);
    }
    protected void OnSelectedCncChanged()
    {
        // A null selection gives a count of 0 and a null ActiveCnc. The cast needs every item to
        // be an int.
        CncCount = SelectedCnc?.Count ?? 0;
        Par.ActiveCnc = SelectedCnc?.Cast<int>().ToList();
        Par.Save();
    }
    #endregion
    void NextPanel()
    {
        // Stops at the last panel. The groove selection of the panel being left is cleared before
        // moving.
        if (!Dets.Any() || _index >= Dets.Count - 1) return;
        // With no panel selected (_index -1) the first one is taken.
        if (SelectedDet != null)
        {
            SelectedDet.Spec.GrooveList.ForEach(t => t.Selected = false);
            SelectedDet.Spec.GrooveSelection = new List<object>();
        }
        IsVisible = false;
        SelectedDet = Dets[++_index];
        IsVisible = true;
    }

    void PrevPanel()
    {
        // An _index above zero comes from a selected panel, so SelectedDet is used without a null
        // check.
        if (!Dets.Any() || _index <= 0) return;
        SelectedDet.Spec.GrooveList.ForEach(t => t.Selected = false);
        SelectedDet.Spec.GrooveSelection = new List<object>();
        IsVisible = false;
        SelectedDet = Dets[--_index];
        IsVisible = true;
    }
}
