using System;
using System.Collections.Generic;


namespace ProGen.CIL.Common
{
    /// <summary>
    /// Тип коллекции Фрез. Используется для связывания с выпадающим списком
    /// </summary>
    [Serializable]
    public class RouterList : List<RouterBit>
    {
        /// <summary>
        /// Returns a fixed caption instead of listing the bits.
        /// </summary>
        public override string ToString()
        {
            return "Коллекция фрез";
        }
    }
}
