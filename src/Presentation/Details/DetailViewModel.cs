/*
 * Wraps one detail for the editor. It holds the detail's data and CNC machine, owns a
 * RouteStepListBase built in the constructor, and passes route, drilling and animation requests on
 * to it. The main application object sits in a static field, so all instances share one value. The
 * constructor sets that value, and Loaded replaces it with the list's Main. A new route node goes
 * into the active step's group if there is one, otherwise into the list.
 */
namespace ProGen.Presentation.Details
{
    using System;
    using System.Xml.Linq;
    using System.Collections.Specialized;
    using DevExpress.Mvvm;
    using DevExpress.Mvvm.DataAnnotations;
    using DevExpress.Mvvm.POCO;
    using CIL.Contracts;
    using PLL;
    using PLL.Tools;
    using System.Windows.Input;
    using System.ComponentModel;
    using CIL.Geometry;
    using UIL.Services;
    using System.Diagnostics;

    public class DetailViewModel : IDetailSource, ISupportParentViewModel
    {
        /// <summary>
        /// Static, so each constructor call and each Loaded call overwrites it for every instance;
        /// Add reads the selected detail from it.
        /// </summary>
        private static IMain _main;
        private object _parentViewModel;

        public DetailViewModel(ICnc cnc, IMain main)
        {
            Initialize(main, cnc);
        }

        [Browsable(false)]
        public IRouteAnimation RouteAnimationService => this.GetService<IRouteAnimation>();

        [Browsable(false)]
        public string Code { get; set; }

        [Browsable(false)]
        public string Name { get; set; }

        [Browsable(false)]
        public DetType Type { get; set; }

        [Browsable(false)]
        public virtual ISpecification Spec { get; set; }

        [Browsable(false)]
        public virtual bool IsSelected { get; set; }

        [Browsable(false)]
        public string MatDescr { get; set; }

        [Browsable(false)]
        public bool HasError { get; set; }

        [Browsable(false)]
        public virtual RouteStep ActiveStep { get; set; }

        [Browsable(false)]
        public virtual bool ActiveEditor { get; set; }

        [Browsable(false)]
        public virtual ICnc Cnc { get; set; }

        [Browsable(false)]
        public string ModelPath { get; set; }

        [Browsable(false)]
        public string ProgName { get; set; }

        [Browsable(false)]
        public object ParentViewModel
        {
            get => this._parentViewModel;
            set => this._parentViewModel = value;
        }

        /// <summary>
        /// This is the only property not hidden from property grids, and it carries a display name,
        /// category and description.
        /// </summary>
        [DisplayName("Этапы обработки"), Category("Фрезерование"), Description("Описание каждого этапа фрезерования")]
        public virtual RouteStepListBase RouteStepList { get; set; }

        [Browsable(false)]
        public void Loaded()
        {
            _main = RouteStepList.Main;
            // In work mode no subscription is made; otherwise each call adds one more handler, and
            // that handler is empty.
            if (_main.WorkMode)
            {
                return;
            }

            RouteStepList.CollectionChanged += this.RouteStepList_CollectionChanged;
        }

        [Browsable(false)]
        public void Animate()
        {
            RouteStepList.Animate();
        }

        [Browsable(false)]
        public string HoleDrillingReport()
        {
            return RouteStepList.HDS.GetReport();
        }

        [Browsable(false)]
        public int[] HoleDrillingArray()
        {
            return RouteStepList.HDS.GetArray();
        }

        /// <summary>
        /// Command(false) stops DevExpress from generating a command for this method.
        /// </summary>
        [Command(false)]
        [Browsable(false)]
        public void RefreshStepList()
        {
            // The refresh runs only for a selected detail without errors; otherwise the call
            // returns without doing anything.
            if (HasError)
            {
                return;
            }

            if (!IsSelected)
            {
                return;
            }

            RouteStepList.RefreshStepList();
        }

        [Browsable(false)]
        public void MouseDown(MouseButtonEventArgs args)
        {
            Debug.WriteLine("{0}", this.GetType().FullName);
        }

        [Browsable(false)]
        public void MouseWheel()
        {
        }

        [Browsable(false)]
        public void Delete()
        {
            // An active step must be set before calling, since it is used without a null check.
            ActiveStep.Delete();
        }

        [Browsable(false)]
        public void Add(XElement node, DetType type)
        {
            GroupRouteStepVM groupParamsVM;
            // Every flag bit of type must be set in the selected detail's type, not in this
            // instance's Type. With type 0b0101 and a selected type of 0b0111, the AND gives
            // 0b0101 and the node is added. With a selected type of 0b0100 it gives 0b0100, and
            // nothing happens.
            if ((type & _main.SelectedDet.Type) == type)
            {
                if (ActiveStep == null)
                {
                    groupParamsVM = null;
                }
                else
                {
                    groupParamsVM = ActiveStep.GroupParamsVM;
                }

                // With no active step, or an active step without a group, the node goes into the
                // top-level list.
                if (groupParamsVM == null)
                {
                    RouteStepList.Add(node, type);
                    return;
                }

                groupParamsVM.Add(node, type);
            }
        }

        [Browsable(false)]
        public void UpdateRoute()
        {
            RouteStepList.UpdateRoute();
        }

        [Browsable(false)]
        public void ClearRoute(bool showMessage = true)
        {
            RouteStepList.ClearRoute(showMessage);
        }

        [Browsable(false)]
        public void AutoRoute()
        {
            RouteStepList.AutoRoute();
        }

        protected void OnActiveStepChanged()
        {
            // Keeps the list's active step in step with this one; DevExpress POCO generation calls
            // this hook after the virtual ActiveStep property changes.
            RouteStepList.ActiveStep = ActiveStep;
        }

        private void RouteStepList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        private void Initialize(IMain main, ICnc cnc)
        {
            // The static field is set first, so it is already in place when RouteStepListBase is
            // built with main and this instance.
            _main = main;
            Cnc = cnc;
            RouteStepList = new RouteStepListBase(main, this);
        }
    }
}
