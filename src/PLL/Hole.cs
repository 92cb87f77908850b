/*
 * Models one drilled hole on a panel: its position, diameter, depth, face and kind, plus a Hash
 * string built from all of these. The Del methods pass that Hash to the selected panel's spec.
 * Hash is set at construction and refreshed by Rotate, but plain property setters leave it
 * unchanged until CalcHash or SetHash runs. Rotate moves the point using the panel's current Len
 * and Wid, then remaps the face through RotateSide. Clone copies the values and keeps the source's
 * Hash.
 */
using System;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using ProGen.CIL.Contracts;
using ProGen.CIL.Models;

namespace ProGen.PLL
{
    public class Hole : IHole
    {
        /// <summary>
        /// Read once when the type is initialised; every Hole then reaches the selected panel and
        /// the turn-over setting through this one instance.
        /// </summary>
        private static IMain _main = ServiceLocator.IMain;

        /// <summary>
        /// The container's constructor: SimpleInjector registers the POCO type by its one public
        /// constructor and refuses one that takes numbers.
        /// </summary>
        public Hole()
        {
            // With every value still at its default, this sets Hash to "0x0x0x0x0x0x0".
            CalcHash();
        }

        /// <summary>
        /// Round holes are the only kind the panel model keeps, so isRound, r, dir and angle, which
        /// the technology file gives for the outer sides 7 to 10, are read but not held.
        /// </summary>
        internal Hole(double dia, double dep, double x, double y, double z, int side, int kind, bool isRound,
            double r = 0, int dir = 0, double angle = 0)
        {
            Dia = dia;
            Dep = dep;
            X = x;
            Y = y;
            Z = z;
            Side = side;
            Type = kind;
            CalcHash();
        }

        public string Hash { get; private set; }
        public virtual double X { get; set; }
        public virtual double Y { get; set; }
        public virtual double Z { get; set; }
        public virtual double Dia { get; set; }
        public virtual double Dep { get; set; }
        public virtual int Side { get; set; }
        public virtual int Type { get; set; }
        public virtual string Hint { get; set; }
        public virtual bool Selected { get; set; }

        public int Order { get; set; }

        /// <summary>
        /// Groups holes by face class, then by size and kind: faces 0 and 5 give 0 and edges give
        /// 1. Side 3, Dia 8, Dep 11, Type 1 gives "1@8@11@1".
        /// </summary>
        public string Key => $"{(Side == 0 || Side == 5 ? 0 : 1)}@{Dia}@{Dep}@{Type}";

        public string KeyNoDep => $"{(Side == 0 || Side == 5 ? 0 : 1)}@{Dia}@{Type}";

        public override string ToString()
        {
            var htype = string.Empty;
            var hside = string.Empty;
            switch (Type)
            {
                case 1: htype = "Cyl";
                    break;
                case 2: htype = "Con";
                    break;
                case 3: htype = "Thw";
                    break;
            }

            switch (Side)
            {
                case 0: hside = "Н";
                    break;
                case 5: hside = "В";
                    break;
                case 1:
                case 2: 
                case 3:
                case 4:
                    hside = "Б";
                    break;
            }

            return string.Format(
                "{0}x{1}; {2}; {3}; X={4}; Y={5}; {6}", Dia, Dep, Type, htype, X, Y, hside);
        }

        /// <summary>
        /// Command(false) keeps DevExpress POCO generation from exposing this method as a command,
        /// as it does for SetHash.
        /// </summary>
        [Command(false)]
        public void CalcHash()
        {
            // X 10, Y 20, Z 0, Dia 5, Dep 12, Side 0, Type 1 gives "10x20x0x5x12x0x1".
            Hash = $"{X}x{Y}x{Z}x{Dia}x{Dep}x{Side}x{Type}";
        }

        [Command(false)]
        public void SetHash(string hash)
        {
            Hash = hash;
        }

        public void Del()
        {
            // Passes Hash rather than coordinates, so the value sent is the one from the last
            // CalcHash, SetHash or Rotate, which may not match the current properties.
            _main.SelectedDet.Spec.DeleteHoleGroup(Hash, HoleGroup.Item);
        }

        public void DelGroupX()
        {
            _main.SelectedDet.Spec.DeleteHoleGroup(Hash, HoleGroup.Axis1);
        }

        public void DelGroupY()
        {
            _main.SelectedDet.Spec.DeleteHoleGroup(Hash, HoleGroup.Axis2);
        }

        public IHole Clone()
        {
            var hole = new Hole(Dia, Dep, X, Y, Z, Side, Type, true) { Hint = Hint, Order = Order };
            // Replaces the hash the constructor computed with the source's, so the copy carries
            // the same identity even if the source was edited after its last CalcHash.
            hole.SetHash(Hash);
            return hole;
        }

        /// <summary>
        /// Turns the hole with its panel, whose sizes are already the turned ones: left (x, y) to
        /// (Len - y, x), right to (y, Wid - x), a turn over mirrors across Len or Wid.
        /// </summary>
        public void Rotate(RotationDir dir)
        {
            var spec = _main.SelectedDet.Spec;
            // The copies are needed because X is overwritten before Y is set from the old X. Left
            // with Len 600 moves (100, 50) to (550, 100).
            double x = X, y = Y;
            switch (dir)
            {
                case RotationDir.Left:
                    X = spec.Len - y;
                    Y = x;
                    break;
                case RotationDir.Right:
                    X = y;
                    Y = spec.Wid - x;
                    break;
                case RotationDir.Turn:
                    // Mode 0 mirrors across Len and keeps Y; any other mode mirrors across Wid and
                    // keeps X.
                    if (_main.Par.TurnOverMode == 0)
                        X = spec.Len - x;
                    else
                        Y = spec.Wid - y;
                    break;
            }
            // An undefined direction matches no case above, so the point stays as it was, and
            // RotateSide throws before the hash is recomputed.
            Side = RotateSide(Side, dir);
            CalcHash();
        }

        private int RotateSide(int side, RotationDir dir)
        {
            switch (dir)
            {
                case RotationDir.Left:
                    // Faces 0 and 5 stay put under Left and Right. Left steps the edges 1 to 2 to
                    // 3 to 4 and wraps back to 1; Right steps the other way, so 1 wraps to 4.
                    if (side != 0 && side != 5)
                    {
                        side++;
                        if (side == 5)
                            side = 1;
                    }
                    break;
                case RotationDir.Right:
                    if (side != 0 && side != 5)
                    {
                        side--;
                        if (side == 0)
                            side = 4;
                    }
                    break;
                case RotationDir.Turn:
                    // Turning swaps faces 0 and 5. Mode 0 swaps edges 1 and 3 and keeps 2 and 4;
                    // any other mode swaps 2 and 4 and keeps 1 and 3, matching the axis Rotate
                    // mirrors.
                    switch (side)
                    {
                        case 0: side = 5; break;
                        case 5: side = 0; break;
                        case 1: side = _main.Par.TurnOverMode == 0 ? 3 : 1; break;
                        case 2: side = _main.Par.TurnOverMode == 0 ? 2 : 4; break;
                        case 3: side = _main.Par.TurnOverMode == 0 ? 1 : 3; break;
                        case 4: side = _main.Par.TurnOverMode == 0 ? 4 : 2; break;
                    }

                    break;
                default: throw new ArgumentOutOfRangeException("dir", dir, null);
            }

            return side;
        }
    }
}
