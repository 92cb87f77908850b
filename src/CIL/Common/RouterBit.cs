using System;

namespace ProGen.CIL.Common
{
    /// <summary>
    /// Тип пропилиной фрезы
    /// </summary>
    /// <remarks>
    /// CLI опреировает отрицательными и положительными фрезами.
    /// Фреза добавляется по нажатию кнопки на панели
    /// </remarks>
    [Serializable]
    public class RouterBit
    {
        /// <summary>
        /// No value is checked, so zero or negative diameter, feed or speed are stored as given.
        /// </summary>
        private string code;
        private double diameter;
        private double feed;
        private double rpm;
        private BitType type;

        /// <summary>
        /// Код фрезы
        /// </summary>
        public virtual string Code
        {
            get
            {
                return code;
            }
            set
            {
                code = value;
            }
        }

        /// <summary>
        /// Диаметр фрезы
        /// </summary>
        public virtual double Diameter
        {
            get
            {
                return diameter;
            }
            set
            {
                diameter = value;
            }
        }

        /// <summary>
        /// Подача фрезы (мм/с)
        /// </summary>
        public virtual double Feed
        {
            get
            {
                return feed;
            }
            set
            {
                feed = value;
            }
        }

        /// <summary>
        /// Обороты шпинделя (обор/мин)
        /// </summary>
        public virtual double RPM
        {
            get
            {
                return rpm;
            }
            set
            {
                rpm = value;
            }
        }

        /// <summary>
        /// Тип фрезы (положительная или отрицательная)
        /// </summary>
        public virtual BitType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        /// <summary>
        /// Any Type other than BitType.Right gets the second label. Feed and RPM are not
        /// printed.
        /// </summary>
        public override string ToString()
        {
            return String.Format("code={0} diameter={1} {2}",
                   this.Code, this.Diameter,
                   this.Type == BitType.Right ? "чистовая" : "черновая");
        }

    }
}
