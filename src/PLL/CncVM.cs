/*
 * Holds the clamp settings of a CNC view and moves them as Thumb controls named after the
 * properties are dragged; horizontal drags keep the gap between the X clamps at or above
 * MinClampsDist.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ProGen.CIL.Contracts;

namespace ProGen.PLL
{
    public class CncVM : ICnc
    {
        readonly IMain _main;

        public CncVM(IMain main)
        {
            _main = main;
            ClampX1 = -125;
            ClampX2 = -125;
            MinClampsDist = 91;
        }
        public virtual bool UseClamps { get; set; }

        public virtual double ClampY { get; set; }

        public virtual double ClampX1 { get; set; }

        public virtual double ClampX2 { get; set; }

        public virtual double MinClampsDist { get; set; }

        public void OnDragDelta(DragDeltaEventArgs args)
        {
            Thumb thumb = args.Source as Thumb;
            if (thumb == null) return;
            switch (thumb.Name)
            {
                case "ClampY":
                    ClampY += args.VerticalChange;
                    break;
                case "ClampX1":
                    ClampX1 += args.HorizontalChange;
                    // The gap is the part length minus both offsets and 125 per clamp; when it
                    // becomes too small, the other clamp moves by the same amount. Example: Len
                    // 600, X1 100 and X2 150 give a gap of 100; +20 gives 80, so X2 becomes 130.
                    if (_main.SelectedDet.Spec.Len - ClampX1 - ClampX2 - 2 * 125 < MinClampsDist)
                        ClampX2 -= args.HorizontalChange;
                    break;
                case "ClampX2":
                    ClampX2 -= args.HorizontalChange;
                    if (_main.SelectedDet.Spec.Len - ClampX1 - ClampX2 - 2 * 125 < MinClampsDist)
                        ClampX1 += args.HorizontalChange;
                    break;
            }
        }
    }
}
