/*
 * Holds one hole replacement rule: the original side, diameter, depth and type, and the new
 * diameter, depth and type. Instances come through Factory, for a new rule built from numbers, or
 * FactoryInit, for a saved rule string. The static constructor builds both as DevExpress POCO
 * factories over the protected constructors. The original values are also kept in private fields
 * so Reset can undo edits, and Key and NewKey give the two sides of the rule as "@"-joined
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;

namespace ProGen.PLL
{
    public class HoleReplace
    {
        internal static readonly Func<double, double, int, int, HoleReplace> Factory;
        internal static readonly Func<string, HoleReplace> FactoryInit;
        private double _dia;
        private double _dep;
        private int _type;

        protected HoleReplace(double dia, double dep, int side, int type)
        {
            _dia = dia;
            _dep = dep;
            _type = type;
            Dia = NewDia = dia;
            NewDep = dep;
            Side = side;
            Type = NewType = type;
            // Dep is chosen from this map: the original depth text maps to itself, and the key
            // "NONE" maps to a fixed display text.
            DepthSelector = new Dictionary<string, string>
            {
                { $"{_dep}", $"{_dep}" },
                { "NONE", "НЕ СВЕРЛИТЬ" }
            };
            Dep = DepthSelector[$"{_dep}"];
        }

        /// <summary>
        /// Rebuilds a saved rule "{Side}@{Dia}@{Dep}@{Type}: {Side}@{NewDia}@{NewDep}@{NewType}", as
        /// HoleReplacementRulesVM.CreateRules writes it; the left side gives the original values.
        /// </summary>
        protected HoleReplace(string key)
        {
            var rule = key.Split(": ");
            var from = rule[0].Split('@');
            var to = rule[1].Split('@');
            _dia = double.Parse(from[1]);
            // TryParse lets a saved depth of "NONE" through, leaving _dep at 0 while Dep keeps the
            // raw "NONE"; NewDep below uses Parse, which throws on anything but a number.
            // "1@8@11@1: 1@8@15@1" gives Side 1, Dia 8, Dep "11", NewDep 15, and Type and NewType
            // 1.
            double.TryParse(from[2], out _dep);
            _type = int.Parse(from[3]);
            Side = int.Parse(from[0]);
            Dia = _dia;
            Type = _type;
            DepthSelector = new Dictionary<string, string>
            {
                { $"{_dep}", $"{_dep}" },
                { "NONE", "НЕ СВЕРЛИТЬ" }
            };
            Dep = from[2];
            NewDia = double.Parse(to[1]);
            NewDep = double.Parse(to[2]);
            NewType = int.Parse(to[3]);
        }

        static HoleReplace()
        {
            var dia = Expression.Parameter(typeof(double));
            var dep = Expression.Parameter(typeof(double));
            var side = Expression.Parameter(typeof(int));
            var type = Expression.Parameter(typeof(int));
            // Wraps new HoleReplace(dia, dep, side, type) in a lambda so ViewModelSource can build
            // its generated subclass through the protected constructor. If that signature changes,
            // GetConstructor returns null and Expression.New throws while the type initialises.
            Factory = ViewModelSource.Factory<double, double, int, int, HoleReplace>(Expression.Lambda<Func<double, double, int, int, HoleReplace>>(
                Expression.New(typeof(HoleReplace).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[]
                {
                    typeof(double),
                    typeof(double),
                    typeof(int),
                    typeof(int)
                }, null), new[]
                {
                    dia,
                    dep,
                    side,
                    type
                }), new[]
            {
                dia,
                dep,
                side, 
                type
            }));
            var key = Expression.Parameter(typeof(string), "key");
            FactoryInit = ViewModelSource.Factory(Expression.Lambda<Func<string, HoleReplace>>(
                Expression.New(typeof(HoleReplace).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[]
                {
                    typeof(string)
                }, null), new Expression[] { key }), new[] { key }));
        }

        /// <summary>
        /// Same shape as Hole.Key, but Side is used as given and Dep is text that may be "NONE";
        /// NewKey uses the numeric NewDep instead.
        /// </summary>
        public string Key => $"{Side}@{Dia}@{Dep}@{Type}";

        public string KeyNoDep => $"{Side}@{Dia}@{Type}";

        public virtual double Dia { get; set; }
        public virtual string Dep { get; set; }
        public virtual int Side { get; set; }
        public virtual int Type { get; set; }
        public virtual IDictionary<string, string> DepthSelector { get; set; }
        public virtual double NewDia { get; set; }
        public virtual double NewDep { get; set; }
        public virtual int NewType { get; set; }

        public virtual string NewKey => $"{Side}@{NewDia}@{NewDep}@{NewType}";

        public void Reset()
        {
            // Restores the values captured at construction. For a rule parsed with depth "NONE",
            // _dep is 0, so Dep comes back as "0".
            Type = _type;
            NewType = _type;
            NewDep = _dep;
            Dia = _dia;
            NewDia = _dia;
            DepthSelector = new Dictionary<string, string>
            {
                { $"{_dep}", $"{_dep}" },
                { "NONE", "НЕ СВЕРЛИТЬ" }
            };
            Dep = DepthSelector[$"{_dep}"];
        }

        public override string ToString()
        {
            return string.Format("D{0}xL{1} {2} --> D{3}xL{4} {5}", Dia, Dep, Type, NewDia, NewDep, NewType);
        }
    }
}
