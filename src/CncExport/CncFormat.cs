/*
 * CNC export formats, each carrying a Display name and a sort Order for lists.
 */
using System.ComponentModel.DataAnnotations;
// ReSharper disable UnusedMember.Global

namespace CncExport
{
    /// <summary>
    /// Values are implicit, counting from 0 in declaration order as the trailing comments show,
    /// with KDT at 8; inserting or reordering members changes the numbers of all later ones.
    /// </summary>
    public enum CncFormat
    {
        [Display(Name = "woodWOP", Order = 1)] Woodwop, // 0
        [Display(Name = "Xilog", Order = 2)] Xilog, // 1
        [Display(Name = "BiesseWorks", Order = 3)] Biesseworks, // 2
        [Display(Name = "Felder", Order = 4)] Felder, // 3
        [Display(Name = "HolzHer", Order = 5)] Holzher, // 4
        [Display(Name = "Beaver", Order = 6)] Beaver, // 5
        [Display(Name = "Beaver XML", Order = 6)] BeaverXml, // 6
        [Display(Name = "Filato", Order = 7)] Filato, // 7
        [Display(Name = "KDT", Order = 8)] KDT,
        [Display(Name = "KDT XML", Order = 9)] KDT2, // 9
        [Display(Name = "SCX", Order = 10)] SCX, // 10
        [Display(Name = "SCM CNC", Order = 11)] SCM, // 11
        [Display(Name = "SKZ XML", Order = 12)] SKZ, // 12
    }
}
