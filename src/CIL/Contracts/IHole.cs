/*
 * Contract for one hole: position, Dia, Dep, side, type and order, plus selection and a hint.
 * Hash, Key and KeyNoDep are read-only; Hash changes only through CalcHash or SetHash. Clone
 * returns an IHole.
 */
using System;

namespace ProGen.CIL.Contracts
{
    public interface IHole
    {
        string Hash { get; }

        double X { get; set; }

        double Y { get; set; }

        double Z { get; set; }

        double Dia { get; set; }

        double Dep { get; set; }

        int Side { get; set; }

        int Type { get; set; }

        int Order { get; set; }

        string Key { get; }

        string Hint { get; set; }

        string KeyNoDep { get; }

        bool Selected { get; set; }

        void CalcHash();

        void SetHash(string hash);

        void Rotate(RotationDir dir);

        IHole Clone();
    }
}
