/*
 * Holds three hole classes that pass their work to a channel from Gateway, a geometry class for
 * profile data read from XML, and small hole and groove predicates. Each forwarding method packs
 * itself and its arguments into an object array and runs a key string on the Gateway stream.
 * Methods that take ref parameters read the changed values back from that array afterwards.
 * ProfileGeometry parses sizes, three points and two 4x4 matrices from XML, then maps, measures
 * and intersects points in the plane. Its results are rounded to the SegmentXYRound digits from
 * the shared parameters.
 */
using ProGen.CIL.Common;
using ProGen.CIL.Contracts;
using ProGen.CIL.Geometry;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Linq;

/// <summary>
/// Every member except the nested filters packs its inputs into an object array and runs it on the
/// Gateway channel and stream.
/// </summary>
internal sealed class HoleProcessor
{

	private readonly IMain main;

	/// <summary>
	/// Readonly, so C# can assign it only while the object is being constructed.
	/// </summary>
	internal readonly DetSet Source;

	private readonly StringBuilder builder;

	/// <summary>
	/// Writable at any time, unlike Source.
	/// </summary>
	internal IDetailSource Details;

	internal HoleProcessor(DetSet source)
	{
		// This runs before Load so that main and builder already hold their returned values when
		// Load receives this.
		InitializeServices(ref main, ref builder);
		Load(source);
	}

	/// <summary>
	/// Invoke returns an object that is unboxed to bool; a null result throws
	/// NullReferenceException and a non-bool result throws InvalidCastException.
	/// </summary>
	internal bool TestHole(IHole hole)
	{
		object[] args = new object[2];
		args[0] = this;
		args[1] = hole;
		return (bool)Gateway.GetChannel().Invoke(Gateway.GetStream(), "", args);
	}

	/// <summary>
	/// When called from the constructor, both ref values are still null, because nothing assigns
	/// the fields before this call.
	/// </summary>
	private static void InitializeServices(ref IMain main, ref StringBuilder builder)
	{
		object[] args = new object[2];
		args[0] = main;
		args[1] = builder;
		Channel channel = Gateway.GetChannel();
		Stream stream = Gateway.GetStream();
		try
		{
			channel.Execute(stream, "3\\fkTD`'F3", args);
		}
		finally
		{
			// These copies run in finally, so the ref targets get whatever the array holds even
			// when Execute throws.
			main = (IMain)args[0];
			builder = (StringBuilder)args[1];
		}
	}

	/// <summary>
	/// Only this and source are passed; the method reads nothing back from the array.
	/// </summary>
	private void Load(DetSet source)
	{
		object[] args = new object[2];
		args[0] = this;
		args[1] = source;
		Channel channel = Gateway.GetChannel();
		Stream stream = Gateway.GetStream();
		channel.Execute(stream, "3\\fkTn23*_", args);
	}

	/// <summary>
	/// Holds stateless hole predicates; Instance provides a shared object whose methods match the
	/// Func&lt;IHole, bool&gt; fields.
	/// </summary>
	[Serializable]
	internal sealed class SideFilters
	{

		public static Func<IHole, bool> SideZeroFilter;

		public static Func<IHole, bool> SideRangeFilter;

		public static readonly HoleProcessor.SideFilters Instance = new HoleProcessor.SideFilters();

		internal bool IsSideZero(IHole hole)
		{
			return hole.Side == 0;
		}

		/// <summary>
		/// Accepts sides 1 through 4 only: side 0 gives false, 4 gives true and 5 gives false, as
		/// do all negative sides.
		/// </summary>
		internal bool IsSideInRange(IHole hole)
		{
			if (hole.Side <= 0)
			{
				return false;
			}
			return hole.Side < 5;
		}
	}
}

/// <summary>
/// Carries raw bytes on a code element; AllowMultiple = false allows at most one per target, and
/// Inherited = false keeps derived classes from seeing it.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
internal sealed class BlobAttribute : Attribute
{

	public readonly byte[] Data;
	/// <summary>
	/// Wraps a single byte in a one-element array, so Data is an array for both constructors.
	/// </summary>
	public BlobAttribute(byte data)
	{
		Data = new byte[]
		{
			data
		};
	}

	/// <summary>
	/// Stores the caller's array reference as given, so later changes to that array show through
	/// Data, and null is stored as null.
	/// </summary>
	public BlobAttribute(byte[] data)
	{
		Data = data;
	}
}

/// <summary>
/// Reads profile sizes, three points and two matrices from XML and provides plane geometry helpers,
/// some of which depend on the SemiAxisX and SemiAxisY ellipse fields.
/// </summary>
internal sealed class ProfileGeometry
{

	/// <summary>
	/// Parsed with Convert.ToInt16, so it stays within the short range even though the field is an
	/// int.
	/// </summary>
	public int Count;

	public double Length;

	public double Width;

	public double Height;

	public Point2D FirstPoint;

	public Point2D SecondPoint;

	public Point2D ThirdPoint;

	/// <summary>
	/// The constructor does not set SemiAxisX or SemiAxisY, so they stay zero until a caller
	/// assigns them.
	/// </summary>
	public double SemiAxisX;

	public double SemiAxisY;

	/// <summary>
	/// The name gives row and then column of the primary matrix; ApplyTransform reads only M11,
	/// M12, M21, M22, M41 and M42.
	/// </summary>
	private double primaryM11;

	private double primaryM12;

	private double primaryM13;

	private double primaryM14;

	private double primaryM21;

	private double primaryM22;

	private double primaryM23;

	private double primaryM24;

	private double primaryM31;

	private double primaryM32;

	private double primaryM33;

	private double primaryM34;

	private double primaryM41;

	private double primaryM42;

	private double primaryM43;

	private double primaryM44;

	/// <summary>
	/// The same layout as the primary matrix, read by ApplySecondaryTransform.
	/// </summary>
	private double secondaryM11;

	private double secondaryM12;

	private double secondaryM13;

	private double secondaryM14;

	private double secondaryM21;

	private double secondaryM22;

	private double secondaryM23;

	private double secondaryM24;

	private double secondaryM31;

	private double secondaryM32;

	private double secondaryM33;

	private double secondaryM34;

	private double secondaryM41;

	private double secondaryM42;

	private double secondaryM43;

	private double secondaryM44;

	/// <summary>
	/// Every value has commas replaced with dots and is parsed with the invariant culture, so
	/// "12,5" and "12.5" both give 12.5; a missing element makes .Value throw
	/// NullReferenceException.
	/// </summary>
	public ProfileGeometry(XElement _xml_element)
	{
		Length = Convert.ToDouble(_xml_element.Element(EmbeddedStrings.LookupString(1733612346)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		Width = Convert.ToDouble(_xml_element.Element(EmbeddedStrings.LookupString(1733612298)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		Height = Convert.ToDouble(_xml_element.Element(EmbeddedStrings.LookupString(1733612315)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		// Int16 parsing takes whole numbers only, so "3.5" throws FormatException and values
		// beyond ±32767 throw OverflowException.
		Count = Convert.ToInt16(_xml_element.Element(EmbeddedStrings.LookupString(1733612602)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		// All three points use the same pair of child keys for their two coordinates; only the
		// parent element differs.
		double x = Convert.ToDouble(_xml_element.Element(EmbeddedStrings.LookupString(1733612522)).Element(EmbeddedStrings.LookupString(1733612771)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		double y = Convert.ToDouble(_xml_element.Element(EmbeddedStrings.LookupString(1733612522)).Element(EmbeddedStrings.LookupString(1733612779)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		FirstPoint = new Point2D(x, y);
		double x2 = Convert.ToDouble(_xml_element.Element(EmbeddedStrings.LookupString(1733612771)).Element(EmbeddedStrings.LookupString(1733612771)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		double y2 = Convert.ToDouble(_xml_element.Element(EmbeddedStrings.LookupString(1733612771)).Element(EmbeddedStrings.LookupString(1733612779)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		SecondPoint = new Point2D(x2, y2);
		double x3 = Convert.ToDouble(_xml_element.Element(EmbeddedStrings.LookupString(1733612779)).Element(EmbeddedStrings.LookupString(1733612771)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		double y3 = Convert.ToDouble(_xml_element.Element(EmbeddedStrings.LookupString(1733612779)).Element(EmbeddedStrings.LookupString(1733612779)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		ThirdPoint = new Point2D(x3, y3);
		// Both matrices sit under the same parent element, use different child elements, and share
		// the same sixteen cell keys.
		XElement primaryMatrix = _xml_element.Element(EmbeddedStrings.LookupString(1733612530)).Element(EmbeddedStrings.LookupString(1733612889));
		primaryM11 = Convert.ToDouble(primaryMatrix.Element(EmbeddedStrings.LookupString(1733612539)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		primaryM12 = Convert.ToDouble(primaryMatrix.Element(EmbeddedStrings.LookupString(1733612481)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		primaryM13 = Convert.ToDouble(primaryMatrix.Element(EmbeddedStrings.LookupString(1733612495)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		primaryM14 = Convert.ToDouble(primaryMatrix.Element(EmbeddedStrings.LookupString(1733612501)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		primaryM21 = Convert.ToDouble(primaryMatrix.Element(EmbeddedStrings.LookupString(1733612451)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		primaryM22 = Convert.ToDouble(primaryMatrix.Element(EmbeddedStrings.LookupString(1733612457)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		primaryM23 = Convert.ToDouble(primaryMatrix.Element(EmbeddedStrings.LookupString(1733612471)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		primaryM24 = Convert.ToDouble(primaryMatrix.Element(EmbeddedStrings.LookupString(1733612477)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		primaryM31 = Convert.ToDouble(primaryMatrix.Element(EmbeddedStrings.LookupString(1733612427)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		primaryM32 = Convert.ToDouble(primaryMatrix.Element(EmbeddedStrings.LookupString(1733612433)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		primaryM33 = Convert.ToDouble(primaryMatrix.Element(EmbeddedStrings.LookupString(1733612447)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		primaryM34 = Convert.ToDouble(primaryMatrix.Element(EmbeddedStrings.LookupString(1733611621)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		primaryM41 = Convert.ToDouble(primaryMatrix.Element(EmbeddedStrings.LookupString(1733611635)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		primaryM42 = Convert.ToDouble(primaryMatrix.Element(EmbeddedStrings.LookupString(1733611641)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		primaryM43 = Convert.ToDouble(primaryMatrix.Element(EmbeddedStrings.LookupString(1733611591)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		primaryM44 = Convert.ToDouble(primaryMatrix.Element(EmbeddedStrings.LookupString(1733611597)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		XElement secondaryMatrix = _xml_element.Element(EmbeddedStrings.LookupString(1733612530)).Element(EmbeddedStrings.LookupString(1733611611));
		secondaryM11 = Convert.ToDouble(secondaryMatrix.Element(EmbeddedStrings.LookupString(1733612539)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		secondaryM12 = Convert.ToDouble(secondaryMatrix.Element(EmbeddedStrings.LookupString(1733612481)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		secondaryM13 = Convert.ToDouble(secondaryMatrix.Element(EmbeddedStrings.LookupString(1733612495)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		secondaryM14 = Convert.ToDouble(secondaryMatrix.Element(EmbeddedStrings.LookupString(1733612501)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		secondaryM21 = Convert.ToDouble(secondaryMatrix.Element(EmbeddedStrings.LookupString(1733612451)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		secondaryM22 = Convert.ToDouble(secondaryMatrix.Element(EmbeddedStrings.LookupString(1733612457)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		secondaryM23 = Convert.ToDouble(secondaryMatrix.Element(EmbeddedStrings.LookupString(1733612471)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		secondaryM24 = Convert.ToDouble(secondaryMatrix.Element(EmbeddedStrings.LookupString(1733612477)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		secondaryM31 = Convert.ToDouble(secondaryMatrix.Element(EmbeddedStrings.LookupString(1733612427)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		secondaryM32 = Convert.ToDouble(secondaryMatrix.Element(EmbeddedStrings.LookupString(1733612433)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		secondaryM33 = Convert.ToDouble(secondaryMatrix.Element(EmbeddedStrings.LookupString(1733612447)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		secondaryM34 = Convert.ToDouble(secondaryMatrix.Element(EmbeddedStrings.LookupString(1733611621)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		secondaryM41 = Convert.ToDouble(secondaryMatrix.Element(EmbeddedStrings.LookupString(1733611635)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		secondaryM42 = Convert.ToDouble(secondaryMatrix.Element(EmbeddedStrings.LookupString(1733611641)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		secondaryM43 = Convert.ToDouble(secondaryMatrix.Element(EmbeddedStrings.LookupString(1733611591)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		secondaryM44 = Convert.ToDouble(secondaryMatrix.Element(EmbeddedStrings.LookupString(1733611597)).Value.Replace(',', '.'), CultureInfo.InvariantCulture);
	}
	
	/// <summary>
	/// A static initializer reads this once for the type; Math.Round throws if SegmentXYRound is
	/// outside 0 to 15.
	/// </summary>
	private static readonly IParameter parameters = ProGen.CIL.Models.ServiceLocator.IMain.Par;
	/// <summary>
	/// Treats the point as row vector [x y 0 1] times the matrix, with no perspective divide; for
	/// example, with an identity matrix and M41 = 10, M42 = 5, the point (1, 2) maps to (11, 7).
	/// </summary>
	public Point2D ApplyTransform(Point2D point)
	{
		double x = point.X;
		double y = point.Y;
		double x2 = x * primaryM11 + y * primaryM21 + primaryM41;
		double y2 = x * primaryM12 + y * primaryM22 + primaryM42;
		return new Point2D(Math.Round(x2, parameters.SegmentXYRound), Math.Round(y2, parameters.SegmentXYRound));
	}

	/// <summary>
	/// Computed the same way as ApplyTransform, but with the secondary matrix.
	/// </summary>
	public Point2D ApplySecondaryTransform(Point2D point)
	{
		double x = point.X;
		double y = point.Y;
		double x2 = x * secondaryM11 + y * secondaryM21 + secondaryM41;
		double y2 = x * secondaryM12 + y * secondaryM22 + secondaryM42;
		return new Point2D(Math.Round(x2, parameters.SegmentXYRound), Math.Round(y2, parameters.SegmentXYRound));
	}

	/// <summary>
	/// Euclidean distance, rounded; for example, (0,0) to (3,4) gives 5.
	/// </summary>
	public double DistanceBetween(Point2D first, Point2D second)
	{
		return Math.Round(Math.Sqrt((first.X - second.X) * (first.X - second.X) + (first.Y - second.Y) * (first.Y - second.Y)), parameters.SegmentXYRound);
	}

	/// <summary>
	/// Returns a point on an ellipse centred at the origin, with SemiAxisX along X and SemiAxisY
	/// along Y.
	/// </summary>
	public Point2D PointOnEllipse(double angle)
	{
		double x;
		double y;
		// Axes within 0.01 of each other are treated as a circle, and angle is used as the
		// parameter of cos and sin.
		if (Math.Abs(SemiAxisX - SemiAxisY) < 0.01)
		{
			x = SemiAxisX * Math.Cos(angle);
			y = SemiAxisY * Math.Sin(angle);
		}
		else
		{
			// Otherwise angle is the true polar angle and the radius comes from the polar ellipse
			// equation; for example, with axes 2 and 1 at π/2 this gives 2/√4 = 1, so the point is
			// (0, 1).
			double radius = SemiAxisX * SemiAxisY / Math.Sqrt(Math.Pow(SemiAxisX * Math.Sin(angle), 2.0) + Math.Pow(SemiAxisY * Math.Cos(angle), 2.0));
			x = radius * Math.Cos(angle);
			y = radius * Math.Sin(angle);
		}
		return new Point2D(x, y);
	}

	public Point2D MidPoint(Point2D first, Point2D second)
	{
		return new Point2D((first.X + second.X) / 2.0, (first.Y + second.Y) / 2.0);
	}

	/// <summary>
	/// Intersects two lines, each given by a point and a direction angle, by converting each angle
	/// to a slope with Math.Tan.
	/// </summary>
	public Point2D IntersectLines(Point2D firstPoint, double firstAngle, Point2D secondPoint, double secondAngle)
	{
		double firstSlope = Math.Tan(firstAngle);
		double secondSlope = Math.Tan(secondAngle);
		double intercept = firstPoint.Y - firstSlope * firstPoint.X;
		// Only exactly equal slopes count as parallel and return the far sentinel (1e6, 1e6); a
		// vertical angle gives a huge but finite tangent, so it is handled only approximately.
		if (firstSlope == secondSlope)
		{
			return new Point2D(1000000.0, 1000000.0);
		}
		// Solves m1(x−x1)+y1 = m2(x−x2)+y2; for example, slope 0 through (0,0) and slope 1 through
		// (0,1) give x = −1 and y = 0.
		double x = (secondPoint.Y - firstPoint.Y + firstSlope * firstPoint.X - secondSlope * secondPoint.X) / (firstSlope - secondSlope);
		double y = firstSlope * x + intercept;
		return new Point2D(x, y);
	}

	/// <summary>
	/// Intersects the perpendicular bisectors of the first–second and second–third sides; for
	/// example, (0,0), (2,0), (0,2) give about (1, 1), and collinear points can return the
	/// sentinel.
	/// </summary>
	public Point2D FindCircumcenter(Point2D first, Point2D second, Point2D third)
	{
		Point2D firstMid = MidPoint(first, second);
		Point2D secondMid = MidPoint(second, third);
		double firstAngle = Math.Atan2(first.Y - second.Y, first.X - second.X) + Math.PI / 2.0;
		double secondAngle = Math.Atan2(second.Y - third.Y, second.X - third.X) + Math.PI / 2.0;
		return IntersectLines(firstMid, firstAngle, secondMid, secondAngle);
	}

	/// <summary>
	/// The radius is measured from center to start only, so end is used just for its angle.
	/// </summary>
	public double ArcLength(Point2D center, Point2D start, Point2D end)
	{
		double startAngle = Math.Atan2(start.Y - center.Y, start.X - center.X);
		double endAngle = Math.Atan2(end.Y - center.Y, end.X - center.X);
		double radius = DistanceBetween(center, start);
		// Atan2 angles lie in (−π, π], and a difference larger than π is replaced by its
		// complement, so the short arc is always returned; for example, 170° and −170° differ by
		// 340°, which becomes 20°.
		double sweep = Math.Max(startAngle, endAngle) - Math.Min(startAngle, endAngle);
		if (sweep > Math.PI)
		{
			sweep = 2.0 * Math.PI - sweep;
		}
		return Math.Round(radius * sweep, parameters.SegmentXYRound);
	}

	/// <summary>
	/// Scales y by SemiAxisX² and x by SemiAxisY² before Atan2; x = 0 skips the scaling and starts
	/// from π/2.
	/// </summary>
	public double PolarAngleOf(Point2D point)
	{
		double angle = Math.PI / 2.0;
		if (point.X != 0.0)
		{
			angle = Math.Atan2(SemiAxisX * SemiAxisX * point.Y, SemiAxisY * SemiAxisY * point.X);
		}
		// Moves negative angles into the next turn; for example, with equal unit axes, (1, −1)
		// gives −π/4 + 2π = 7π/4.
		if ((point.X >= 0.0 && point.Y < 0.0) || angle < 0.0)
		{
			angle += 2.0 * Math.PI;
		}
		return angle;
	}

	/// <summary>
	/// Maps an angle through atan((SemiAxisY/SemiAxisX)·tan angle) and then restores the quadrant;
	/// the C# remainder keeps the sign of a negative input.
	/// </summary>
	public double ConvertEllipseAngle(double angle)
	{
		// A sweep that runs past a full turn is taken within one turn, where the quadrants below hold.
		angle %= 2.0 * Math.PI;
		// Exactly π/2 and 4.71238898038469 (3π/2) are returned unchanged, because tan has no
		// finite value there.
		if (angle == Math.PI / 2.0)
		{
			return Math.PI / 2.0;
		}
		if (angle == 4.71238898038469)
		{
			return 4.71238898038469;
		}
		// Atan returns values in (−π/2, π/2); the quadrant checks below add π or 2π. For example,
		// with axes 2 and 1, 3π/4 gives −0.4636 + π ≈ 2.678.
		double result = Math.Atan(SemiAxisY * Math.Tan(angle) / SemiAxisX);
		if (angle > Math.PI / 2.0 && angle < 4.71238898038469)
		{
			result = result + Math.PI;
		}
		if (angle > 4.71238898038469)
		{
			result = result + 2.0 * Math.PI;
		}
		return result;
	}
}

/// <summary>
/// Forwards hole actions and checks to the Gateway channel in the same way as HoleProcessor, and
/// holds groove and hole predicates.
/// </summary>
internal sealed class HoleDispatcher : HoleBase
{

	internal void RunHoleAction(IHole hole)
	{
		object[] args = new object[2];
		args[0] = this;
		args[1] = hole;
		Channel channel = Gateway.GetChannel();
		Stream stream = Gateway.GetStream();
		channel.Execute(stream, "3AK#>oJJNc", args);
	}

	/// <summary>
	/// The boxed result is unboxed to bool, with the same null and type failures as TestHole.
	/// </summary>
	internal bool EvaluateHole(IHole hole)
	{
		object[] args = new object[2];
		args[0] = this;
		args[1] = hole;
		return (bool)Gateway.GetChannel().Invoke(Gateway.GetStream(), "", args);
	}

	/// <summary>
	/// Only args[0] is copied back into target, in finally, so value is passed in and never written
	/// back.
	/// </summary>
	private static void Assign(ref DetSet target, DetSet value)
	{
		object[] args = new object[2];
		args[0] = target;
		args[1] = value;
		Channel channel = Gateway.GetChannel();
		Stream stream = Gateway.GetStream();
		try
		{
			channel.Execute(stream, "3AJ'#pGFif", args);
		}
		finally
		{
			target = (DetSet)args[0];
		}
	}

	/// <summary>
	/// Stateless predicates and selectors on holes, grooves and edges; Instance is their shared
	/// object.
	/// </summary>
	[Serializable]
	internal sealed class GrooveFilters
	{

		public static Func<IHole, bool> IsSideNonZeroFilter;

		public static Func<Groove, bool> IsGrooveSideOffFilter;

		public static Func<IHole, int> HoleSideSelector;

		public static Func<IHole, bool> IsSideLowFilter;

		public static Func<Groove, bool> IsGrooveSideOnFilter;

		public static Func<Edge, EdgeMat> EdgeMatSelector;

		public static Func<Groove, bool> HasGrooveDepthFilter;

		public static readonly HoleDispatcher.GrooveFilters Instance = new HoleDispatcher.GrooveFilters();

		internal bool IsSideNonZero(IHole hole)
		{
			return hole.Side != 0;
		}

		internal bool IsGrooveSideOff(Groove groove)
		{
			return !groove.Side;
		}

		internal int GetHoleSide(IHole hole)
		{
			return hole.Side;
		}

		/// <summary>
		/// Any side below 5 passes, including 0 and negative sides, unlike
		/// SideFilters.IsSideInRange.
		/// </summary>
		internal bool IsSideLow(IHole hole)
		{
			return hole.Side < 5;
		}

		internal bool IsGrooveSideOn(Groove groove)
		{
			return groove.Side;
		}

		internal EdgeMat GetEdgeMat(Edge edge)
		{
			return edge.Mat;
		}

		/// <summary>
		/// Requires the groove's Side flag and an Index of zero or more; Index 0 passes.
		/// </summary>
		internal bool HasGrooveDepth(Groove groove)
		{
			return groove.Side && groove.Index >= 0;
		}
	}
}

/// <summary>
/// Drives a drill bit report through the Gateway channel; counter, indices and name are instance
/// state handed over as this.
/// </summary>
internal sealed class DrillBitReport : HoleBase
{

	private static readonly IMain main;

	private static readonly INotifier notifier;

	private int counter;

	private readonly IDictionary<string, int> indices;

	private readonly string name;
	/// <summary>
	/// Runs once before the type is first used, and passes no argument array.
	/// </summary>
	static DrillBitReport()
	{
		Channel channel = Gateway.GetChannel();
		Stream stream = Gateway.GetStream();
		channel.Execute(stream, "3&/6*.lB4D", null);
	}

	/// <summary>
	/// Passes this, the detail and the path; nothing is read back.
	/// </summary>
	internal void WriteDetail(IDetailSource detail, string path)
	{
		object[] args = new object[3];
		args[0] = this;
		args[1] = detail;
		args[2] = path;
		Channel channel = Gateway.GetChannel();
		Stream stream = Gateway.GetStream();
		channel.Execute(stream, "3&/B.#rOV\"", args);
	}

	/// <summary>
	/// In finally, target and map receive the array's values, while value is only passed in.
	/// </summary>
	private static void BuildIndex(ref DetSet target, ref IDictionary<string, int> map, DetSet value)
	{
		object[] args = new object[3];
		args[0] = target;
		args[1] = map;
		args[2] = value;
		Channel channel = Gateway.GetChannel();
		Stream stream = Gateway.GetStream();
		try
		{
			channel.Execute(stream, "3&02Ej>AhS", args);
		}
		finally
		{
			target = (DetSet)args[0];
			map = (IDictionary<string, int>)args[1];
		}
	}
	
	/// <summary>
	/// Passes only this to the channel.
	/// </summary>
	private void Run()
	{
		object[] args = new object[1];
		args[0] = this;
		Channel channel = Gateway.GetChannel();
		Stream stream = Gateway.GetStream();
		channel.Execute(stream, "3&/3)>W\"Du", args);
	}
	
	/// <summary>
	/// Formatting and filtering helpers for drill bits and grooves, reached through Instance.
	/// </summary>
	[Serializable]
	private sealed class DrillBitLabels
	{

		public static Func<DrillBit, string> DrillBitLabelFormatter;

		public static Func<Groove, bool> GrooveDepthFilter;

		public static readonly DrillBitReport.DrillBitLabels Instance = new DrillBitReport.DrillBitLabels();

		/// <summary>
		/// Type is cast to int so it is written as a number; without a format provider, the
		/// placeholders use the current culture.
		/// </summary>
		internal string FormatDrillBit(DrillBit bit)
		{
			return string.Format(EmbeddedStrings.LookupString(1733592644), bit.Diameter, (int)bit.Type);
		}

		/// <summary>
		/// Applies the same rule as HoleDispatcher.GrooveFilters.HasGrooveDepth.
		/// </summary>
		internal bool IsGrooveDepthNonNegative(Groove groove)
		{
			return groove.Side && groove.Index >= 0;
		}
	}
}
