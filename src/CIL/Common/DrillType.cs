/*
 * Drill kinds with Display metadata and explicit values 1 to 3; default(DrillType) is 0, which
 * matches no member.
 */
using System.ComponentModel.DataAnnotations;

namespace ProGen.CIL.Common
{
    public enum DrillType
    {
        [Display(Name = "Глухое", Description = "сверло для глухих отверстий", Order = 1)]
        Typ1 = 1,
        [Display(Name = "Сквозное", Description = "сверло для сквозных отверстий", Order = 2)]
        Typ2 = 2,
        [Display(Name = "Чашечное", Description = "сверло для чашечных отверстий", Order = 3)]
        Typ3 = 3,
    }
}
