/*
 * Turns an edge material XML element into a code, a display name and a thickness, with a
 * parameterless constructor for the no-edge default. The XML constructor tries three layouts in
 * order: the element's own Material child, then a nested BasicMat child, and otherwise a fixed
 * no-edge value. Code, Name, Thick and Symbol are plain properties over backing fields, and
 * ToString prints all four on one line.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;

namespace ProGen.CIL.Common
{
    public class EdgeMat
    {
        private string code;
        private string name;
        private double thick;
        private string symbol;

        public EdgeMat(XElement el)
        {
            // No branch below sets Symbol, so an edge built from XML always has an empty one.
            Symbol = string.Empty;
            // An element whose name contains "BasicMat" skips the direct layout even if it has a
            // Material child.
            if (!el.Name.ToString().Contains("BasicMat"))
            {
                if (el.Element("Material") != null)
                {
                    // A ColID child is required here. Example: Material M1, ColID 105, RGB name
                    // White and Thickness 2.00 give Code "M1 105", Name "White 2mm" and Thick 2.
                    Code = el.Element("Material").Value + " " + el.Element("ColID").Value;
                    if (el.Element("Color") != null)
                    {
                        if (el.Element("Color").Element("RGB") != null)
                        {
                            // Name is still null here, and concatenation treats null as empty.
                            Name += el.Element("Color").Element("RGB").Element("Name").Value + " ";
                        }
                    }
                    Name += el.Element("Thickness").Value.Replace(".00", string.Empty) + "mm";
                    Name = Name.Replace("плавная форма", "без кромки");
                    Thick = Convert.ToDouble(el.Element("Thickness").Value, System.Globalization.CultureInfo.InvariantCulture);
                    return;
                }

            }
            if (el.Element("BasicMat") != null)
            {
                el = el.Element("BasicMat");
                // Here a missing Material or ColID falls back to placeholder text, but Thickness
                // is still required.
                Code = string.Empty;
                if (el.Element("Material") != null)
                {
                    Code += el.Element("Material").Value + " ";
                }
                else
                {
                    Code += "Кромка";
                }

                if (el.Element("ColID") != null)
                {
                    Code += el.Element("ColID").Value;
                }
                else
                {
                    Code += "без кода";
                }
                if (el.Element("Color") != null && el.Element("Color").Element("RGB") != null)
                {
                    Name += el.Element("Color").Element("RGB").Element("Name").Value + " ";
                }
                Thick = double.Parse(el.Element("Thickness").Value, System.Globalization.CultureInfo.InvariantCulture);
                // As in the branch above, only a trailing ".00" is removed: "0.40" shows as "0.40mm".
                Name += el.Element("Thickness").Value.Replace(".00", string.Empty) + "mm";
                if (Name == "плавная форма")
                {
                    Name = "без кромки";
                }
                return;
            }
            // Reached only when neither layout matched, giving no edge and zero thickness.
            Name = string.Empty;
            Code = "без кромки";
            Thick = 0;
        }

        public EdgeMat()
        {
            Code = string.Empty;
            // The no-edge text goes into Name here, whereas the XML fallback puts it into Code and
            // leaves Name empty.
            Name = "без кромки";
            Thick = 0;
            Symbol = string.Empty;
        }

        public string Code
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

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public double Thick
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

        public string Symbol
        {
            get
            {
                return symbol;
            }
            set
            {
                symbol = value;
            }
        }

        public override string ToString() => "EdgeMat " + "s=" + this.Symbol + " " + "c=" + this.Code + " " + "n=" + this.Name + " " + "d=" + this.Thick;

    }
}
