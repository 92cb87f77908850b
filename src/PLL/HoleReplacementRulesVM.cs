/*
 * Collects the holes of every detail in the main model into replacement entries, turns edited
 * entries into "Key: NewKey" rule strings, and writes the new values back into the holes.
 * ReadHoles builds one entry per distinct side, diameter, depth and type, and seeds it from a
 * stored rule when one matches. CreateRules, AddRules, DeleteRule and ClearRules keep Rules and
 * HoleRepList in step. ApplyRules updates the holes, reloads the selected detail and saves a copy
 * of Rules into the parameters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.Native;
using ProGen.CIL.Contracts;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.CodeView.Extensions;

namespace ProGen.PLL
{
    public class HoleReplacementRulesVM
    {
        private readonly IMain _main;
        
        public HoleReplacementRulesVM(IMain main)
        {
            _main = main;
            HoleRepList = new List<HoleReplace>();
            Rules = new List<string>();
        }

        public virtual IList<HoleReplace> HoleRepList { get; set; }
        public virtual IList<string> Rules { get; set; }
        public virtual string SelectedRule { get; set; }
        [Command(false)]
        public void ReadHoles()
        {
            var dict = new Dictionary<string, HoleReplace>();
            foreach (var det in _main.Dets)
            {
                foreach (var hole in det.Spec.Holes)
                {
                    // Sides 1 to 4 collapse to 1 and every other value to 0, so holes on sides 2
                    // and 3 with the same diameter, depth and type share one entry.
                    var side = hole.Side > 0 && hole.Side < 5 ? 1 : 0;
                    var key = string.Format("{0}::{1}::{2}::{3}", side, hole.Dia, hole.Dep, hole.Type);
                    if (dict.ContainsKey(key)) continue;
                    if (Rules!= null && Rules.Any())
                    {
                        // The lookup uses the hole's own Key as a prefix rather than the
                        // dictionary key, and the first rule starting with it wins.
                        var withRule = Rules.FirstOrDefault(t => t.StartsWith(hole.Key));
                        if (withRule == null)
                        {
                            dict.Add(key,HoleReplace.Factory(hole.Dia, hole.Dep, side, hole.Type)); 
                        }
                        else
                        {
                            dict.Add(key, HoleReplace.FactoryInit(withRule));
                        }
                    }
                    else
                    {
                        dict.Add(key,HoleReplace.Factory(hole.Dia, hole.Dep, side, hole.Type));  
                    }
                    
                }
            }
            HoleRepList = dict.Values.ToList();
        }

        public void CreateRules()
        {
            // Replaces the whole list and keeps only entries whose key was actually changed.
            Rules = HoleRepList.Where(t => t.Key != t.NewKey).Select(t => t.Key + ": " + t.NewKey).ToList();
        }

        public void AddRules()
        {
            var selectedHoles= HoleRepList.Where(t => t.Key != t.NewKey)
                .Select(t => t.Key + ": " + t.NewKey);
            if (Rules == null)
            {
                Rules = new List<string>();
            }
            // Strings already present are skipped. Reassigning a copy then runs the property
            // setter, which the in-place AddRange does not.
            Rules.AddRange(selectedHoles.Where(t => !Rules.Contains(t))); 
            Rules = Rules.ToList();
        }

        /// <summary>
        /// Undoes everything: resets the entries and each detail's holes, and clears the rules
        /// stored in the parameters.
        /// </summary>
        public void ClearRules()
        {
            //сбросить состав отверстий
            HoleRepList.ForEach(t => t.Reset());
            Rules = new List<string>();
            _main.Dets.ForEach(t => t.Spec.ResetHoles());      
            _main.Par.HoleReplacment = null;
        }

        public void DeleteRule()
        {
            //сбросить состав отверстий
            var selectedRule = HoleRepList.FirstOrDefault(t => t.Key + ": " + t.NewKey == SelectedRule);
            if (selectedRule != null)
            {
                selectedRule.Reset();
                HoleRepList.Remove(selectedRule);
                HoleRepList = HoleRepList.ToList();
            }
            
            Rules = Rules.Where(t => t != SelectedRule).ToList();
            

        }
        /// <summary>
        /// Deletion is allowed only while a rule is selected.
        /// </summary>
        public bool CanDeleteRule()
        {
            return SelectedRule != null;
        }

        public void ApplyRules()
        {
            foreach (var rule in HoleRepList)
            {
                // An entry with depth "-" is matched on KeyNoDep, and only its type and diameter
                // are copied, so the holes keep their depth.
                if (rule.Dep == "-")
                {
                    foreach (var det in _main.Dets)
                    {
                       var holesToUpdate = det.Spec.Holes.Where(t => t.KeyNoDep == rule.KeyNoDep);
                        foreach (var hole in holesToUpdate)
                        {
                            hole.Type = rule.NewType;
                            hole.Dia = rule.NewDia;
                            hole.Hint = hole.ToString();
                        }
                    }
                }
                else
                {
                    foreach (var det in _main.Dets)
                    {
                        
                        // A new depth and diameter of both zero deletes the matching holes by
                        // giving each detail a filtered collection.
                        if (rule.NewDep == 0 && rule.NewDia == 0)
                        {
                            det.Spec.Holes = new ObservableCollection<IHole>(det.Spec.Holes.Where(t => t.Key != rule.Key));
                        }
                        else
                        {
                            // Holes are matched on the full key, and nothing is written when the
                            // key is unchanged.
                            var holesToUpdate = det.Spec.Holes.Where(t => t.Key == rule.Key && t.Key != rule.NewKey);
                            foreach (var hole in holesToUpdate)
                            {
                                hole.Type = rule.NewType;
                                hole.Dia = rule.NewDia;
                                hole.Dep = rule.NewDep;
                                hole.Hint = hole.ToString();
                            }
                        }
                        
                    }
                }
                // The entry is rebuilt to show the applied state, with the new depth listed first.
                // For example, NewDep 12 makes Dep "-12".
                rule.DepthSelector = new Dictionary<string, string>
                {
                    {string.Format("-{0}", rule.NewDep),string.Format("-{0}", rule.NewDep)},
                    {  "Сквозное", "-"}
                };
                rule.Dep = rule.DepthSelector.First().Value;
                rule.Type = rule.NewType;
                rule.Dia = rule.NewDia;
            }
            _main.SelectedDet.Loaded();
            // The selected detail is reloaded before the rule strings are copied into the
            // parameters.
            _main.Par.HoleReplacment = Rules.ToList();
        }
    }
}
