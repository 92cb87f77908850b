/*
 * Contract for the program settings, grouping drilling, routing, sawing, export and display
 * options, with Load and Save and two methods that edit the file-name and hole-replacement rules.
 * Every property is a plain get/set pair, so any range or consistency check belongs to the
 * implementation.
 */
using ProGen.CIL.Common;
using System.Collections.Generic;

namespace ProGen.CIL.Contracts
{
    public interface IParameter
    {
        /// <summary>
        /// Drilling group: hinge diameter bounds, rounding counts for XY and Z, and switches for
        /// back, through and ignored holes.
        /// </summary>
        double MinHingeDiam { get; set; }

        double MaxHingeDiam { get; set; }

        double ThroughHoleOut { get; set; }

        int HoleXYRound { get; set; }

        int HoleZRound { get; set; }

        bool BackHolesDrilling { get; set; }

        bool ThroughHolesOnFace { get; set; }

        bool ThroughHolesReplace { get; set; }

        bool IgnoreDrilling { get; set; }

        List<string> HoleReplacment { get; set; }

        DrillList DrillList { get; set; }


        /// <summary>
        /// Routing group: router list and current bit, edge offset, auto route, segment rounding
        /// count and routing depth.
        /// </summary>
        RouterList RouterList { get; set; }

        RouterBit RouterBit { get; set; }

        bool EdgeOffset { get; set; }

        bool AutoRoute { get; set; }

        int SegmentXYRound { get; set; }

        double RoutingDepth { get; set; }


        /// <summary>
        /// Saw group: blade list, macro path, selected index and blade, and groove type as an int.
        /// </summary>
        SawBladeList SawBladeList { get; set; }

        string SawMacroPath { get; set; }

        int SawBladeIndex { get; set; }

        SawBlade SawBlade { get; set; }

        int GrooveType { get; set; }

        /// <summary>
        /// Export group from here on: last folder, file name rules, logging, transliteration,
        /// active machine numbers and per-format switches.
        /// </summary>
        string LastFolderName { get; set; }

        bool ExportToFolder { get; set; }

        string FileNameRules { get; set; }

        bool ExportCncLogging { get; set; }

        bool Translit { get; set; }

        List<int> ActiveCnc { get; set; }

        int TurnOverMode { get; set; }

        bool AutoRotatePanel { get; set; }

        bool AutoFlipPanel { get; set; }

        bool GrooveOnTopEdge { get; set; }

        bool GrooveOnBottomEdge { get; set; }

        bool DrillOnTopEdge { get; set; }

        double InnerCornerRounding { get; set; }

        string[] WoodWopPars { get; set; }

        bool WoodWopMirrorFlipYExport { get; set; }

        bool WoodWopMirrorFlipXExport { get; set; }

        bool FelderGroove { get; set; }

        bool KdtGroove { get; set; }

        bool GuardantReport { get; set; }

        double BeaverLinearStep { get; set; }

        string XilogHeader { get; set; }

        bool NegativeDrillingValue { get; set; }

        /// <summary>
        /// Display group: edge visibility flags, edge thickness rate and the edge list.
        /// </summary>
        bool ViewEdges { get; set; }

        double EdgeThickRate { get; set; }

        bool ShowEdges { get; set; }

        bool CangaComp { get; set; }

        EdgeListBase EdgeList { get; set; }

        void Load();

        void Save();

        void EditFileNameRules();

        void HoleReplacementRules();
    }
}
