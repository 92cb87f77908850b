/*
 * Holds a saw blade's code, diameter, width and feed as serializable, overridable properties, each
 * a plain pass-through to its own backing field, and formats them for display.
 */
using System;


namespace ProGen.CIL.Common
{
    /// <summary>
    /// Тип пилы
    /// </summary>
    [Serializable]
    public class SawBlade
    {
        /// <summary>
        /// The backing fields are read and written only through the virtual properties below, so an
        /// override of a property also changes what ToString reports.
        /// </summary>
        private string code;
        private double diameter;
        private double width;
        private double feed;

        /// <summary>
        /// Код пилы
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
        /// Диаметр пилы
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
        /// Ширина пилы
        /// </summary>
        public virtual double Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }

        /// <summary>
        /// Подача пилы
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

        public override string ToString()
        {
            // Feed is left out; code S1, diameter 300 and width 3.2 give "code=S1 diameter=300
            // width=3.2", with the numbers formatted in the current culture.
            return String.Format("code={0} diameter={1} width={2}",
                this.Code, this.Diameter, this.Width);
        }

    }
}
