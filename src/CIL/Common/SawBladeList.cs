using System;
using System.Collections.Generic;


namespace ProGen.CIL.Common
{
    /// <summary>
    /// Тип колекции пил. Используется для связывания с выпадающим списком
    /// </summary>
    [Serializable]
    public class SawBladeList : List<SawBlade>
    {
        /// <summary>
        /// Returns a fixed caption instead of listing the blades.
        /// </summary>
        public override string ToString()
        {
            return "коллекция пил";
        }
    }
}
