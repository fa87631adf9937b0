/*
 * Parse looks up a shared cache under a lock; on a miss, Tokenize splits the string into
 * single-letter command tokens and number tokens, and Build walks those tokens into a
 * StreamGeometry. Build keeps a current command that repeats for extra coordinate groups. It
 * tracks the current point, the subpath start and the last control point, which the smooth curve
 * commands need. The geometry is frozen before it is stored, so callers share one instance per
 * distinct string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace Renteno.Helpers;

// Parses an SVG path `d` string into a frozen WPF Geometry, cached. Handles the
// full command set (M L H V C S Q T A Z, both cases).
public static class AuraGeometry {
	/// <summary>
	/// Keyed by the exact path string, and nothing here removes entries, so it grows with each
	/// distinct string parsed.
	/// </summary>
	private static readonly Dictionary<string, Geometry> Cache = new();

	public static Geometry Parse(string d) {
		// The lock spans Build, so concurrent callers never build the same string twice; freezing
		// makes the shared geometry usable from any thread.
		lock (Cache) {
			if (Cache.TryGetValue(d, out Geometry? cached)) return cached;
			Geometry geo = Build(d);
			geo.Freeze();
			Cache[d] = geo;
			return geo;
		}
	}

	private static List<string> Tokenize(string d) {
		var tokens = new List<string>();
		var cur = new StringBuilder();
		void Flush() { if (cur.Length > 0) { tokens.Add(cur.ToString()); cur.Clear(); } }
		foreach (char c in d) {
			// Every letter except e/E is a command; e stays inside the number as an exponent
			// marker.
			if (char.IsLetter(c) && c != 'e' && c != 'E') { Flush(); tokens.Add(c.ToString()); }
			else if (c == ',' || char.IsWhiteSpace(c)) Flush();
			else if (c == '-') {
				// A minus starts a new number unless it follows an exponent: "10-5" gives
				// "10","-5", while "1e-5" stays whole.
				if (cur.Length > 0 && cur[^1] != 'e' && cur[^1] != 'E') { Flush(); cur.Append(c); }
				else cur.Append(c);
			}
			else if (c == '.') {
				// A second dot starts a new number: "0.5.3" gives "0.5", ".3".
				if (cur.ToString().Contains('.')) Flush();
				cur.Append(c);
			}
			else cur.Append(c);
		}
		Flush();
		return tokens;
	}

	private static Geometry Build(string d) {
		var t = Tokenize(d);
		int i = 0;
		var g = new StreamGeometry { FillRule = FillRule.Nonzero };
		using StreamGeometryContext ctx = g.Open();

		// Starting at 'M' makes numbers before any command letter act as a moveto.
		char cmd = 'M';
		Point cur = default, start = default;
		Point? lastCtrl = null;
		// Whether lastCtrl came from a quadratic curve: S reflects only a cubic's, T only a quadratic's.
		bool lastQuad = false;
		bool open = false;

		// Has only tests whether the token parses; the main loop skips tokens that fail, such as a
		// lone "-".
		bool Has(ref int i) => i < t.Count && double.TryParse(t[i], NumberStyles.Float, CultureInfo.InvariantCulture, out _);
		double Num(ref int i) => double.Parse(t[i++], NumberStyles.Float, CultureInfo.InvariantCulture);
		// Example: in arc args "0 0 0110 10", the first Flag turns "0110" into "110" (large
		// false), the next into "10" (sweep true), and Pt then reads 10.
		bool Flag(ref int i) {
			string s = t[i];
			// Packed flags (e.g. `11`): take the first digit and leave the rest
			// in place as the next token.
			if (s.Length > 1 && (s[0] == '0' || s[0] == '1')) { t[i] = s.Substring(1); return s[0] == '1'; }
			i++;
			return s == "1";
		}

		// C# evaluates arguments left to right, so X is read before Y.
		Point Pt() => new(Num(ref i), Num(ref i));
		void Line(Point p) {
			// Drawing after Z, or with no M, begins a new figure at the current point.
			if (!open) { ctx.BeginFigure(cur, true, false); open = true; }
			ctx.LineTo(p, true, true);
		}

		while (i < t.Count) {
			// Z draws an explicit line back to the subpath start, because figures are begun
			// unclosed, and moves cur there. Clearing lastCtrl also makes lastQuad irrelevant.
			if (t[i].Length == 1 && char.IsLetter(t[i][0])) { cmd = t[i][0]; i++; if (cmd is 'Z' or 'z') { if (open) { ctx.LineTo(start, true, true); open = false; } cur = start; lastCtrl = null; continue; } }
			else if (!Has(ref i)) { i++; continue; }

			bool rel = char.IsLower(cmd);
			char c = char.ToUpperInvariant(cmd);
			switch (c) {
				case 'M': {
					Point p = Pt(); if (rel) p = new Point(p.X + cur.X, p.Y + cur.Y);
					ctx.BeginFigure(p, true, false); open = true; cur = start = p; lastCtrl = null;
					// Later coordinate pairs after a moveto become linetos of the same case: "M0 0
					// 10 10" draws a line to (10,10).
					cmd = rel ? 'l' : 'L';
					break;
				}
				case 'L': { Point p = Pt(); if (rel) p = new Point(p.X + cur.X, p.Y + cur.Y); Line(p); cur = p; lastCtrl = null; break; }
				case 'H': { double x = Num(ref i); if (rel) x += cur.X; Point p = new(x, cur.Y); Line(p); cur = p; lastCtrl = null; break; }
				case 'V': { double y = Num(ref i); if (rel) y += cur.Y; Point p = new(cur.X, y); Line(p); cur = p; lastCtrl = null; break; }
				case 'C': {
					Point c1 = Pt(), c2 = Pt(), p = Pt();
					// Point is a struct, so Offset changes these locals; all three use cur from
					// before the segment.
					if (rel) { c1.Offset(cur.X, cur.Y); c2.Offset(cur.X, cur.Y); p.Offset(cur.X, cur.Y); }
					if (!open) { ctx.BeginFigure(cur, true, false); open = true; }
					ctx.BezierTo(c1, c2, p, true, true);
					cur = p; lastCtrl = c2; lastQuad = false;
					break;
				}
				case 'S': {
					Point c2 = Pt(), p = Pt();
					if (rel) { c2.Offset(cur.X, cur.Y); p.Offset(cur.X, cur.Y); }
					// Reflects the previous cubic's second control point through cur: with cur
					// (10,10) and last c2 (5,5), c1 is (15,15). After any other command, c1 is
					// cur.
					Point c1 = lastCtrl is { } lc && !lastQuad ? new Point(2 * cur.X - lc.X, 2 * cur.Y - lc.Y) : cur;
					if (!open) { ctx.BeginFigure(cur, true, false); open = true; }
					ctx.BezierTo(c1, c2, p, true, true);
					cur = p; lastCtrl = c2; lastQuad = false;
					break;
				}
				case 'Q': {
					Point c1 = Pt(), p = Pt();
					if (rel) { c1.Offset(cur.X, cur.Y); p.Offset(cur.X, cur.Y); }
					if (!open) { ctx.BeginFigure(cur, true, false); open = true; }
					ctx.QuadraticBezierTo(c1, p, true, true);
					cur = p; lastCtrl = c1; lastQuad = true;
					break;
				}
				case 'T': {
					Point p = Pt(); if (rel) p.Offset(cur.X, cur.Y);
					// Same reflection as S, but only a previous quadratic control point counts.
					Point c1 = lastCtrl is { } lc && lastQuad ? new Point(2 * cur.X - lc.X, 2 * cur.Y - lc.Y) : cur;
					if (!open) { ctx.BeginFigure(cur, true, false); open = true; }
					ctx.QuadraticBezierTo(c1, p, true, true);
					cur = p; lastCtrl = c1; lastQuad = true;
					break;
				}
				case 'A': {
					double rx = Num(ref i), ry = Num(ref i), rot = Num(ref i);
					bool large = Flag(ref i), sweep = Flag(ref i);
					Point p = Pt(); if (rel) p.Offset(cur.X, cur.Y);
					if (!open) { ctx.BeginFigure(cur, true, false); open = true; }
					// Negative radii are made positive; sweep flag 1 maps to Clockwise.
					ctx.ArcTo(p, new Size(Math.Abs(rx), Math.Abs(ry)), rot, large, sweep ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, true);
					cur = p; lastCtrl = null;
					break;
				}
				// An unknown command letter discards each number token after it until the next
				// letter.
				default: i++; break;
			}
		}
		// The using declaration closes ctx when Build returns, so Parse freezes a finished
		// geometry.
		return g;
	}
}
