using System;
using System.Drawing;


namespace ProGen.CIL.Common
{
    /// <summary>
    /// Базовый тип кромки, с ним работает CLI и Iprog
    /// </summary>
    /// <remarks>
    /// Сейчас три основных типа: кромка из пропила (невидимая), свес ЛДСП кромкой 1,
    /// свес ЛДСП кромкой 2.
    /// </remarks>
    [Serializable]
    public class EdgeType
    {
        /// <summary>
        /// All properties are plain get/set with no change notification.
        /// </summary>
        private string type;
        private double thick;
        private System.Drawing.Color color;
        private string colorName;
        private bool isDash;

        /// <summary>
        /// Тип кромки (0 - невидимая, 1 - тип кромки 1, 2 - тип кромки 2, ...
        /// </summary>
        public virtual string Type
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
        /// Толщина кромки
        /// </summary>
        public virtual double Thick
        {
            get
            {
                return thick;
            }
            set
            {
                thick = value;
            }
        }

        /// <summary>
        /// Цвет кромки на экране
        /// </summary>
        public virtual System.Drawing.Color Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        /// <summary>
        /// Unlike the other properties, ColorName is not virtual, so derived classes cannot
        /// override it.
        /// </summary>
        public String ColorName
        {
            get
            {
                return colorName;
            }
            set
            {
                colorName = value;
            }
        }

        /// <summary>
        /// Является ли кромка прерывистой
        /// </summary>
        public virtual bool IsDash
        {
            get
            {
                return isDash;
            }
            set
            {
                isDash = value;
            }
        }


        /// <summary>
        /// Color is printed with its default formatting, not ColorName.
        /// </summary>
        override public String ToString()
        {
            return String.Format("{0} {1} {2}", Type, Thick, Color);
        }

        /// <summary>
        /// ColorName follows Color only when a derived class calls this. The Color setter does not
        /// call it.
        /// </summary>
        protected void OnColorChanged()
        {
            ColorName = Color.Name;
        }
    }
}
