/*
 * Rotation directions for a bit, with Display metadata; Right is 0, so default(BitType) is Right.
 */
using System.ComponentModel.DataAnnotations;

namespace ProGen.CIL.Common
{
    public enum BitType
    {
        [Display(Name = "Правая", Description = "Фреза правого вращения", Order = 1)]
        Right,
        [Display(Name = "Левая", Description = "Фреза левого вращения", Order = 2)]
        Left,
    }
}
