/*
 * Contract for one detail in the loaded model: identity, kind, error and selection flags, material
 * text, specification, machine settings and output program name. It also exposes the active route
 * step and the operations that add, delete, route, clear, animate and report on the detail.
 */
using ProGen.CIL.Geometry;
using System.Xml.Linq;

namespace ProGen.CIL.Contracts
{
    public interface IDetailSource
    {
        string Code { get; set; }

        string Name { get; set; }

        DetType Type { get; set; }

        bool HasError { get; set; }

        bool IsSelected { get; set; }

        string MatDescr { get; set; }


        RouteStep ActiveStep { get; set; }

        bool ActiveEditor { get; set; }

        ISpecification Spec { get; set; }

        ICnc Cnc { get; set; }

        string ModelPath { get; set; }

        string ProgName { get; set; }

        void Delete();

        void Add(XElement element, DetType type);

        void AutoRoute();

        /// <summary>
        /// Callers that omit showMessage pass false.
        /// </summary>
        void ClearRoute(bool showMessage = false);

        void Loaded();

        void Animate();

        string HoleDrillingReport();

        /// <summary>
        /// Gives the drilling data as an int array, while HoleDrillingReport gives it as a string.
        /// </summary>
        int[] HoleDrillingArray();

        void RefreshStepList();
    }
}
