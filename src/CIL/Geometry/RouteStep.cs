/*
 * Holds one routing pass over a panel: the chosen bit with its feed and speed, the picked start
 * and end points, and two computed paths. Trace runs along the part edge, and AxialTrace runs
 * along the bit centre, offset from the edge by half the bit diameter. Instances are built through
 * ViewModelSource, so setting a virtual property runs the matching On...Changed handler. Picking
 * Beg and then End drives the work: once both are set, OnEndChanged builds the path from the
 * selected panel's contour or grooves and adds the step to that contour's routes.
 * OnDirectionChanged reverses a computed path, and Rotate copies the step into a rotated or turned
 * panel's frame.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using ProGen.CIL.Common;
using ProGen.CIL.Contracts;
using ProGen.CIL.Models;
using ProGen.PLL.Tools;

namespace ProGen.CIL.Geometry {

[Serializable]
public class RouteStep {
	/// <summary>
	/// Backing fields for the virtual properties below. Writing a field directly skips the change
	/// notifications and On...Changed handlers that the ViewModelSource proxy adds to those
	/// properties.
	/// </summary>
	BitType m_BitType;
	RouteKind m_RouteKind;
	RouterBit m_Bit;
	Point2D m_Beg, m_End;
	Point2D m_AxialBeg, m_AxialEnd;
	bool m_Direction;
	double m_Feed, m_RPM;
	double m_Depth;
	IList<ISegment> m_AxialTrace, m_Trace;
	bool m_ShowBeg, m_ShowEnd;

	[Browsable( false )]
	public BitType BitType {
		get => m_BitType;
		set => m_BitType = value;
	}
	public RouteKind RouteKind {
		get => m_RouteKind;
		set => m_RouteKind = value;
	}
	public virtual RouterBit Bit {
		get => m_Bit;
		set => m_Bit = value;
	}
	public virtual Point2D Beg {
		get => m_Beg;
		set => m_Beg = value;
	}
	public virtual Point2D End {
		get => m_End;
		set => m_End = value;
	}
	[Browsable( false )]
	public virtual Point2D AxialBeg {
		get => m_AxialBeg;
		set => m_AxialBeg = value;
	}
	[Browsable( false )]
	public virtual Point2D AxialEnd {
		get => m_AxialEnd;
		set => m_AxialEnd = value;
	}
	[Browsable( false )]
	public virtual bool Direction {
		get => m_Direction;
		set => m_Direction = value;
	}
	public virtual double Feed {
		get => m_Feed;
		set => m_Feed = value;
	}
	public virtual double RPM {
		get => m_RPM;
		set => m_RPM = value;
	}
	public virtual double Depth {
		get => m_Depth;
		set => m_Depth = value;
	}
	[Browsable( false )]
	public virtual IList<ISegment> AxialTrace {
		get => m_AxialTrace;
		set => m_AxialTrace = value;
	}
	[Browsable( false )]
	public virtual IList<ISegment> Trace {
		get => m_Trace;
		set => m_Trace = value;
	}
	[Browsable( false )]
	public virtual bool ShowBeg {
		get => m_ShowBeg;
		set => m_ShowBeg = value;
	}
	[Browsable( false )]
	public virtual bool ShowEnd {
		get => m_ShowEnd;
		set => m_ShowEnd = value;
	}
	/// <summary>
	/// The steps this step groups, when it groups others.
	/// </summary>
	[Browsable( false )]
	public GroupRouteStepVM GroupParamsVM { get; set; }
	/// <summary>
	/// Resolved once, when the type is first used. Each handler reads Main.SelectedDet at call
	/// time, so it always acts on whichever panel is selected then.
	/// </summary>
	static readonly IMain Main = ServiceLocator.IMain;
	static readonly INotifier Log = ServiceLocator.INotifier;

	/// <summary>
	/// Runs after Bit changes. It overwrites Feed, RPM and BitType with the bit's values, so it
	/// discards any values set earlier. A null Bit throws here.
	/// </summary>
	protected void OnBitChanged( RouterBit oldValue ) {
		Feed = Bit.Feed;
		RPM = Bit.RPM;
		BitType = Bit.Type;
		Main.SelectedDet.RefreshStepList();
	}

	/// <summary>
	/// The step leaves the selected panel's step list and its contour's routes.
	/// </summary>
	[Command( false )]
	public void Delete() {
		Main.SelectedDet.Spec.Contour.Routes.Remove( this );
		( Main.SelectedDet as Presentation.Details.DetailViewModel )?.RouteStepList.Remove( this );
	}

	/// <summary>
	/// Clearing Beg runs OnBegChanged, which recomputes the marker flags.
	/// </summary>
	[Command( false )]
	public void ResetBeg() {
		Beg = null;
	}

	[Command( false )]
	public void ResetEnd() {
		End = null;
	}

	/// <summary>
	/// ShowBeg is true only while neither point is set. ShowEnd is true only while Beg is set
	/// without End. At most one marker shows, so Beg is picked before End.
	/// </summary>
	protected void OnBegChanged() {
		ShowBeg = Beg == null && End == null;
		ShowEnd = End == null && Beg != null;
	}

	/// <summary>
	/// Rebuilds the step from scratch: it leaves the routes list and drops both paths. Only when
	/// both points exist is the path recomputed for the route kind and the step added back.
	/// Removing before adding keeps the step in the list at most once.
	/// </summary>
	protected void OnEndChanged() {
		if ( Main.SelectedDet.Spec.Contour.Routes.Contains( this ) ) {
			Main.SelectedDet.Spec.Contour.Routes.Remove( this );
		}
		Trace = null;
		AxialTrace = null;
		ShowBeg = Beg == null && End == null;
		ShowEnd = End == null && Beg != null;
		if ( Beg != null && End != null ) {
			switch ( RouteKind ) {
				case RouteKind.Bit:
					CalcBlankStep();
					break;
				case RouteKind.Saw:
					CalcGrooveStep();
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			Main.SelectedDet.Spec.Contour.Routes.Add( this );
		}
	}

	/// <summary>
	/// Runs after Direction changes and reverses an existing path. A step with no Trace yet is left
	/// as is.
	/// </summary>
	protected void OnDirectionChanged() {
		if ( Trace == null )
			return;
		// Enumerable.Reverse yields a reversed sequence without changing Trace. Each segment is
		// then rebuilt with P1 and P2 swapped, and each arc also has RotDir negated so it runs the
		// other way about the same centre.
		var trace = Trace.Reverse();
		var trace2 = new List<ISegment>();
		IEnumerator<ISegment> enumerator = trace.GetEnumerator();
		try {
			ISegment item;
			List<ISegment> segments;
			SegType type;
			Point2D p11, p21;
			double dist, k;
			while ( enumerator.MoveNext() ) {
				item = enumerator.Current;
				type = item.Type;
				switch ( type ) {
					case SegType.Line:
						trace2.Add( Segment.LineSegment( item.Index, item.Per, item.P2, item.P1 ));
						break;
					case SegType.Arc:
						trace2.Add( Segment.ArcSegment( item.Index, item.Per, item.P2, item.P1, item.C, -item.RotDir ) );
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			// Offsets the reversed edge path by the bit radius, with k flipping the side according
			// to Direction. Each line shifts perpendicular to its heading. From the second piece
			// on, a connecting line joins the previous offset end to the next offset start.
			segments = new List<ISegment>();
			dist = Bit.Diameter / 2.0;
			k = 1;
			if ( Direction )
				k = -1;
			for ( int i = 0; i < trace2.Count; i++ ) {
				item = trace2[ i ];
				type = item.Type;
				switch ( type ) {
					case SegType.Line:
						double dir = item.P1.Dir( item.P2 );
						p11 = item.P1.PolarPoint( dist, dir - k * Math.PI / 2 );
						p21 = item.P2.PolarPoint( dist, dir - k * Math.PI / 2 );
						if ( i > 0 )
							segments.Add( Segment.LineSegment( 0, 0, segments[ segments.Count - 1 ].P2, p11 ) );
						segments.Add( Segment.LineSegment( 0, p11.Dist( p21 ), p11, p21 ) );
						break;
					case SegType.Arc:
						// The arc radius changes by the bit radius, and Per is scaled by the same
						// ratio. For example, R 100, diameter 10 and k*RotDir 1 give r 105 and Per
						// times 1.05.
						double r = item.R + k * item.RotDir * dist;
						p11 = item.C.PolarPoint( r, item.C.Dir( item.P1 ) );
						p21 = item.C.PolarPoint( r, item.C.Dir( item.P2 ) );
						if ( i > 0 )
							segments.Add( Segment.LineSegment( 0, 0, segments[ segments.Count - 1 ].P2, p11 ) );
						segments.Add( Segment.ArcSegment( 0, item.Per * ( item.R + k * item.RotDir * dist ) / item.R, p11, p21,
							item.C, item.RotDir ) );
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			// Setting Beg and End can run their change handlers, which rebuild the paths. Trace
			// and AxialTrace are assigned afterwards, so the reversed paths are what remain.
			Beg = trace2.First().P1;
			End = trace2.Last().P2;
			AxialBeg = segments.First().P1;
			AxialEnd = segments.Last().P2;
			Trace = trace2.ToList();
			AxialTrace = segments.ToList();
		}
		finally {
			// Disposes the enumerator even when a segment of unknown type throws.
			if ( enumerator != null )
				enumerator.Dispose();
		}
	}

	public override string ToString() =>
		EmbeddedStrings.LookupString( 1733612931 ) + (Bit != null ? Bit.Code : "Неопределённо");

	/// <summary>
	/// Builds a path along the blank outline. A Left bit walks the reversed contour, and a Right
	/// bit walks the contour as stored.
	/// </summary>
	void CalcBlankStep() {
		List<ISegment> seq = new List<ISegment> ();
		IList<ISegment> src = null;
		switch ( BitType ) {
			case BitType.Right:
				src = Main.SelectedDet.Spec.Contour.BlankSegments;
				break;
			case BitType.Left:
				src = Main.SelectedDet.Spec.Contour.ReverseContour();
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		// Chains segments end to start from Beg until one ends near End. If no segment starts at
		// the current point, a warning is logged and both paths stay null. The end test follows
		// the first step, so a Beg near End still takes at least one segment.
		Point2D p0 = Beg;
		do {
			var v = src.FirstOrDefault( a => a.P1.Near( p0 ) );
			if ( v == null ) {
				Log.Warning( EmbeddedStrings.LookupString( 1733612131 ), "Проверьте контур заготовки" );
				return;
			}
			seq.Add( v );
			p0 = v.P2;
		} while ( !p0.Near( End ) );
		var trace = new List<ISegment>();
		double dist = Bit.Diameter / 2;
		// k sets the offset side from the bit type: -1 for Right, 1 for Left.
		double k = -1;
		if ( BitType == BitType.Left )
			k = 1;
		Point2D p1, p2;
		double dir;
		for ( int i = 0; i < seq.Count; i++ ) {
			ISegment s = seq[ i ];
			switch ( s.Type ) {
				case SegType.Line:
					dir = s.P1.Dir( s.P2 );
					p1 = s.P1.PolarPoint( dist, dir + k * Math.PI / 2 );
					p2 = s.P2.PolarPoint( dist, dir + k * Math.PI / 2 );
					if ( i > 0 )
						trace.Add( Segment.LineSegment( 0, 0, trace[ trace.Count - 1 ].P2, p1 ) );
					trace.Add( Segment.LineSegment( 0, p1.Dist( p2 ), p1, p2 ) );
					break;
				// Arcs take radius R - k*RotDir*dist and get no connecting line before them.
				case SegType.Arc:
					double r = s.R - k * s.RotDir * dist;
					p1 = s.C.PolarPoint( r, s.C.Dir( s.P1 ) );
					p2 = s.C.PolarPoint( r, s.C.Dir( s.P2 ) );
					trace.Add( Segment.ArcSegment( 0, s.Per * ( s.R - k * s.RotDir * dist ) / s.R, p1, p2, s.C,
						s.RotDir ) );
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		// Trace holds the contour's own segment objects, and AxialTrace holds the offset ones. The
		// axial ends come from the offset path.
		Trace = seq;
		AxialTrace = trace;
		AxialBeg = AxialTrace.First().P1;
		AxialEnd = AxialTrace.Last().P2;
		Main.SelectedDet.Animate();
	}

	/// <summary>
	/// Builds a saw path for the first side groove that FindGroove matches, and sets Depth to that
	/// groove's MinOffset.
	/// </summary>
	void CalcGrooveStep() {
		List<ISegment> seq1 = new List<ISegment>();
		IList<Groove> grooves = Main.SelectedDet.Spec.GrooveList;
		Groove groove = grooves.Where( a => a.Side ).FirstOrDefault( FindGroove );
		if ( groove == null ) {
			Log.Warning( EmbeddedStrings.LookupString( 1733612131 ), "Не найден паз" );
			return;
		}
		Depth = groove.MinOffset;
		// When the first groove segment changes X by under 0.1, Len becomes the panel width.
		// Points sharing X give one cut. Otherwise three cuts go from Beg across the panel, over
		// to End.X, and back to End. For example, width 600, Beg (100,0) and End (300,0) give turn
		// points (100,600) and (300,600).
		if ( Math.Abs( groove.Contour[ 0 ].P1.X - groove.Contour[ 0 ].P2.X ) < 0.1 ) {
			groove.Len = Main.SelectedDet.Spec.Wid;
			if ( Math.Abs( Beg.X - End.X ) < 0.1 )
				seq1.Add( Segment.LineSegment( 0, groove.Len, Beg, End ) );
			else {
				int k = Beg.Y == 0 ? 1 : -1;
				Point2D p0 = new Point2D( Beg.X, Beg.Y + k * groove.Len );
				Point2D p1 = new Point2D( End.X, End.Y + k * groove.Len );
				seq1.Add( Segment.LineSegment( 0, groove.Len, Beg, p0 ) );
				seq1.Add( Segment.LineSegment( 1, groove.Len, p0, p1 ) );
				seq1.Add( Segment.LineSegment( 2, groove.Len, p1, End ) );
			}
		}
		// The same logic applies along the length, using Y and the panel length. Both turn points
		// use Beg.X + k*Len. If neither test holds, seq1 stays empty and First() below throws.
		if ( Math.Abs( groove.Contour[ 0 ].P1.Y - groove.Contour[ 0 ].P2.Y ) < 0.1 ) {
			groove.Len = Main.SelectedDet.Spec.Len;
			if ( Math.Abs( Beg.Y - End.Y ) < 0.1 )
				seq1.Add( Segment.LineSegment( 0, groove.Len, Beg, End ) );
			else {
				int k = Beg.X == 0 ? 1 : -1;
				Point2D p0 = new Point2D( Beg.X + k * groove.Len, Beg.Y );
				Point2D p1 = new Point2D( Beg.X + k * groove.Len, End.Y );
				seq1.Add( Segment.LineSegment( 0, groove.Len, Beg, p0 ) );
				seq1.Add( Segment.LineSegment( 1, groove.Len, p0, p1 ) );
				seq1.Add( Segment.LineSegment( 2, groove.Len, p1, End ) );
			}
		}
		// Offsets the cut path by the bit radius, on the side chosen by the bit type.
		var seq2 = new List<ISegment>();
		double dist = Bit.Diameter / 2;
		double k1 = -1;
		if ( BitType == BitType.Left )
			k1 = 1;
		Point2D p11, p21;
		double dir;
		ISegment item;
		for ( int i = 0; i < seq1.Count; i++ ) {
			item = seq1[ i ];
			switch ( item.Type ) {
				case SegType.Line:
					dir = item.P1.Dir( item.P2 );
					p11 = item.P1.PolarPoint( dist, dir + k1 * Math.PI / 2 );
					p21 = item.P2.PolarPoint( dist, dir + k1 * Math.PI / 2 );
					if ( i > 0 )
						seq2.Add( Segment.LineSegment( 0, 0, seq2[ seq2.Count - 1 ].P2, p11 ) );
					seq2.Add( Segment.LineSegment( 0, p11.Dist( p21 ), p11, p21 ) );
					break;
				case SegType.Arc:
					double r = item.R - k1 * item.RotDir * dist;
					p11 = item.C.PolarPoint( r, item.C.Dir( item.P1 ) );
					p21 = item.C.PolarPoint( r, item.C.Dir( item.P2 ) );
					seq2.Add( Segment.ArcSegment( 0, item.Per * ( item.R - k1 * item.RotDir * dist ) / item.R, p11, p21,
						item.C, item.RotDir ) );
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		Trace = seq1;
		AxialTrace = seq2;
		AxialBeg = AxialTrace.First().P1;
		AxialEnd = AxialTrace.Last().P2;
		Main.SelectedDet.Animate();
	}

	/// <summary>
	/// Returns a new step in the frame of the rotated or turned panel, leaving this step unchanged.
	/// </summary>
	public RouteStep Rotate( RotationDir dir ) {
		var route = ViewModelSource.Create<RouteStep>();
		route.RouteKind = RouteKind;
		// Bit is set before Feed and RPM because its handler overwrites them, so the copied values
		// win. BitType comes from that handler.
		route.Bit = Bit;
		route.Depth = Depth;
		route.Feed = Feed;
		route.RPM = RPM;
		route.Direction = Direction;
		// Beg is set before End so End's handler sees both points, builds the path and adds the
		// new step to the selected panel's routes. Left maps (x, y) to (Len - y, x), so Len 800
		// turns (100, 50) into (750, 100). Right maps (x, y) to (y, Wid - x).
		switch ( dir ) {
			case RotationDir.Left:
				route.Beg = new Point2D( Main.SelectedDet.Spec.Len - Beg.Y, Beg.X );
				route.End = new Point2D( Main.SelectedDet.Spec.Len - End.Y, End.X );
				break;
			case RotationDir.Right:
				route.Beg = new Point2D( Beg.Y, Main.SelectedDet.Spec.Wid - Beg.X );
				route.End = new Point2D( End.Y, Main.SelectedDet.Spec.Wid - End.X );
				break;
			// Mode 0 mirrors X and mode 1 mirrors Y, and both swap Beg and End. Any other mode
			// leaves both points unset.
			case RotationDir.Turn:
				switch ( Main.Par.TurnOverMode ) {
					case 0:
						route.Beg = new Point2D( Main.SelectedDet.Spec.Len - End.X, End.Y );
						route.End = new Point2D( Main.SelectedDet.Spec.Len - Beg.X, Beg.Y );
						break;
					case 1:
						route.Beg = new Point2D( End.X, Main.SelectedDet.Spec.Wid - End.Y );
						route.End = new Point2D( Beg.X, Main.SelectedDet.Spec.Wid - Beg.Y );
						break;
				}
				break;
			default:
				throw new ArgumentOutOfRangeException( nameof(dir), dir, null );
		}
		return route;
	}

	/// <summary>
	/// Matches a groove when an endpoint of its second or third contour segment lies near Beg. The
	/// groove contour needs at least three segments.
	/// </summary>
	bool FindGroove( Groove a ) => a.Contour[ 1 ].P1.Near( Beg ) || a.Contour[ 1 ].P2.Near( Beg ) || a.Contour[ 2 ].P1.Near( Beg ) || a.Contour[ 2 ].P2.Near( Beg );
}
}
